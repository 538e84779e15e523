using System;
/// <summary>
/// Values are implicit and positional. Unity stores enums as numbers, so inserting or reordering
/// entries changes what saved assets mean.
/// </summary>
[Serializable]
public enum AudioType
{
    SmallGameWin,//游戏-胜利 GameWin
    SmallGameLose,//游戏-失败 GameLose
    SmallGameSound,//游戏-滴答
    GameStart,//新游戏
    ClickCat,//猫
    ClickCustomer,//客户
    ClickBell,//响铃
    ButtonClick,//界面 - 点击按钮
    ItemUnlock,//解锁物品
    CustomerPay,//顾客支付
    ItemLevelUp,//物品升级
    PageEffect,//界面 - 翻页
    Ground1,//地面1
    Ground2,//地面2
    Ground3,//地面3
    BGM,//BGM

    //水果机相关
    Fruit5Coin,
    Fruit10Coin,
    Fruit30Coin,
    Fruit60Coin,
    FruitLuck,
    FruitExchangeCoin,
    FruitBar,
    FruitStart,
    FruitNormal,
    FruitSelect,
    FruitTrain,
    FruitNormalBar,
    FruitMove,
    ClickCatLuck,
    FinishTask,
}
