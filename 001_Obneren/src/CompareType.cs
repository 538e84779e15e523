using System;

/// <summary>
/// Values are implicit, and Equal is 0, so an unset comparison means equality.
/// </summary>
[Serializable]
public enum CompareType
{
    Equal, //等于
    NotEqual, //不等于
    Greater, //大于
    GreaterEqual, //大于等于
    Less, //小于
    LessEqual //小于等于
}
