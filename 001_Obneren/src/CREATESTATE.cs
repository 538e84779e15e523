using System;

/// <summary>
/// NONE is 0 and is the default. ONLYCREATE bypasses the pool, which CREATE does not.
/// </summary>
[Serializable]
public enum CREATESTATE
{
    NONE, // 不创建
    CREATE, // 直接创建
    RANDOM, // 随机创建
    ONLYCREATE // 不走对象池
}
