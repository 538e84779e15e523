/// <summary>
/// Customer is 0, so it is the default click target.
/// </summary>
public enum EM_ClickObjType
{
    Customer = 0,//点击乐符之前有顾客，则点的顾客
    Zhaocaimao,//点击乐符招财猫
    MailBox,//点击乐符邮箱
}
