using System;

[Serializable]
public enum EquipmentType
{
    /// <summary>
    /// Sets 1 to 5 follow CharacterType order shifted by one, and Ring is 6.
    /// </summary>
    None = 0,
    TankSet,//战士
    IceMageSet,//圣导
    FireMageSet,//炎魔法
    WarlockSet,//术士
    SupportSet,//辅助
    Ring,//环形
}
