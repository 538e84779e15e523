using System;

/// <summary>
/// 技能配置
/// </summary>
[Serializable]
public class SkillConfig : Config
{
    public int TranslateID;
    public SkillType Type;              // 技能类型枚举
    public SkillSource Source;          // 技能来源枚举
    public TargetType TargetType;       // 目标类型枚举
    public int CooldownTime;      // 冷却时间（回合数）
    public int EnergyCost;        // 能量消耗
    public int Duration;          // 持续回合数
    public int MaxLevel;          // 最大等级
    /// <summary>
    /// IDs point to rows in SkillEffectConfig.
    /// </summary>
    public int[] EffectIDs;      // 效果ID列表
    public float[] Parameters;     // 技能参数
    /// <summary>
    /// IDs point to rows in ConditionConfig.
    /// </summary>
    public int[] TriggerConditions; // 触发条件列表
    public string IconPath;        // 技能图标资源路径
    public string AnimationName;   // 动画名称
    public int Priority;          // 技能优先级
    public CharacterType CharacterType; // 角色类型枚举

    public SkillCategory Category;  // 技能分类枚举
    public EquipmentType EquipmentType; // 装备类型枚举
    /// <summary>
    /// Count of equipped pieces needed for a set skill.
    /// </summary>
    public int RequiredPieces;    // 需要装备件数
    public int[] SetIDs;         // 套装ID列表  
}
