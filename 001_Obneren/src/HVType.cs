using System;

/// <summary>
/// Vertical is 0, so an unset value means vertical.
/// </summary>
[Serializable]
public enum  HVType
{
    Vertical =0,//垂直
    Horizontal=1,//水平
}
