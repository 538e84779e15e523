/*
 * Active skill that checks its target type before use and, when used, gathers targets through the
 * base class and applies its effects to them.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 主动技能实现
    /// </summary>
    public class ActiveSkill : BaseSkill
    {
        public ActiveSkill(SkillConfig config, int level = 1) : base(config, level)
        {
        }

        protected override bool CanUseInternal(ICombatEntity caster, ICombatEntity target)
        {
            // 检查目标是否存在
            switch (config.TargetType)
            {
                case TargetType.Self:
                    return true;
                case TargetType.SingleEnemy:
                case TargetType.SingleAlly:
                    // A null or dead target blocks single-enemy and single-ally skills. Whether
                    // the target is actually hostile or friendly is not checked here.
                    return target != null && target.IsAlive;
                case TargetType.AllEnemies:
                case TargetType.AllAllies:
                    return true;
                default:
                    return true;
            }
        }

        protected override void UseInternal(ICombatEntity caster, ICombatEntity target)
        {
            // 获取目标列表
            var targets = GetTargets(caster, target);
            
            // 应用效果
            ApplyEffects(caster, targets);
        }
    }
}
