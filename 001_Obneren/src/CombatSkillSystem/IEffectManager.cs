/*
 * Tracks applied effects: each is created by ID and applied to a target, all are ticked together
 * in UpdateEffects, and they are queried or cleared per target, optionally filtered by EffectType.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CombatSkillSystem
{
    /// <summary>
    /// 效果管理器接口
    /// </summary>
    public interface IEffectManager
    {
        // 效果管理
        void ApplyEffect(int effectID, ICombatEntity target, ICombatEntity source, int level = 1);
        void RemoveEffect(IEffect effect);
        void RemoveEffectsByType(ICombatEntity target, EffectType type);

        // 更新方法
        void UpdateEffects(float deltaTime);

        // 查询方法
        List<IEffect> GetEffectsByTarget(ICombatEntity target);
        List<IEffect> GetEffectsByType(ICombatEntity target, EffectType type);
        void ClearAllEffects(ICombatEntity target);
    }
}
