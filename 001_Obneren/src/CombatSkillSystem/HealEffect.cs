/*
 * Heals the bound target by Parameters[0] times level times stack count, once on Apply when there
 * is no tick interval, otherwise on each tick.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    public class HealEffect : BaseEffect
    {
        private float healAmount;

        public HealEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
            this.healAmount = config.Parameters[0] * level;
        }

        protected override void OnApply()
        {
            // A ticking heal does nothing here, so its first heal waits a full interval.
            if (config.TickInterval <= 0)
            {
                target.Heal(healAmount * stackCount, source);
            }
        }

        protected override void OnTick()
        {
            target.Heal(healAmount * stackCount, source);
        }

        protected override void OnRemove()
        {
        }
    }
}
