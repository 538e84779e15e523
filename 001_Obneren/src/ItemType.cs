/*
 * Kinds of placeable item, with explicit numbers set apart in ranges such as 10s, 100s, 150s, 200s
 * and 250s.
 */
using System;

[Serializable]
public enum ItemType
{
    None = 0,
    Dish = 1,//餐盘
    Table = 10,
    Seat = 11,
    Operation = 101,
    PickUpCounter = 151,
    Refrigerator = 152,
    CashRegister = 201,
    NoticeBoard = 202,
    DessertTable=203,
    CoffeeTable= 204,
    DrinksTable= 205,
    Carpet = 206,
    Door = 207,
    Wall = 208,
    Plant = 209,
    PowerBank = 210,
    //新增窗户
    Window = 211,//已废弃
    Floor = 212,//添加地板
    KitchenWall = 213,//添加内厨墙壁
    KitchenFloor = 214,//添加内厨地板
    /// <summary>
    /// These numbers continue from 251 and leave a gap after 214.
    /// </summary>
    Window1 = 251,
    Window2 = 252,
    Window3 = 253,
    Window4 = 254,
    Balcony = 261,//阳台
    GoldenPot = 262,
}
