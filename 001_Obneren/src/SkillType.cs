using System;

/// <summary>
/// Passive is 0, so an unset skill type reads as passive.
/// </summary>
[Serializable]
public enum SkillType
{
    Passive,//被动
    Active,//主动
    Conditional,//条件
    Set,
    Ring,
}
