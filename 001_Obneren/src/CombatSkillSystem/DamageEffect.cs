/*
 * Deals damage of one type to the bound target, either once on Apply when the config has no tick
 * interval or on every tick otherwise. Each configured parameter, scaled by level at construction,
 * becomes a separate hit multiplied by the current stack count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSkillSystem
{
    public class DamageEffect : BaseEffect
    {
        private DamageType damageType;
        private float damageAmount;
        private List<float> multipleDamageList;

        public DamageEffect(SkillEffectConfig config, ICombatEntity source, DamageType damageType, int level = 1)
            : base(config, source, level)
        {
            this.damageType = damageType;
            // Reads Parameters[0] before the length check below, so the config needs at least one
            // parameter.
            this.damageAmount = config.Parameters[0] * level;

            if (config.Parameters.Length > 0)
            {
                if (multipleDamageList == null)
                {
                    multipleDamageList = new List<float>();
                }
                multipleDamageList.Clear();
                // For example, Parameters [10, 20] at level 2 store hits of 20 and 40, and with 3
                // stacks each tick deals 60 and 120.
                for (int i = 0; i < config.Parameters.Length; i++)
                {
                    multipleDamageList.Add(config.Parameters[i] * level);
                }
            }
        }

        protected override void OnApply()
        {
            if (config.TickInterval <= 0)
            {
                OnTick(); // 瞬发伤害立即执行
            }
        }

        protected override void OnTick()
        {
            if (multipleDamageList == null || multipleDamageList.Count == 0)
            {
                target.TakeDamage(damageAmount * stackCount, damageType, source);
            }
            else
            {
                for (int i = 0; i < multipleDamageList.Count; i++)
                {
                    target.TakeDamage(multipleDamageList[i] * stackCount, damageType, source);
                }
            }
        }

        protected override void OnRemove()
        {
        }
    }
}
