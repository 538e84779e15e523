using System;
/// <summary>
/// Values are implicit from HpPercentage at 0. Append new conditions at the end to keep stored
/// numbers.
/// </summary>
[Serializable]
public enum ConditionType
{
    HpPercentage,//生命多少%
    EnergyPercentage,//灵力多少%
    BuffCount,//BUF个数
    DebuffCount,//DEBUFF个数
    TimeInterval,//时间
    AttackCount,//攻击次数
    SkillUse,//施展技能
    TakeDamage,//承受伤害
    DealDamage,//**造成伤害
    AllyDeath,// *角色死亡
    EnemyDeath, // 敌人死亡
}
