/*
 * Tracks the timed effects on each combat entity in one dictionary keyed by entity, and is where
 * effects are added, stacked, refreshed, expired, dispelled and removed. ApplyEffect has the skill
 * factory build an effect from its ID, then either merges it into an existing effect with the same
 * ID or appends it and calls its Apply. Each frame Update passes the elapsed time to
 * UpdateEffects, which ticks the effects and sends expired ones, and those on dead entities,
 * through RemoveEffect. That keeps the dictionary, the entity's own effect collection and the
 * effect's Remove hook in step. Shield, dispel and taunt queries read the same per-entity lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace CombatSkillSystem
{
    public class EffectManager : MonoBehaviour, IEffectManager
    {
        // 单例实例
        private static EffectManager instance;
        /// <summary>
        /// Creates the manager on first access. AddComponent runs Awake immediately, so Awake has
        /// already stored this component in instance and called Initialize before AddComponent
        /// returns.
        /// </summary>
        public static EffectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("EffectManager");
                    instance = go.AddComponent<EffectManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        // 效果存储
        private Dictionary<ICombatEntity, List<IEffect>> entityEffects;

        private ISkillFactory skillFactory;

        /// <summary>
        /// Initialize runs only for the instance that takes the singleton slot, so a duplicate
        /// being destroyed never gets its dictionary or factory set.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                Initialize();
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        private void Initialize()
        {
            entityEffects = new Dictionary<ICombatEntity, List<IEffect>>();
            skillFactory = SkillFactory.Instance;
        }

        private void Update()
        {
            UpdateEffects(Time.deltaTime);
        }

        /// <summary>
        /// 应用效果到目标
        /// </summary>
        public void ApplyEffect(int effectID, ICombatEntity target, ICombatEntity source, int level = 1)
        {
            // Null or dead targets are rejected before any effect object is built.
            if (target == null || !target.IsAlive)
            {
                Debug.LogWarning($"尝试对无效目标应用效果: {effectID}");
                return;
            }

            // A missing config or an unregistered effect type gives null here, which is logged and
            // ends the call without changing any state.
            var effect = skillFactory.CreateEffect(effectID, source, level);
            if (effect == null)
            {
                Debug.LogError($"无法创建效果: {effectID}");
                return;
            }

            ApplyEffectInternal(effect, target, source);
        }

        /// <summary>
        /// At most one effect per EffectID lives on a target. A repeat application either stacks
        /// into the existing instance or refreshes it, and the newly built effect is then dropped
        /// without its Apply being called.
        /// </summary>
        private void ApplyEffectInternal(IEffect effect, ICombatEntity target, ICombatEntity source)
        {
            // 确保目标有效果列表
            if (!entityEffects.ContainsKey(target))
            {
                entityEffects[target] = new List<IEffect>();
            }

            var targetEffects = entityEffects[target];

            // 检查是否已有相同效果
            var existingEffect = targetEffects.FirstOrDefault(e => e.EffectID == effect.EffectID);

            if (existingEffect != null)
            {
                if (existingEffect.CanStack(effect))
                {
                    existingEffect.Stack(effect);
                    Debug.Log($"{target.Name} 的效果 {effect.Config.Type} 叠加了");
                }
                else
                {
                    // 不能叠加，刷新持续时间
                    existingEffect.RemainingTime = effect.RemainingTime;
                    // Only RemainingTime is taken from the new effect; the existing instance
                    // otherwise keeps its current state.
                    Debug.Log($"{target.Name} 的效果 {effect.Config.Type} 刷新了持续时间");
                }
            }
            else
            {
                // 新效果
                targetEffects.Add(effect);
                // The effect is listed in both the manager and the target before Apply runs.
                target.AddEffect(effect);
                effect.Apply(target, source, effect.Level);
                Debug.Log($"{target.Name} 获得了效果: {effect.Config.Type} id: {effect.EffectID}");
            }
        }

        /// <summary>
        /// 移除效果
        /// </summary>
        public void RemoveEffect(IEffect effect)
        {
            // The lookup uses the effect's own Target. An effect whose Target is unset, or differs
            // from the key it was stored under, is not found and nothing is removed.
            if (effect == null || effect.Target == null) return;

            var target = effect.Target;
            if (entityEffects.ContainsKey(target))
            {
                var targetEffects = entityEffects[target];
                // If Remove returns false, the effect was already taken off. A second call for the
                // same effect is then a no-op, so its Remove and target.RemoveEffect do not run
                // twice.
                if (targetEffects.Remove(effect))
                {
                    effect.Remove();
                    target.RemoveEffect(effect);

                    // 如果目标没有效果了，从字典中移除
                    if (targetEffects.Count == 0)
                    {
                        // Dropping empty entries keeps every key in the dictionary paired with at
                        // least one effect.
                        entityEffects.Remove(target);
                    }
                }
            }
        }

        /// <summary>
        /// 按类型移除效果
        /// </summary>
        public void RemoveEffectsByType(ICombatEntity target, EffectType type)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return;

            // The matches are copied with ToList because RemoveEffect removes from the list being
            // filtered, and changing a list while enumerating it would throw.
            var effects = entityEffects[target].Where(e => e.Config.Type == type).ToList();
            foreach (var effect in effects)
            {
                RemoveEffect(effect);
            }
        }

        /// <summary>
        /// 效果更新
        /// </summary>
        public void UpdateEffects(float deltaTime)
        {
            // 使用预分配的List避免GC
            entitiesToRemove.Clear();
            // Removal waits until after the loop because RemoveEffect changes entityEffects and
            // its lists, which cannot be modified inside the foreach.
            effectsToRemove.Clear();

            foreach (var kvp in entityEffects)
            {
                var target = kvp.Key;
                var effects = kvp.Value;

                // 如果目标死亡，标记清理
                if (target == null || !target.IsAlive)
                {
                    entitiesToRemove.Add(target);
                    continue;
                }

                // 更新效果
                foreach (var effect in effects)
                {
                    effect.Update(deltaTime);

                    // 标记需要移除的效果
                    if (effect.RemainingTime <= 0 && !effect.RemainForever)
                    {
                        // Expiry is checked after this frame's Update, so an effect that runs out
                        // during the tick is removed in the same frame. Effects flagged
                        // RemainForever stay whatever their RemainingTime is.
                        effectsToRemove.Add((target, effect));
                    }
                }
            }

            // 移除过期效果
            foreach (var (target, effect) in effectsToRemove)
            {
                RemoveEffect(effect);
            }

            // 清理死亡实体的效果
            foreach (var entity in entitiesToRemove)
            {
                if (entityEffects.ContainsKey(entity))
                {
                    // The list is copied first because each RemoveEffect shrinks it and, once it
                    // is empty, deletes the entity's key.
                    var effects = entityEffects[entity].ToList();
                    foreach (var effect in effects)
                    {
                        RemoveEffect(effect);
                    }
                    entityEffects.Remove(entity);
                }
            }
        }

        // 预分配的集合，避免GC分配
        private List<ICombatEntity> entitiesToRemove = new List<ICombatEntity>();
        private List<(ICombatEntity target, IEffect effect)> effectsToRemove = new List<(ICombatEntity, IEffect)>();

        /// <summary>
        /// 获取目标的所有效果
        /// </summary>
        public List<IEffect> GetEffectsByTarget(ICombatEntity target)
        {
            if (target == null || !entityEffects.ContainsKey(target))
                return new List<IEffect>();

            // A copy is returned, so callers can change it without touching the manager's list.
            return new List<IEffect>(entityEffects[target]);
        }

        /// <summary>
        /// 获取特定类型的效果
        /// </summary>
        public List<IEffect> GetEffectsByType(ICombatEntity target, EffectType type)
        {
            if (target == null || !entityEffects.ContainsKey(target))
                return new List<IEffect>();

            return entityEffects[target].Where(e => e.Config.Type == type).ToList();
        }

        /// <summary>
        /// 清除目标的所有效果
        /// </summary>
        public void ClearAllEffects(ICombatEntity target)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return;

            var effects = entityEffects[target].ToList();
            foreach (var effect in effects)
            {
                RemoveEffect(effect);
            }
        }

        /// <summary>
        /// 驱散Buff
        /// </summary>
        public void DispelBuffs(ICombatEntity target, int count = 1)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return;

            // Only positive, dispellable effects qualify, removed in ascending Priority up to
            // count. Example: buffs with priorities 3, 1 and 2 and a count of 2 lose the ones with
            // 1 and 2. A count of zero or less removes nothing.
            var buffs = entityEffects[target]
                .Where(e => e.Config.IsPositive && e.Config.CanDispel)
                .OrderBy(e => e.Config.Priority)
                .Take(count)
                .ToList();

            foreach (var buff in buffs)
            {
                RemoveEffect(buff);
            }
        }

        /// <summary>
        /// 驱散Debuff
        /// </summary>
        public void DispelDebuffs(ICombatEntity target, int count = 1)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return;

            var debuffs = entityEffects[target]
                .Where(e => !e.Config.IsPositive && e.Config.CanDispel)
                .OrderBy(e => e.Config.Priority)
                .Take(count)
                .ToList();

            foreach (var debuff in debuffs)
            {
                RemoveEffect(debuff);
            }
        }

        /// <summary>
        /// 获取目标总护盾值
        /// </summary>
        public float GetTotalShield(ICombatEntity target)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return 0;

            return entityEffects[target]
                .OfType<ShieldEffect>()
                .Sum(shield => shield.CurrentShield);
        }

        /// <summary>
        /// 应用护盾吸收伤害
        /// </summary>
        public float ApplyShieldAbsorb(ICombatEntity target, float damage)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return damage;

            // Shields are used up from the lowest Priority first. The ToList copy lets
            // RemoveEffect drop a spent shield without disturbing this loop.
            var shields = entityEffects[target]
                .OfType<ShieldEffect>()
                .OrderBy(s => s.Config.Priority)
                .ToList();

            float remainingDamage = damage;

            foreach (var shield in shields)
            {
                if (remainingDamage <= 0) break;

                // The value AbsorbDamage returns becomes the damage handed to the next shield.
                // Example: with 100 damage, if the first shield returns 70 and the second returns
                // 0, the method returns 0.
                remainingDamage = shield.AbsorbDamage(remainingDamage);

                // 如果护盾被完全吸收，移除护盾效果
                if (shield.CurrentShield <= 0)
                {
                    // A spent shield is removed at once, so GetTotalShield and later hits no
                    // longer count it.
                    RemoveEffect(shield);
                }
            }

            return remainingDamage;
        }

        /// <summary>
        /// 获取嘲讽来源
        /// </summary>
        public ICombatEntity GetTauntSource(ICombatEntity target)
        {
            if (target == null || !entityEffects.ContainsKey(target)) return null;

            // If several taunts are present, the first in the list wins. That is the earliest one
            // applied, since new effects are appended.
            var tauntEffect = entityEffects[target]
                .OfType<TauntEffect>()
                .FirstOrDefault();

            return tauntEffect?.TauntSource;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                // The static is cleared only when this is the registered instance, so a destroyed
                // duplicate cannot wipe out the live singleton. The next Instance access then
                // builds a new manager.
                instance = null;
            }
        }
    }
}
