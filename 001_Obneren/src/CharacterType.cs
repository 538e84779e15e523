using System;

/// <summary>
/// 角色类型枚举
/// </summary>
[Serializable]
public enum CharacterType
{
    /// <summary>
    /// 战士（近战、治疗）
    /// </summary>
    Tank = 0,
    
    /// <summary>
    /// 圣导（冰魔法，生命汲取，技能复用、效果增强）
    /// </summary>
    IceMage=1,

    /// <summary>
    /// 炎魔术师（火魔法+精力）
    /// </summary>
    FireMage = 2,

    /// <summary>
    /// 术士（诅咒魔法）
    /// </summary>
    Warlock = 3,

    /// <summary>
    /// 辅助（exp+商店价+精力回复）
    /// </summary>
    Support = 4,

    /// <summary>
    /// 敌方
    /// </summary>
    Enemy =999,
}
