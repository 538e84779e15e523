/*
 * Passive skill that applies its effects once and then stays active. Using it sets the active flag
 * first, so further use is refused until Deactivate clears the flag.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 被动技能基类
    /// </summary>
    public class PassiveSkill : BaseSkill
    {
        protected bool isActive = false;
        
        public bool IsActive => isActive;
        
        public PassiveSkill(SkillConfig config, int level = 1) : base(config, level)
        {
        }
        
        protected override bool CanUseInternal(ICombatEntity caster, ICombatEntity target)
        {
            // 被动技能通常在角色出生时自动激活
            return !isActive;
        }
        
        protected override void UseInternal(ICombatEntity caster, ICombatEntity target)
        {
            isActive = true;
            
            // 应用被动技能效果
            var targets = GetTargets(caster, target);
            ApplyEffects(caster, targets);
        }
        
        /// <summary>
        /// 移除被动技能效果
        /// </summary>
        public virtual void Deactivate()
        {
            // Only the flag is cleared here, which lets the skill pass CanUseInternal and be
            // applied again.
            isActive = false;
        }
    }
}
