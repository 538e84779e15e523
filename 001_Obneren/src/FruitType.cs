using System;

[Serializable]
public enum FruitSkillType
{
    None=0,
    Repeat=1,//连击
    Train=2,//火车票
    Ratio=3,//加倍
    Small2Big=4,// 小水果变成大水果
}

[Serializable]
public enum FruitType
{
    None = 0,
    Apple,// 苹果
    Orange,// 橘子
    Papaya,// 木瓜
    Bell,// 铃铛

    Obneren,// 西瓜
    SmallBAR,
    Star, // STAR
    DoubleSeven, // 77
    MediumBAR,
    BAR, // BAR 
    SmallOrange,
    SmallPapaya,
    SmallBell,

    SmallObneren,
    SmallStar,
    SmallDoubleSeven,
    /// <summary>
    /// Count must stay last. It is 18, the number of entries before it including None, so add new
    /// fruits above it.
    /// </summary>
    GoodLuck,
    /// <summary>
    /// 总共的数量
    /// </summary>
    Count,
}
