using System;

/// <summary>
/// Character is 0, so an unset source reads as the character.
/// </summary>
[Serializable]
public enum SkillSource
{
    Character, // 来自角色
    Equipment, // 来自装备
    Buff,     // 来自Buff
    Item      // 来自道具
}
