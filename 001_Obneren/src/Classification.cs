using System;

/// <summary>
/// 分类
/// </summary>
[Serializable]
public enum Classification
{
    /// <summary>
    /// None is 0 and marks an unset field. Other values are explicit, so reordering them is
    /// harmless.
    /// </summary>
    None = 0,
    Recipe=1,//菜单
    RestaurantTable=2,//桌子
    Seat=3,//座位
    KitchenPot=4,//厨房煮饭器
    KitchenOther=5,//厨房其他
    FrontYard=6,//前院
    FrontYardOther=7,//前院其他
}
