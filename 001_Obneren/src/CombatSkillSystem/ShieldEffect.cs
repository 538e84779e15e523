/*
 * Gives the target a shield worth Parameters[0] times level that soaks up incoming damage through
 * AbsorbDamage until it is used up.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    public class ShieldEffect : BaseEffect
    {
        private float shieldAmount;
        private float currentShield;

        public float CurrentShield => currentShield;

        public ShieldEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
            this.shieldAmount = config.Parameters[0] * level;
            this.currentShield = this.shieldAmount;
        }

        protected override void OnApply()
        {
            Debug.Log($"{target.Name} 获得了 {currentShield} 点护盾");
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的护盾消失了");
        }

        /// <summary>
        /// Returns the damage left after the shield. With a 50-point shield, 80 damage absorbs 50
        /// and returns 30, and the empty shield drops the remaining time to 0. Stacking does not
        /// refill currentShield.
        /// </summary>
        public float AbsorbDamage(float damage)
        {
            float absorbed = Mathf.Min(damage, currentShield);
            currentShield -= absorbed;
            if (currentShield <= 0)
            {
                remainingTime = 0; // 护盾破碎，移除效果
            }
            return damage - absorbed;
        }
    }
}
