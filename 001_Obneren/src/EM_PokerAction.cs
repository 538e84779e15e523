using System;
/// <summary>
/// Values are explicit, so reordering lines keeps stored actions intact.
/// </summary>
[Serializable]
public enum EM_PokerAction
{
    Check =0,//过牌
    Raise=1,//加注
    Fold=2,//弃牌
    CallBlind = 3,//跟注
}
