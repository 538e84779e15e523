using System;

/// <summary>
/// None is 0 and marks an unset field. Types run explicitly from 1 to 5.
/// </summary>
[Serializable]
public enum CustomerType
{
    None = 0,
    Normal=1,//正常的
    Rich=2,//有钱
    Boost=3,//可以加速
    TakeAll=4,//全包了
    Special=5//专属
}
