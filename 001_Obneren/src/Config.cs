using System;
using System.Collections.Generic;

/// <summary>
/// 配置基类
/// </summary>
[Serializable]
public class Config
{
    /// <summary>
    /// Key for lookups; it must be unique within one table file.
    /// </summary>
    public int ID;
}

/// <summary>
/// 配置表数据
/// </summary>
public class Configs<T> where T : Config
{
    public List<T> info;
}
