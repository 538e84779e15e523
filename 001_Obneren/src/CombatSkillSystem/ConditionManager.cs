/*
 * Evaluates configured combat conditions. Each condition ID maps to a ConditionConfig, loaded from
 * ConfigLoader at construction, and that config's Type picks a handler delegate from a table.
 * CheckCondition is the single entry point: it logs and returns false when either lookup fails,
 * and otherwise passes the entity, config and caller-supplied parameters to the handler. Handlers
 * read their threshold from config.Parameters[0] and compare through float or int CompareValues
 * overloads. Event-style handlers expect the caller to put the event value in parameters[0].
 * CheckCompoundCondition and CheckWeightedCondition combine several IDs, each evaluated through
 * CheckCondition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 条件管理器 - 负责条件判断
    /// </summary>
    public class ConditionManager : IConditionManager
    {
        /// <summary>
        /// Lazily created shared instance. The constructor is also public, and each new instance
        /// loads its own config dictionary and handler table.
        /// </summary>
        private static ConditionManager instance;
        public static ConditionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConditionManager();
                }
                return instance;
            }
        }

        // 条件配置字典
        private Dictionary<int, ConditionConfig> conditionConfigs;

        // 条件处理器
        private Dictionary<ConditionType, Func<ICombatEntity, ConditionConfig, object[], bool>> conditionHandlers;

        /// <summary>
        /// Both tables are filled here, so CheckCondition can be called as soon as construction
        /// returns.
        /// </summary>
        public ConditionManager()
        {
            InitializeConfigs();
            InitializeHandlers();
        }

        /// <summary>
        /// 初始化配置
        /// </summary>
        private void InitializeConfigs()
        {
            // 从配置加载器获取条件配置
            conditionConfigs = ConfigLoader.GetConfigs<ConditionConfig>();
        }

        /// <summary>
        /// 初始化条件处理器
        /// </summary>
        private void InitializeHandlers()
        {
            // Each ConditionType maps to one private checker. For a type missing from this table,
            // CheckCondition logs an error and returns false until RegisterConditionHandler adds
            // that type.
            conditionHandlers = new Dictionary<ConditionType, Func<ICombatEntity, ConditionConfig, object[], bool>>
            {
                { ConditionType.HpPercentage, CheckHpPercentage },
                { ConditionType.EnergyPercentage, CheckEnergyPercentage },
                { ConditionType.BuffCount, CheckBuffCount },
                { ConditionType.DebuffCount, CheckDebuffCount },
                { ConditionType.TimeInterval, CheckTimeInterval },
                { ConditionType.AttackCount, CheckAttackCount },
                { ConditionType.SkillUse, CheckSkillUse },
                { ConditionType.TakeDamage, CheckTakeDamage },
                { ConditionType.DealDamage, CheckDealDamage },
                { ConditionType.AllyDeath, CheckAllyDeath },
                { ConditionType.EnemyDeath, CheckEnemyDeath }
            };
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public bool CheckCondition(int conditionID, ICombatEntity entity, params object[] parameters)
        {
            // 获取条件配置
            if (!conditionConfigs.TryGetValue(conditionID, out ConditionConfig config))
            {
                // An unknown ID is reported and treated as an unmet condition rather than thrown,
                // so compound and weighted checks carry on with the remaining IDs.
                Debug.LogError($"找不到条件配置: {conditionID}");
                return false;
            }

            // 获取条件处理器
            if (!conditionHandlers.TryGetValue(config.Type, out var handler))
            {
                Debug.LogError($"未注册的条件类型: {config.Type}");
                return false;
            }

            // 调用处理器检查条件
            return handler(entity, config, parameters);
        }

        /// <summary>
        /// 注册条件处理器
        /// </summary>
        public void RegisterConditionHandler(ConditionType type, Func<ICombatEntity, ConditionConfig, object[], bool> handler)
        {
            // Indexer assignment adds a new type or replaces an existing handler, including the
            // built-in ones, on this instance only.
            conditionHandlers[type] = handler;
        }

        #region 条件处理方法

        /// <summary>
        /// Computes 100 minus the current-to-max HP percentage, so the compared value rises as HP
        /// drops. A null or dead entity never satisfies it.
        /// </summary>
        private bool CheckHpPercentage(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (entity == null || !entity.IsAlive) return false;

            float hpPercentage = 100f - (entity.CurrentHp / entity.MaxHp * 100f);
            float threshold = config.Parameters[0];

            return CompareValues(hpPercentage, threshold, config.CompareType);
        }

        /// <summary>
        /// Unlike the HP check, this compares the remaining energy percentage directly with the
        /// threshold.
        /// </summary>
        private bool CheckEnergyPercentage(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (entity == null || !entity.IsAlive) return false;

            float energyPercentage = entity.CurrentEnergy / entity.MaxEnergy * 100f;
            float threshold = config.Parameters[0];

            return CompareValues(energyPercentage, threshold, config.CompareType);
        }

        /// <summary>
        /// Counts effects whose config is positive, without checking IsAlive. The threshold is cast
        /// to int, so the integer CompareValues overload compares exactly.
        /// </summary>
        private bool CheckBuffCount(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (entity == null) return false;

            var effects = EffectManager.Instance.GetEffectsByTarget(entity);
            int buffCount = 0;
            foreach (var effect in effects)
            {
                if (effect.Config.IsPositive)
                {
                    buffCount++;
                }
            }
            
            int threshold = (int)config.Parameters[0];

            return CompareValues(buffCount, threshold, config.CompareType);
        }

        /// <summary>
        /// Counts every effect whose config is not positive, so the buff and debuff counts together
        /// cover all effects returned for the entity.
        /// </summary>
        private bool CheckDebuffCount(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (entity == null) return false;
            
            var effects = EffectManager.Instance.GetEffectsByTarget(entity);
            int debuffCount = 0;
            foreach (var effect in effects)
            {
                if (!effect.Config.IsPositive)
                {
                    debuffCount++;
                }
            }

            int threshold = (int)config.Parameters[0];

            return CompareValues(debuffCount, threshold, config.CompareType);
        }

        /// <summary>
        /// Expects the last trigger time as a boxed float in parameters[0]. With no parameter, or a
        /// value of another type such as int or double, the check passes, so a first use is not
        /// blocked. Example: interval 5 and lastTime 10 give false at Time.time 14.9 and true at
        /// 15.
        /// </summary>
        private bool CheckTimeInterval(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0 || !(parameters[0] is float lastTime)) return true;

            float interval = config.Parameters[0];

            return Time.time - lastTime >= interval;
        }

        /// <summary>
        /// The caller supplies the current attack count as a boxed int. Missing or non-int input
        /// fails this check, unlike the time check.
        /// </summary>
        private bool CheckAttackCount(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0 || !(parameters[0] is int currentCount)) return false;

            int requiredCount = (int)config.Parameters[0];

            return CompareValues(currentCount, requiredCount, config.CompareType);
        }

        /// <summary>
        /// Requires an exact ID match and ignores CompareType. The configured value is cast to int,
        /// so a configured 1001.0 matches skill 1001.
        /// </summary>
        private bool CheckSkillUse(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0 || !(parameters[0] is int skillID)) return false;

            int targetSkillID = (int)config.Parameters[0];

            return skillID == targetSkillID;
        }

        /// <summary>
        /// TakeDamage and DealDamage have identical bodies: each compares the float amount in
        /// parameters[0] with the threshold. Which event is meant depends only on where the caller
        /// runs the check.
        /// </summary>
        private bool CheckTakeDamage(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0 || !(parameters[0] is float damage)) return false;

            float threshold = config.Parameters[0];

            return CompareValues(damage, threshold, config.CompareType);
        }

        private bool CheckDealDamage(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0 || !(parameters[0] is float damage)) return false;

            float threshold = config.Parameters[0];

            return CompareValues(damage, threshold, config.CompareType);
        }

        /// <summary>
        /// The dead entity must be passed in parameters[0]; anything that is not an ICombatEntity
        /// fails the check.
        /// </summary>
        private bool CheckAllyDeath(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0) return false;

            ICombatEntity deadEntity = parameters[0] as ICombatEntity;
            if (deadEntity == null) return false;

            return IsAlly(entity, deadEntity);
        }

        private bool CheckEnemyDeath(ICombatEntity entity, ConditionConfig config, object[] parameters)
        {
            if (parameters.Length == 0) return false;

            ICombatEntity deadEntity = parameters[0] as ICombatEntity;
            if (deadEntity == null) return false;

            return IsEnemy(entity, deadEntity);
        }

        #endregion

        #region 条件比较方法

        /// <summary>
        /// Equality uses Mathf.Approximately, so small rounding differences in computed percentages
        /// still count as equal. Ordering comparisons are exact, and an unlisted CompareType yields
        /// false.
        /// </summary>
        private bool CompareValues(float value1, float value2, CompareType compareType)
        {
            switch (compareType)
            {
                case CompareType.Equal:
                    return Mathf.Approximately(value1, value2);
                case CompareType.NotEqual:
                    return !Mathf.Approximately(value1, value2);
                case CompareType.Greater:
                    return value1 > value2;
                case CompareType.GreaterEqual:
                    return value1 >= value2;
                case CompareType.Less:
                    return value1 < value2;
                case CompareType.LessEqual:
                    return value1 <= value2;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This integer overload is chosen at compile time when both arguments are int, as for buff
        /// and attack counts. Equality here is exact.
        /// </summary>
        private bool CompareValues(int value1, int value2, CompareType compareType)
        {
            switch (compareType)
            {
                case CompareType.Equal:
                    return value1 == value2;
                case CompareType.NotEqual:
                    return value1 != value2;
                case CompareType.Greater:
                    return value1 > value2;
                case CompareType.GreaterEqual:
                    return value1 >= value2;
                case CompareType.Less:
                    return value1 < value2;
                case CompareType.LessEqual:
                    return value1 <= value2;
                default:
                    return false;
            }
        }

        #endregion

        #region 队伍判断（简化实现）

        private bool IsAlly(ICombatEntity a, ICombatEntity b)
        {
            return true;
        }

        private bool IsEnemy(ICombatEntity a, ICombatEntity b)
        {
            return !IsAlly(a, b);
        }

        #endregion

        #region 高级条件判断

        /// <summary>
        /// 检查复合条件（与/或）
        /// </summary>
        public bool CheckCompoundCondition(ICombatEntity entity, int[] conditionIDs, bool requireAll = true, params object[] parameters)
        {
            // A null or empty list counts as satisfied in both AND and OR mode.
            if (conditionIDs == null || conditionIDs.Length == 0) return true;

            // Seeding with requireAll starts AND at true and OR at false. Example: for IDs a, b, c
            // in AND mode with b failing, the loop stops after b and never evaluates c.
            bool result = requireAll;

            foreach (int conditionID in conditionIDs)
            {
                // Every condition receives the same parameters array, so all of them must accept
                // the same parameters[0] layout.
                bool currentResult = CheckCondition(conditionID, entity, parameters);

                if (requireAll)
                {
                    result &= currentResult;
                    if (!result) break; // 与条件，有一个为false则整体为false
                }
                else
                {
                    result |= currentResult;
                    if (result) break; // 或条件，有一个为true则整体为true
                }
            }

            return result;
        }

        /// <summary>
        /// 检查权重条件（加权平均）
        /// </summary>
        public bool CheckWeightedCondition(ICombatEntity entity, int[] conditionIDs, float[] weights, float threshold, params object[] parameters)
        {
            // An empty list passes. A weights array whose length differs from the ID list fails
            // without evaluating any condition.
            if (conditionIDs == null || conditionIDs.Length == 0) return true;
            if (weights == null || weights.Length != conditionIDs.Length) return false;

            float totalWeight = 0f;
            float weightedScore = 0f;

            // Every weight adds to the total, but only weights of passing conditions add to the
            // score. Example: weights 2, 1, 1 with the first and third passing give 3 / 4 = 0.75,
            // which meets a threshold of 0.7.
            for (int i = 0; i < conditionIDs.Length; i++)
            {
                totalWeight += weights[i];
                if (CheckCondition(conditionIDs[i], entity, parameters))
                {
                    weightedScore += weights[i];
                }
            }

            return weightedScore / totalWeight >= threshold;
        }

        #endregion
    }
}
