using System;

/// <summary>
/// Attack is 0, the category an unset field reads as.
/// </summary>
[Serializable]
public enum SkillCategory
{
    Attack, // 攻击技能
    Skill, // 常规技能
    Talent, // 天赋/被动
}
