/*
 * Turns a skill into a reaction to its owner's combat events. StartListening subscribes handlers
 * to the owner's damage-taken, damage-dealt and HP-loss events. Each handler checks the skill's
 * trigger conditions for the matching ConditionType before calling the inherited Use.
 * OnUseSkillCallback follows the same pattern for skill-use conditions, but it is public and must
 * be wired up by other code. Because every trigger goes through Use, the base cooldown and energy
 * checks still gate each firing, while CanUseInternal adds no further rule.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CombatSkillSystem
{
    /// <summary>
    /// 条件触发技能的实现
    /// </summary>
    public class ConditionalSkill : BaseSkill
    {
        private ConditionManager conditionManager;
        /// <summary>
        /// Guards Start/StopListening so handlers are added at most once and removed only when they
        /// were added. A second subscription would run the condition check twice per event.
        /// </summary>
        private bool isListening;

        public ConditionalSkill(SkillConfig config, int level = 1) : base(config, level)
        {
            conditionManager = ConditionManager.Instance;
        }

        protected override bool CanUseInternal(ICombatEntity caster, ICombatEntity target)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when the config lists at least one condition and every listed
        /// condition is of conditionType and passes ConditionManager. A skill listing one
        /// TakeDamage and one DealDamage condition therefore never fires, because each handler
        /// rejects the condition of the other type.
        /// </summary>
        private bool CheckCondition(ICombatEntity entity, ConditionType conditionType, params object[] parameters)
        {
            if (config.TriggerConditions == null || config.TriggerConditions.Length == 0) return false;

            foreach (int conditionId in config.TriggerConditions)
            {
                var condConfig = ConfigLoader.GetConfig<ConditionConfig>(conditionId, false);
                if (condConfig.Type != conditionType) return false;

                if (!conditionManager.CheckCondition(conditionId, entity, parameters))
                    return false;
            }
            return true;
        }

        protected override void UseInternal(ICombatEntity caster, ICombatEntity target)
        {
            // 获取目标列表
            List<ICombatEntity> targets = GetTargets(caster, target);

            // 应用技能效果
            ApplyEffects(caster, targets);
        }

        /// <summary>
        /// 开始监听条件
        /// </summary>
        public virtual void StartListening(ICombatEntity owner)
        {
            if (isListening) return;
            isListening = true;
            RegisterEventHandlers(owner);
        }

        /// <summary>
        /// 停止监听条件
        /// </summary>
        public virtual void StopListening(ICombatEntity owner)
        {
            if (!isListening) return;
            // Handlers are removed from the entity passed here, so it must be the same owner that
            // was given to StartListening.
            isListening = false;
            UnregisterEventHandlers(owner);
        }

        /// <summary>
        /// 注册事件处理器
        /// </summary>
        protected virtual void RegisterEventHandlers(ICombatEntity owner)
        {
            // 注册受伤事件
            owner.OnTakeDamage += OnOwnerTakeDamage;
            // 注册造成伤害事件
            owner.OnDealDamage += OnOwnerDealDamage;
            // 注册血量变化事件
            owner.OnLoseHp += OnOwnerLoseHp;
        }

        /// <summary>
        /// 取消注册事件处理器
        /// </summary>
        protected virtual void UnregisterEventHandlers(ICombatEntity owner)
        {
            owner.OnTakeDamage -= OnOwnerTakeDamage;
            owner.OnDealDamage -= OnOwnerDealDamage;
            owner.OnLoseHp -= OnOwnerLoseHp;
        }

        #region 事件处理

        /// <summary>
        /// 处理受伤事件
        /// </summary>
        protected virtual void OnOwnerTakeDamage(ICombatEntity entity, float damage)
        {
            // 检查受伤相关条件
            if (CheckCondition(entity, ConditionType.TakeDamage, damage))
            {
                // Use is called without a target, so single-target configs resolve to no targets
                // in GetTargets, while self and group target types still apply effects.
                Use(entity);
            }
        }

        /// <summary>
        /// 处理造成伤害事件
        /// </summary>
        protected virtual void OnOwnerDealDamage(ICombatEntity entity, float damage)
        {
            // 检查造成伤害相关条件
            if (CheckCondition(entity, ConditionType.DealDamage, damage))
            {
                Use(entity);
            }
        }

        /// <summary>
        /// 处理血量变化事件
        /// </summary>
        protected virtual void OnOwnerLoseHp(ICombatEntity entity, float hp)
        {
            // 检查血量变化相关条件
            if (CheckCondition(entity, ConditionType.HpPercentage, hp))
            {
                // The hp value from the event is the parameter handed to the HpPercentage
                // condition check.
                Use(entity);
            }
        }

        public void OnUseSkillCallback(ICombatEntity entity, int skillID)
        {
            // 检查使用技能相关条件
            if (CheckCondition(entity, ConditionType.SkillUse, skillID))
            {
                // Unlike the damage handlers, this call passes the owner's CombatTarget, so
                // single-target skills have something to hit.
                Use(entity, entity.CombatTarget);
            }
        }
        #endregion
    }
} 
