/*
 * Conditional skill that only passes its config and level through to ConditionalSkill.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 环技能（二技能）
    /// </summary>
    public class RingSkill : ConditionalSkill
    {
        public RingSkill(SkillConfig config, int level = 1) : base(config, level)
        {
        }
    }
}
