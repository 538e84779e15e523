using System;

    /// <summary>
    /// 技能效果枚举
    /// </summary>
    [Serializable]
    public enum EffectType
    {
        /// <summary>
        /// 伤害
        /// </summary>
        PhysicalDamage, //物理伤害
        MagicalDamage, //魔法伤害
        IceDamage, //冰伤害
        FireDamage, //火伤害

        /// <summary>
        /// 加血
        /// </summary>
        Heal,
        /// <summary>
        /// Heal is 4, after the four damage kinds. All values are implicit, so inserting an entry
        /// shifts every later number.
        /// </summary>
        Shield,
        AttackBonus,
        DefenseBonus,
        SpeedBonus,
        EnergyRegenBonus,
        Freeze,//冰冻
        Frozen,//冰冻
        Burn,//燃烧
        Blind,//致盲
        Immobilize,//束缚
        Taunt,//嘲讽
        SuckBlood,//吸血
        EnergyRestore,//气血回复(概率直接回复气血)
        DispelBuff,//驱除BUFF
        DispelDebuff,//驱除DeBUFF
        MagicDefenseBonus,//魔法
    }
