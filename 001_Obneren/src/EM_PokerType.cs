using System;

/// <summary>
/// Values rise with hand strength from 0 to 9, so comparing the numbers ranks hands.
/// </summary>
[Serializable]
public enum EM_PokerType
{
    HighCard = 0,//高牌
    OnePair=1,//一对
    TwoPairs=2,//两对
    ThreeOfaKind=3,//三条
    Straight=4,//顺子
    Flush=5,//同花
    FullHouse=6,//葫芦
    FourofaKind=7,//四条
    StraightFlush=8,//同花顺
    RoyarFlush=9,//皇家同花顺
}
