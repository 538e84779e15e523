using System;

[Serializable]
public enum SteamAchievementType
{
    /// <summary>
    /// Numbers are explicit and contiguous from 0 to 35, with None as the unset value. Give a new
    /// achievement 36 rather than reusing or renumbering, so stored values keep their meaning.
    /// </summary>
    None = 0,
    UnlockDish=1,//解锁菜品数量
    UnlockTable=2,//解锁桌子数量
    UnlockSeat=3,//解锁座位数量
    UnlockOperation=4,//解锁操作数量
    LittleGame21SeriesWins=5,//21点21把游戏成就，（连胜的最大把数）
    LittleGamePizzaScore=6,//大比萨游戏成就，（当次游戏最高分）
    UnlockCashier=7,//解锁收银台数量
    UnlockBalcony=8,//解锁阳台数量
    UnlockTheme=9,//解锁主题数量
    UnlockDessertTable= 10,//甜点桌
    UnlockCoffeeTable= 11,//咖啡桌
    UnlockDrinksTable= 12,//饮料桌
    UnlockPlant=13,//植物
    UnlockCarpet=14,//地毯
    UnlockPowerBank=15,//充电宝
    UnlockNoticeBoard=16,//公告板
    UnlockDoor=17,//门
    UnlockWall=18,//墙面
    UnlockFloor=19,// 地板
    UnlockPickUpCounter=20,//取货台数量
    UnlockRefrigerator=21,//冰箱数量
    UnlockWindow1=22,//窗户1数量
    UnlockWindow2=23,//窗户2数量
    UnlockWindow3=24,//窗户3数量
    UnlockWindow4=25,//窗户4数量
    UnlockKitchenWall=26,//厨房墙面数量
    UnlockKitchenFloor=27,// 厨房地板数量
    GameFruitGetPoint=28,//水果老虎机小游戏获得积分数，永久不清除数值，保留最高积分值
    GameTigerMinesPass=29,//扫雷通关的次数
    GameTetrisGetPoint=30,//连连看被玩的次数*连连看游戏积分
    GamePokerStar=31,//Poker成功的次数
    GameScrewGetPoint=32,//螺丝解锁位置获得的积分
    GameSheepGetPoint=33,//羊了个羊清空全部格子的次数
    AllItemFullStar=34,//所有的物品满星
    FishingLevel=35,//钓鱼等级

}
