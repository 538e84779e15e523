using System;

//花色枚举
[Serializable]
public enum EM_CardFlower
{
    Tao = 0,//桃 黑桃
    Xin, //atk 红桃
    Mei,//方块
    Fang,//梅花
    /// <summary>
    /// bei is the face-down card, not a suit. It sits at 4, after the four suits.
    /// </summary>
    bei,//背面
}
