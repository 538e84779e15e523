/*
 * Splits combat math into damage and heal amounts, each computed from both participants, and
 * separate hit and critical checks returning only yes or no.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 伤害计算器接口
    /// </summary>
    public interface IDamageCalculator
    {
        float CalculateDamage(ICombatEntity attacker, ICombatEntity defender, float baseDamage, DamageType type);
        float CalculateHeal(ICombatEntity healer, ICombatEntity target, float baseHeal);
        bool CalculateHit(ICombatEntity attacker, ICombatEntity defender);
        bool CalculateCritical(ICombatEntity attacker);
    }
}
