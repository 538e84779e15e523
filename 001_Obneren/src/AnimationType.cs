using System;

[Serializable]
public enum AnimationType
{
    /// <summary>
    /// Idle is 0, so an unset serialized field defaults to Idle.
    /// </summary>
    Idle=0,//闲置动作，适用于所有动物
    Trigger,//触发动作，适用于小猫
}
