/*
 * Defines the concrete status effects, all on an empty StatusEffect base over BaseEffect. Each
 * reacts through the OnApply, OnTick and OnRemove hooks: burning deals a share of max HP per tick,
 * energy restore gives energy on apply and on each tick, taunt sets and clears a forced target,
 * freeze marks attack speed as modified, and lifesteal exposes a ratio through GetValue. The
 * frozen, blind, immobilize and both dispel effects only write log lines from their hooks. None of
 * them override stacking, so stack count and duration follow the config's stack type.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    public abstract class StatusEffect : BaseEffect
    {
        /// <summary>
        /// Adds no state and only groups the status effects under one type.
        /// </summary>
        protected StatusEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }
    }

    // 冻伤效果：降低目标行动力
    public class FreezeEffect : StatusEffect
    {
        public FreezeEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            // Only marks AttackSpeed as modified on the target, and this effect carries no amount
            // of its own.
            target.SetModifiedStat(StatType.AttackSpeed);
            Debug.Log($"{target.Name} 被冻伤了，攻击速度降低");
        }

        protected override void OnRemove()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 的冻伤效果消失了");
        }
    }

    // 冰冻效果：禁用目标行动力
    public class FrozenEffect : StatusEffect
    {
        public FrozenEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 被冰冻了，无法行动");
        }

        protected override void OnRemove()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 的冰冻效果消失了");
        }
    }

    // 灼烧效果：持续伤害
    public class BurnEffect : StatusEffect
    {
        public BurnEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"{target.Name} 开始燃烧");
        }

        protected override void OnTick()
        {
            // Deals 5% of max HP per stack and ignores level and parameters, so 1000 max HP with 2
            // stacks deals 100 fire damage per tick. Nothing is dealt on Apply, and with no tick
            // interval it never deals damage.
            float burnDamage = target.MaxHp * 0.05f * stackCount ;
            target.TakeDamage(burnDamage, DamageType.Fire, source);
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的燃烧效果消失了");
        }
    }

    // 致盲效果：降低命中率
    public class BlindEffect : StatusEffect
    {
        public BlindEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 被致盲了，命中率降低");
        }

        protected override void OnRemove()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 的致盲效果消失了");
        }
    }

    // 禁锢效果：禁用目标行动力
    public class ImmobilizeEffect : StatusEffect
    {
        public ImmobilizeEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 被禁锢了，无法攻击");
        }

        protected override void OnRemove()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 的禁锢效果消失了");
        }
    }

    // 嘲讽效果：强制目标攻击自己
    public class TauntEffect : StatusEffect
    {
        private ICombatEntity tauntSource;

        public ICombatEntity TauntSource => tauntSource;

        public TauntEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
            // Captured at construction, so a different source passed later to Apply changes Source
            // but not the taunt target.
            this.tauntSource = source;
        }

        protected override void OnApply()
        {
            Debug.Log($"{target.Name} 被 {tauntSource.Name} 嘲讽了");
            target.SetTaunt(tauntSource);
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的嘲讽效果消失了");
            // Undoes the SetTaunt call made in OnApply.
            target.RemoveTaunt();
        }
    }

    // 吸血效果：将伤害转为治疗
    public class SuckBloodEffect : StatusEffect
    {
        public SuckBloodEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"{target.Name} 开始吸血");
        }

        public override float GetValue(float damage)
        {
            // Parameters[0] is a percentage and ignores level and stack count, so 20 with 150
            // damage returns 30.
            return damage * (Config.Parameters[0]/ 100f);
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的吸血效果消失了");
        }
    }

    // 能量恢复效果：恢复能量值
    public class EnergyRestoreEffect : StatusEffect 
    {
        public EnergyRestoreEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            // Restores once right away, and further restores follow each tick interval.
            OnTick(); // 立即恢复一次能量
        }

        protected override void OnTick()
        {
            // A flat amount, not scaled by level or stack count.
            float restoreAmount = config.Parameters[0];
            target.RestoreEnergy(restoreAmount);
            Debug.Log($"{target.Name} 恢复能量 {restoreAmount}");
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的能量恢复效果消失了");
        }
    }

    // 驱散增益效果
    public class DispelBuffEffect : StatusEffect
    {
        public DispelBuffEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            // Parameters[0] is read here only for the log line.
            Debug.Log($"<color=red>TODO!!!</color>  {target.Name} 开始驱散增益效果 {config.Parameters[0]}");
        }

        protected override void OnRemove()
        {
            Debug.Log($"<color=red>TODO!!!</color>" + $"{target.Name} 的驱散增益效果消失了");
        }
    }

    // 驱散减益效果
    public class DispelDebuffEffect : StatusEffect
    {
        public DispelDebuffEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
            : base(config, source, level)
        {
        }

        protected override void OnApply()
        {
            Debug.Log($"<color=red>TODO!!!</color> {target.Name} 开始驱散减益效果");
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的驱散减益效果消失了");
        }
    }
}
