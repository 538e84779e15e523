using System;
/// <summary>
/// 职工类型
/// </summary>
[Serializable]
public enum EmployeeType
{
    /// <summary>
    /// None is 0. Boost through Cleaner take 1 to 4 implicitly.
    /// </summary>
    None = 0,
    Boost,//加速
    Cook,//厨师
    Waiter,//服务员
    Cleaner,//清洁员
    Porter,//搬运工
}
