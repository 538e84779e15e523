/*
 * Defines skills, the factory that builds skills and effects from an ID and level, and the manager
 * that keeps skills per owner. A skill is checked with CanUse before Use, both taking an optional
 * target, reports use through the OnUseSkill callback and counts down its cooldown in
 * UpdateCooldown. Manager lookups and removals need both the skill ID and the owner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace CombatSkillSystem
{
    /// <summary>
    /// 技能接口
    /// </summary>
    public interface ISkill
    {
        // 基础属性
        int SkillID { get; }
        SkillConfig Config { get; }
        int Level { get; set; }

        // 事件
        UnityAction<int> OnUseSkill { get; set; }

        // 基础方法
        bool CanUse(ICombatEntity caster, ICombatEntity target = null);
        void Use(ICombatEntity caster, ICombatEntity target = null);

        // 生命周期相关
        void UpdateCooldown(float deltaTime);

        // 状态检查
        bool IsOnCooldown { get; }
    }

    /// <summary>
    /// 技能工厂接口
    /// </summary>
    public interface ISkillFactory
    {
        ISkill CreateSkill(int skillID, int level = 1);
        IEffect CreateEffect(int effectID, ICombatEntity source, int level = 1);
    }

    /// <summary>
    /// 技能管理器接口
    /// </summary>
    public interface ISkillManager
    {
        void RegisterSkill(ISkill skill, ICombatEntity owner);
        void UnregisterSkill(int skillID, ICombatEntity owner);
        void UseSkill(int skillID, ICombatEntity caster, ICombatEntity target = null);
        void UpdateSkills(float deltaTime);

        List<ISkill> GetSkillsByOwner(ICombatEntity owner);
        ISkill GetSkill(int skillID, ICombatEntity owner);
    }
}
