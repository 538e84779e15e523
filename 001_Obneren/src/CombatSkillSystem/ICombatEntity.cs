/*
 * Defines the contract each combatant in the skill system exposes: identity and a settable combat
 * target, read-only stats, state flags, owned skills and active effects. It also covers damage,
 * heal and energy calls, effect and skill changes, position access and taunt handling, plus events
 * raised around damage, HP loss, death and effects. CombatPosition and DamageType are the enums
 * used alongside it, and DamageType is passed with each TakeDamage call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSkillSystem
{
    // 战斗位置
    /// <summary>
    /// 战斗位置
    /// </summary>
    public enum CombatPosition
    {
        /// <summary>
        /// Explicit values 0 to 2 run from front row to back row, so rows can be compared or
        /// ordered by their integer.
        /// </summary>
        Front = 0,      // 前排
        Center = 1,     // 中排  
        Back = 2        // 后排
    }

    // 伤害类型
    public enum DamageType
    {
        Physical,       // 物理伤害
        Magical,        // 魔法伤害
        Ice,                 // 冰伤害
        Fire,                   // 火伤害
        True            // 真实伤害
    }

    // 战斗实体接口
    /// <summary>
    /// 战斗实体接口
    /// </summary>
    public interface ICombatEntity
    {
        // 基础属性
        int EntityID { get; }
        string Name { get; }
        CharacterType CharacterType { get; }
        ICombatEntity CombatTarget { get; set; }

        float MaxHp { get; }
        /// <summary>
        /// Only current HP and current energy are settable here; their maxima and the combat stats
        /// are read-only through this interface.
        /// </summary>
        float CurrentHp { get; set; }
        float MaxEnergy { get; }
        float CurrentEnergy { get; set; }
        float AttackPower { get; }
        float PhysicalDefense { get; }
        float MagicalDefense { get; }
        float AttackSpeed { get; }
        float MoveSpeed { get; }

        // 状态
        bool IsAlive { get; }
        bool CanAttack { get; }
        bool CanUseSkill { get; }
        bool CanMove { get; }

        // 技能和效果
        List<ISkill> Skills { get; }
        List<IEffect> Effects { get; }

        // 事件
        event Action<ICombatEntity, float> OnTakeDamage;  // 受到伤害事件
        event Action<ICombatEntity, float> OnDealDamage;  // 造成伤害事件
        event Action<ICombatEntity, float> OnLoseHp;      // 失去HP事件（不视为伤害）
        event Action<ICombatEntity> OnDeath;             // 死亡事件
        event Action<ICombatEntity, IEffect> OnEffectApplied; // 效果应用事件
        event Action<ICombatEntity, IEffect> OnEffectRemoved; // 效果移除事件

        // 基础方法
        void SetModifiedStat(StatType statType);
        void TakeDamage(float damage, DamageType type, ICombatEntity source);
        void Heal(float amount, ICombatEntity source);
        void RestoreEnergy(float amount);
        void AddEffect(IEffect effect);
        void RemoveEffect(IEffect effect);
        void RemoveEffectsByType(EffectType type);
        void AddSkill(ISkill skill);
        void RemoveSkill(int skillID);
        Vector3 GetPosition();
        void SetPosition(Vector3 position);
        void SetTaunt(ICombatEntity source);
        void RemoveTaunt();
    }
}
