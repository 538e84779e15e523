/*
 * Provides the shared use pipeline for skills. CanUse runs the common gates (a living caster, no
 * cooldown, enough energy, the caster's CanUseSkill flag) and then defers to the subclass's
 * CanUseInternal. Use repeats that check, then charges energy, starts the cooldown, runs
 * UseInternal and raises OnUseSkill. The cooldown timer is the only per-use state: Use sets it and
 * UpdateCooldown counts it down, so outside code must call UpdateCooldown regularly. GetTargets
 * and ApplyEffects are helpers a subclass can chain in UseInternal: targets are resolved from the
 * config's TargetType, then every configured effect is applied at the skill's level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CombatSkillSystem
{
    /// <summary>
    /// 技能基类，实现通用的技能逻辑
    /// </summary>
    public abstract class BaseSkill : ISkill
    {
        #region 字段和属性

        protected SkillConfig config;
        protected int level;
        protected float cooldownTimer;

        public int SkillID => config.ID;
        public SkillConfig Config => config;
        public UnityAction<int> OnUseSkill { get; set; }
        
        public int Level
        {
            get => level;
            // Clamped to 1..MaxLevel, so with MaxLevel 5, assigning 8 stores 5 and assigning 0
            // stores 1. The constructor writes the field directly and does not pass through this
            // clamp.
            set => level = Mathf.Clamp(value, 1, config.MaxLevel);
        }

        public bool IsOnCooldown => cooldownTimer > 0;

        #endregion

        #region 构造函数

        protected BaseSkill(SkillConfig config, int level = 1)
        {
            this.config = config;
            this.level = level;
            this.cooldownTimer = 0;
            
        }

        #endregion

        #region ISkill接口实现

        /// <summary>
        /// 检查是否可以使用技能
        /// </summary>
        public virtual bool CanUse(ICombatEntity caster, ICombatEntity target = null)
        {
            // 检查基本条件
            if (caster == null || !caster.IsAlive)
                return false;

            // 检查冷却时间
            if (IsOnCooldown)
                return false;

            // 检查能量是否足够
            if (caster.CurrentEnergy < config.EnergyCost)
                return false;

            // 检查角色是否允许使用该类型技能
            if (!caster.CanUseSkill)
                return false;

            return CanUseInternal(caster, target);
        }

        /// <summary>
        /// 使用技能
        /// </summary>
        public virtual void Use(ICombatEntity caster, ICombatEntity target = null)
        {
            // Use runs every check again, so event handlers can call it without testing CanUse
            // first, and a failed check returns with nothing paid. After the checks, energy is
            // removed by passing the negative cost to RestoreEnergy, and the timer becomes
            // CooldownTime divided by 1000, so 1500 gives 1.5. Both steps happen before
            // UseInternal, so with a positive cooldown any nested Use of this skill during
            // UseInternal fails the cooldown check.
            if (!CanUse(caster, target))
                return;

            // 扣除能量
            caster.RestoreEnergy(-config.EnergyCost);

            // 设置冷却
            cooldownTimer = config.CooldownTime / 1000f;

            // 使用技能
            UseInternal(caster, target);

            Debug.Log($"{caster.Name} 使用了技能: {config.ID}");                // 触发技能使用事件
            // Listeners receive only the skill ID, and only after UseInternal's effects have run.
            OnUseSkill?.Invoke(config.ID);
        }

        /// <summary>
        /// 更新技能冷却
        /// </summary>
        public virtual void UpdateCooldown(float deltaTime)
        {
            if (cooldownTimer > 0)
            {
                cooldownTimer -= deltaTime;
                // Clamping at zero makes IsOnCooldown turn false exactly when the time runs out.
                // For example, 0.3 left minus a 0.5 step gives 0, not -0.2.
                if (cooldownTimer < 0)
                    cooldownTimer = 0;
            }
        }

        #endregion

        #region 抽象方法

        /// <summary>
        /// 技能使用的内部逻辑，由子类实现
        /// </summary>
        protected abstract bool CanUseInternal(ICombatEntity caster, ICombatEntity target);

        /// <summary>
        /// 技能释放的具体逻辑，由子类实现
        /// </summary>
        protected abstract void UseInternal(ICombatEntity caster, ICombatEntity target);
        #endregion
        #region 公共辅助方法

        /// <summary>
        /// 获取技能目标列表
        /// </summary>
        protected virtual List<ICombatEntity> GetTargets(ICombatEntity caster, ICombatEntity specificTarget = null)
        {
            List<ICombatEntity> targets = new List<ICombatEntity>();

            // Any TargetType not handled here leaves the list empty, and ApplyEffects then does
            // nothing.
            switch (config.TargetType)
            {
                case TargetType.Self:
                    // No alive check is needed here because CanUse already rejected dead casters.
                    targets.Add(caster);
                    break;
                case TargetType.SingleEnemy:
                    // Both single-target cases accept the passed target once it is non-null and
                    // alive. A Use call with no target therefore resolves to an empty list.
                    if (specificTarget != null && specificTarget.IsAlive)
                        targets.Add(specificTarget);
                    break;
                case TargetType.AllEnemies:
                    // Group cases ask CombatManager.Instance for the caster's side and drop null
                    // or dead entries.
                    targets.AddRange(CombatManager.Instance.GetEnemies(caster).FindAll(x => x != null && x.IsAlive));
                    break;
                case TargetType.SingleAlly:
                    if (specificTarget != null && specificTarget.IsAlive)
                        targets.Add(specificTarget);
                    break;
                case TargetType.AllAllies:
                    targets.AddRange(CombatManager.Instance.GetAllies(caster).FindAll(x => x != null && x.IsAlive));
                    break;
            }

            return targets;
        }

        /// <summary>
        /// 应用技能效果
        /// </summary>
        protected virtual void ApplyEffects(ICombatEntity caster, List<ICombatEntity> targets)
        {
            if (config.EffectIDs == null || config.EffectIDs.Length == 0)
                return;

            foreach (var target in targets)
            {
                foreach (int effectId in config.EffectIDs)
                {
                    // Each target gets every effect in config order, so two targets and three
                    // effect IDs make six ApplyEffect calls, each passing the caster and the
                    // current level.
                    EffectManager.Instance.ApplyEffect(effectId, target, caster, level);
                }
            }
        }

        #endregion
    }
} 
