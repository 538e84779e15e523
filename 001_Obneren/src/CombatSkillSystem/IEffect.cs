/*
 * Effect instance with a config, level and stack count, applied to a target by a source and ticked
 * through Update. It carries both a remaining time and a RemainForever flag, and Stack merges
 * another instance once CanStack accepts it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CombatSkillSystem
{
    /// <summary>
    /// 效果接口
    /// </summary>
    public interface IEffect
    {
        int EffectID { get; }
        SkillEffectConfig Config { get; }
        int Level { get; set; }
        int StackCount { get; set; }
        float RemainingTime { get; set; }
        bool RemainForever { get; set; }
        ICombatEntity Source { get; }
        ICombatEntity Target { get; }

        // 生命周期相关
        void Apply(ICombatEntity target, ICombatEntity source, int level = 1);
        void Remove();
        void Update(float deltaTime);

        // 叠加相关
        bool CanStack(IEffect other);
        void Stack(IEffect other);

        // 效果计算
        float GetValue(float parameter);
    }
}
