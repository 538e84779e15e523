/*
 * Changes one stat of the target by Parameters[0] times level, optionally as a percentage, and
 * ModifyValue scales that amount by the current stack count.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    public class StatModifyEffect : BaseEffect
    {
        private StatType statType;
        private float modifyValue;
        private bool isPercentage;

        public StatType StatType => statType;
        /// <summary>
        /// Computed on each read, so Parameters[0] of 5 at level 2 with 3 stacks reads 30.
        /// </summary>
        public float ModifyValue => modifyValue * stackCount;
        public bool IsPercentage => isPercentage;

        public StatModifyEffect(SkillEffectConfig config, ICombatEntity source, StatType statType, bool isPercentage = false, int level = 1)
            : base(config, source, level)
        {
            this.statType = statType;
            this.isPercentage = isPercentage;
            this.modifyValue = config.Parameters[0] * level;
        }

        protected override void OnApply()
        {
            // Only the stat type is passed to the target, and the amount is read through
            // ModifyValue.
            target.SetModifiedStat(statType);
            Debug.Log($"{target.Name} 的 {statType} {(isPercentage ? "百分比" : "")}修改了 {ModifyValue}");
        }

        protected override void OnRemove()
        {
            Debug.Log($"{target.Name} 的 {statType} 修改效果消失了");
        }
    }
}
