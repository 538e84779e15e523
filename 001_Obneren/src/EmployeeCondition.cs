using System;
/// <summary>
/// 员工职位
/// </summary>
[Serializable]
public enum EmployeeCondition
{
    /// <summary>
    /// None is 0 and means no post. The rest take 1 to 4 implicitly.
    /// </summary>
    None = 0,
    ReceptionDesk,//前台接待
    Operation,//操作
    CashRegister,//收银员
    Table,//服务员
}
