/*
 * Computes damage and healing amounts for combat entities as a fixed chain of stages, taking stat
 * bonuses, shields and lifesteal from EffectManager effects. CalculateDamage runs a hit roll,
 * attack multiplier, critical roll, type-based defense reduction, shield absorption and
 * post-damage modifiers in that order, then clamps at zero and returns the amount to the caller.
 * CalculateHeal applies a shorter chain of multipliers. The remaining public helpers compute
 * percentage, reflect and penetration damage directly, with no hit or critical roll. Rolls use
 * UnityEngine.Random, so identical inputs can give different results.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 伤害计算器 - 负责伤害计算
    /// </summary>
    public class DamageCalculator : IDamageCalculator
    {
        /// <summary>
        /// Lazily created shared instance. The class keeps no per-instance fields, so any instance
        /// computes the same way.
        /// </summary>
        private static DamageCalculator instance;
        public static DamageCalculator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DamageCalculator();
                }
                return instance;
            }
        }

        // 伤害计算参数
        private const float CRITICAL_DAMAGE_MULTIPLIER = 1.5f; // 暴击伤害倍数
        private const float BASE_CRITICAL_CHANCE = 0.05f; // 基础暴击率
        /// <summary>
        /// K in damage * K / (K + defense): a defense of 10 halves damage, 30 leaves a quarter, and
        /// no finite positive defense reduces it to zero.
        /// </summary>
        private const float DEFENSE_REDUCTION_FACTOR = 10f; // 防御减伤系数

        public DamageCalculator()
        {
        }

        /// <summary>
        /// 计算伤害
        /// </summary>
        public float CalculateDamage(ICombatEntity attacker, ICombatEntity defender, float baseDamage, DamageType type)
        {
            // A null participant or a dead defender yields 0 before any random roll is made.
            if (attacker == null || defender == null || !defender.IsAlive)
                return 0f;

            // 计算命中
            if (!CalculateHit(attacker, defender))
            {
                Debug.Log($"{attacker.Name} 对 {defender.Name} 的攻击未命中");
                return 0f;
            }

            // 计算基础伤害
            float damage = baseDamage;

            // 应用攻击力加成
            float attackMultiplier = GetAttackPowerMultiplier(attacker);
            // Attack bonus and critical multiply the raw amount, so defense reduces the already
            // boosted value. Example: base 100 with multiplier 1.2 and crit 1.5 gives 180, which
            // defense 10 halves to 90 before shields apply.
            damage *= attackMultiplier;

            // 计算暴击
            if (CalculateCritical(attacker))
            {
                damage *= GetCriticalDamageMultiplier(attacker);
                Debug.Log($"{attacker.Name} 对 {defender.Name} 造成暴击！");
            }

            // 应用防御减伤
            float defense = GetDefenseValue(defender, type);
            damage = ApplyDefenseReduction(damage, defense);

            // 应用护盾吸收
            damage = ApplyShieldAbsorb(defender, damage);

            // 应用其他伤害修正（如吸血效果）
            damage = ApplyDamageModifiers(attacker, defender, damage, type);

            // 确保伤害不为负数
            damage = Mathf.Max(0f, damage);

            Debug.Log($"{attacker.Name} 对 {defender.Name} 造成了 {damage:F1} 点 {type} 伤害");

            return damage;
        }

        /// <summary>
        /// 计算治疗量
        /// </summary>
        public float CalculateHeal(ICombatEntity healer, ICombatEntity target, float baseHeal)
        {
            // Uses the same guard as damage, but healing has no hit or critical roll.
            if (healer == null || target == null || !target.IsAlive)
                return 0f;

            float heal = baseHeal;

            // 应用治疗量加成
            float healMultiplier = GetHealPowerMultiplier(healer);
            heal *= healMultiplier;

            // 应用目标的治疗接受加成
            float healReceiveMultiplier = GetHealReceiveMultiplier(target);
            heal *= healReceiveMultiplier;

            // 应用其他治疗修正
            heal = ApplyHealModifiers(healer, target, heal);

            // 确保治疗量不为负数
            heal = Mathf.Max(0f, heal);

            return heal;
        }

        /// <summary>
        /// 计算是否命中
        /// </summary>
        public bool CalculateHit(ICombatEntity attacker, ICombatEntity defender)
        {
            // The attacker must be a CombatEntity, because its HitChance is read through an
            // as-cast. The adjusted chance is compared against UnityEngine.Random.value.
            if (attacker == null || defender == null)
                return false;

            // 基础命中率（从攻击者属性获取）
            float baseHitChance = (attacker as CombatEntity).HitChance;

            // 应用命中率加成
            float hitChance = baseHitChance + GetHitChanceBonus(attacker);

            // 应用防御者的闪避率
            hitChance -= GetDodgeChance(defender);

            // 确保命中率在合理范围内
            hitChance = Mathf.Clamp(hitChance, BASE_CRITICAL_CHANCE, 1.0f);

            // 随机判定
            return UnityEngine.Random.value < hitChance;
        }

        /// <summary>
        /// 计算是否暴击
        /// </summary>
        public bool CalculateCritical(ICombatEntity attacker)
        {
            if (attacker == null)
                return false;

            // Critical chance is 5% plus any bonus, capped to the range 0 to 0.5, so even large
            // bonuses allow at most a 50% chance.
            float critChance = BASE_CRITICAL_CHANCE;

            // 应用暴击率加成
            critChance += GetCriticalChanceBonus(attacker);

            // 确保暴击率在合理范围内
            critChance = Mathf.Clamp(critChance, 0f, 0.5f);

            // 随机判定
            return UnityEngine.Random.value < critChance;
        }

        #region 私有辅助方法

        /// <summary>
        /// 获取攻击力倍数
        /// </summary>
        private float GetAttackPowerMultiplier(ICombatEntity attacker)
        {
            // Starts at 1.0 and adds each AttackBonus StatModifyEffect. A percentage effect of 20
            // adds 0.2, and a flat 50 with AttackPower 200 adds 0.25, giving 1.45 in total. OfType
            // drops effects of that type that are not StatModifyEffect.
            float multiplier = 1.0f;

            // 检查攻击力加成效果
            var attackBonusEffects = EffectManager.Instance.GetEffectsByType(attacker, EffectType.AttackBonus).OfType<StatModifyEffect>();
            foreach (var effect in attackBonusEffects)
            {
                if (effect.IsPercentage)
                    multiplier += effect.ModifyValue / 100f;
                else
                    multiplier += effect.ModifyValue / attacker.AttackPower;
            }

            return multiplier;
        }

        /// <summary>
        /// 获取防御值
        /// </summary>
        private float GetDefenseValue(ICombatEntity defender, DamageType type)
        {
            // Ice and Fire use MagicalDefense. True returns 0 at once, so defense bonuses never
            // apply to it. A type not listed keeps a base of 0 but still takes flat bonuses.
            float defense = 0f;

            // 根据伤害类型获取相应的防御值
            switch (type)
            {
                case DamageType.Physical:
                    defense = defender.PhysicalDefense;
                    break;
                case DamageType.Magical:
                    defense = defender.MagicalDefense;
                    break;
                case DamageType.True:
                    // 真实伤害无视防御
                    return 0f;
                case DamageType.Ice:
                case DamageType.Fire:
                    defense = defender.MagicalDefense;
                    break;
            }
            
            // 应用防御加成效果
            var defenseBonusEffects = EffectManager.Instance.GetEffectsByType(defender, EffectType.DefenseBonus).OfType<StatModifyEffect>();
            // Bonuses apply in list order, and percentages compound on the running value. Defense
            // 20 with +50% then +10 flat gives 40, while flat first gives 45.
            foreach (var effect in defenseBonusEffects)
            {
                if (effect.IsPercentage)
                    defense *= (1.0f + effect.ModifyValue / 100f);
                else
                    defense += effect.ModifyValue;
            }

            return defense;
        }

        /// <summary>
        /// 应用防御减伤
        /// </summary>
        private float ApplyDefenseReduction(float damage, float defense)
        {
            // 使用公式: 减伤 = 伤害 * (防御因子 / (防御因子 + 防御值))
            // 这样可以避免防御完全抵消伤害
            return damage * (DEFENSE_REDUCTION_FACTOR / (DEFENSE_REDUCTION_FACTOR + defense));
        }

        /// <summary>
        /// 应用护盾吸收
        /// </summary>
        private float ApplyShieldAbsorb(ICombatEntity defender, float damage)
        {
            // The shield receives damage after defense reduction, and whatever EffectManager
            // returns is the amount passed to the later stages.
            return EffectManager.Instance.ApplyShieldAbsorb(defender, damage);
        }

        /// <summary>
        /// 应用伤害修正
        /// </summary>
        private float ApplyDamageModifiers(ICombatEntity attacker, ICombatEntity defender, float damage, DamageType type)
        {
            // For each SuckBlood effect on the attacker, the attacker heals itself by that
            // effect's GetValue of the post-shield damage. The damage returned is unchanged.
            float modifiedDamage = damage;

            // 应用吸血效果
            var suckBloodEffects = EffectManager.Instance.GetEffectsByType(attacker, EffectType.SuckBlood);
            foreach (var effect in suckBloodEffects)
            {
                var healAmount = effect.GetValue(damage);
                attacker.Heal(healAmount,attacker);
            }

            return modifiedDamage;
        }

        /// <summary>
        /// 获取治疗量倍数
        /// </summary>
        private float GetHealPowerMultiplier(ICombatEntity healer)
        {
            return 1.0f;
        }

        /// <summary>
        /// 获取治疗接受倍数
        /// </summary>
        private float GetHealReceiveMultiplier(ICombatEntity target)
        {
            return 1.0f;
        }

        /// <summary>
        /// 应用治疗修正
        /// </summary>
        private float ApplyHealModifiers(ICombatEntity healer, ICombatEntity target, float heal)
        {
            return heal;
        }

        /// <summary>
        /// 获取命中率加成
        /// </summary>
        private float GetHitChanceBonus(ICombatEntity attacker)
        {
            return 0f;
        }

        /// <summary>
        /// 获取闪避率
        /// </summary>
        private float GetDodgeChance(ICombatEntity defender)
        {
            return 0f;
        }

        /// <summary>
        /// 获取暴击率加成
        /// </summary>
        private float GetCriticalChanceBonus(ICombatEntity attacker)
        {
            return 0f;
        }

        /// <summary>
        /// 获取暴击伤害倍数
        /// </summary>
        private float GetCriticalDamageMultiplier(ICombatEntity attacker)
        {
            return CRITICAL_DAMAGE_MULTIPLIER;
        }

        /// <summary>
        /// 检查实体是否有指定效果
        /// </summary>
        private bool HasEffect(ICombatEntity entity, EffectType effectType)
        {
            return EffectManager.Instance.GetEffectsByType(entity, effectType).Count > 0;
        }

        #endregion

        #region 特殊伤害计算

        /// <summary>
        /// 计算基于目标最大生命值的伤害
        /// </summary>
        public float CalculatePercentageHpDamage(ICombatEntity target, float percentage)
        {
            // Example: MaxHp 1000 at percentage 5 gives 50. The result is raw, with no defense,
            // hit or critical stage applied.
            if (target == null || !target.IsAlive)
                return 0f;

            return target.MaxHp * (percentage / 100f);
        }

        /// <summary>
        /// 计算基于目标当前生命值的伤害
        /// </summary>
        public float CalculateCurrentHpPercentageDamage(ICombatEntity target, float percentage)
        {
            // Scales with remaining HP, so repeated hits shrink: 5% of 400 current HP is 20.
            if (target == null || !target.IsAlive)
                return 0f;

            return target.CurrentHp * (percentage / 100f);
        }

        /// <summary>
        /// 计算反弹伤害
        /// </summary>
        public float CalculateReflectDamage(float originalDamage, float reflectPercentage)
        {
            // Takes the percentage in whole units, so 30 reflects 30% of originalDamage. No range
            // check is made.
            return originalDamage * (reflectPercentage / 100f);
        }


        /// <summary>
        /// 计算穿透伤害
        /// </summary>
        public float CalculateArmorPenetrationDamage(ICombatEntity attacker, ICombatEntity defender, float baseDamage, float penetrationPercentage, DamageType type)
        {
            // 穿透会减少防御者的防御值
            float defense = GetDefenseValue(defender, type) * (1.0f - penetrationPercentage / 100f);
            // Applies only the defense formula, with no hit, attack bonus, critical, shield or
            // lifesteal stage, and defender must not be null. Example: defense 20 with 50
            // penetration becomes 10, so base 100 deals 50.
            return baseDamage * (DEFENSE_REDUCTION_FACTOR / (DEFENSE_REDUCTION_FACTOR + defense));
        }

        #endregion
    }
}
