/*
 * Base MonoBehaviour for a combat participant that holds HP, energy, base stats, learned skills
 * and active effects. Incoming damage is sized by DamageCalculator.Instance and then applied
 * through the CurrentHp setter, which clamps the value and raises OnLoseHp and OnHpChanged;
 * reaching zero raises OnDeath and then strips every effect. Stat modifiers are applied by
 * SetModifiedStat, which rewrites the stat fields in place from a cached pre-modifier value.
 * RemoveEffect triggers that recompute, but AddEffect does not. Taunt stores the previous target's
 * index from CombatManager and looks the target up again by that index when the taunt ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 战斗实体基类
    /// </summary>
    public abstract class CombatEntity : MonoBehaviour, ICombatEntity
    {
        [Header("基础信息")]
        [SerializeField] protected int entityID;
        [SerializeField] protected string entityName;
        [SerializeField] protected CharacterType characterType;

        [Header("基础属性")]
        [SerializeField] protected float maxHp = 100f;
        [SerializeField] protected float maxEnergy = 100f;
        [SerializeField] protected float attackPower = 10f;
        [SerializeField] protected float physicalDefense = 5f;
        [SerializeField] protected float magicalDefense = 5f;
        [SerializeField] protected float attackSpeed = 1f;
        [SerializeField] protected float moveSpeed = 5f;
        [SerializeField] protected float hitChance = 1f;

        /// <summary>
        /// Stays 0 until Start runs, so IsAlive is false before then.
        /// </summary>
        protected float currentHp;
        protected float currentEnergy;
        /// <summary>
        /// Invoked on every CurrentHp assignment, after OnLoseHp, including heals and assignments
        /// that leave the value unchanged.
        /// </summary>
        public UnityEngine.Events.UnityAction OnHpChanged;

        [SerializeField] protected CombatEntity combatTarget;
        /// <summary>
        /// An index into CombatManager's target list, taken with the flag false, and not a
        /// reference; it starts at 0.
        /// </summary>
        private int targetIndexBeforeTaunt = 0;

        public CombatPosition CombatPosition;

        #region 接口实现

        public int EntityID => entityID;
        public string Name => entityName;
        public CharacterType CharacterType => characterType;
        public float MaxHp => maxHp;
        /// <summary>
        /// The setter clamps to 0..maxHp. For example, with maxHp 100, assigning 30 - 50 = -20
        /// stores 0. Both events fire on every assignment, so OnLoseHp also fires on heals.
        /// </summary>
        public float CurrentHp 
        { 
            get => currentHp; 
            set 
            { 
                currentHp = Mathf.Clamp(value, 0, maxHp); 
                OnLoseHp?.Invoke(this, currentHp);
                OnHpChanged?.Invoke(); // 触发血量变化事件
            } 
        }

        public float MaxEnergy => maxEnergy;
        /// <summary>
        /// Clamped to 0..maxEnergy and raises no event.
        /// </summary>
        public float CurrentEnergy 
        { 
            get => currentEnergy; 
            set => currentEnergy = Mathf.Clamp(value, 0, maxEnergy); 
        }

        /// <summary>
        /// GetModifiedStat returns its input unchanged here, so these getters return the fields,
        /// which SetModifiedStat may already have rewritten.
        /// </summary>
        public float AttackPower => GetModifiedStat(StatType.AttackPower, attackPower);
        public float PhysicalDefense => GetModifiedStat(StatType.PhysicalDefense, physicalDefense);
        public float MagicalDefense => GetModifiedStat(StatType.MagicalDefense, magicalDefense);
        public float AttackSpeed => GetModifiedStat(StatType.AttackSpeed, attackSpeed);
        public float MoveSpeed => GetModifiedStat(StatType.MoveSpeed, moveSpeed);
        public float HitChance => GetModifiedStat(StatType.HitChance, hitChance);

        public bool IsAlive => currentHp > 0;
        /// <summary>
        /// Frozen blocks attacking, skills and movement, while Immobilize blocks only attacking and
        /// movement.
        /// </summary>
        public bool CanAttack => IsAlive && !HasEffect(EffectType.Frozen) && !HasEffect(EffectType.Immobilize);
        public bool CanUseSkill => IsAlive && !HasEffect(EffectType.Frozen);
        public bool CanMove => IsAlive && !HasEffect(EffectType.Frozen) && !HasEffect(EffectType.Immobilize);

        public List<ISkill> Skills => skills;
        public List<IEffect> Effects => effects;

        /// <summary>
        /// The setter casts with as, so an ICombatEntity that is not a CombatEntity stores null.
        /// </summary>
        public ICombatEntity CombatTarget { get => combatTarget; set => combatTarget = value as CombatEntity; }

        #endregion

        #region 事件

        /// <summary>
        /// 受到伤害事件
        /// </summary>
        public event System.Action<ICombatEntity, float> OnTakeDamage;

        /// <summary>
        /// 造成伤害事件
        /// </summary>
        public event System.Action<ICombatEntity, float> OnDealDamage;

        /// <summary>
        /// 生命值变化事件
        /// </summary>
        public event System.Action<ICombatEntity, float> OnLoseHp;

        /// <summary>
        /// 死亡事件
        /// </summary>
        public event System.Action<ICombatEntity> OnDeath;

        /// <summary>
        /// 效果应用事件
        /// </summary>
        public event System.Action<ICombatEntity, IEffect> OnEffectApplied;

        /// <summary>
        /// 效果移除事件
        /// </summary>
        public event System.Action<ICombatEntity, IEffect> OnEffectRemoved;
        #endregion

        protected List<ISkill> skills = new List<ISkill>();
        protected List<IEffect> effects = new List<IEffect>();
        /// <summary>
        /// A reusable buffer for UpdateEffects, so effects is not changed while it is being
        /// enumerated.
        /// </summary>
        protected List<IEffect> effectsToRemove = new List<IEffect>();
        // Each modified stat's value before any StatModifyEffect, kept when it is first modified.
        private Dictionary<StatType, float> baseStats = new Dictionary<StatType, float>();

        /// <summary>
        /// HP and energy are filled before InitializeSkills runs, so the subclass sees full values.
        /// </summary>
        protected virtual void Start()
        {
            currentHp = maxHp;
            currentEnergy = maxEnergy;

            InitializeSkills();
        }

        protected virtual void Update()
        {
            // Effects and cooldowns are ticked once a frame by EffectManager and SkillManager.
        }

        #region 战斗行为

        /// <summary>
        /// 受到伤害
        /// </summary>
        public virtual void TakeDamage(float damage, DamageType type, ICombatEntity source)
        {
            // An entity already at 0 HP ignores further damage, so Die runs only once per death.
            if (!IsAlive) return;

            // 计算实际伤害
            float actualDamage = DamageCalculator.Instance.CalculateDamage(source, this, damage, type);

            // The events below carry the calculated damage, not the HP actually lost. With 10 HP
            // and 25 damage, HP becomes 0 and the events report 25.
            CurrentHp -= actualDamage;

            // 触发受到伤害事件
            OnTakeDamage?.Invoke(this, actualDamage);

            // 触发造成伤害事件（如果有来源）
            if (source != null)
                (source as CombatEntity).OnDealDamage?.Invoke(source, actualDamage);

            // The death check comes after both events, so damage listeners run before OnDeath.
            if (!IsAlive)
                Die();
        }

        /// <summary>
        /// 回复生命值
        /// </summary>
        public virtual void Heal(float amount, ICombatEntity source)
        {
            if (!IsAlive) return;

            float oldHp = currentHp;
            CurrentHp += amount;
            // Measured after clamping. At 90/100 HP, healing 30 gives a healAmount of 10.
            float healAmount = currentHp - oldHp;

            Debug.Log($"{Name} 回复了 {healAmount} 点生命值");
        }

        /// <summary>
        /// 回复能量
        /// </summary>
        public virtual void RestoreEnergy(float amount)
        {
            CurrentEnergy += amount;
            // Logs the requested amount, not the clamped change.
            Debug.Log($"{Name} 回复了 {amount} 点能量");
        }

        /// <summary>
        /// 死亡
        /// </summary>
        protected virtual void Die()
        {
            Debug.Log($"{Name} 死亡了");
            // OnDeath fires before the effects are cleared, so listeners can still see them.
            OnDeath?.Invoke(this);

            // 清除所有效果
            ClearAllEffects();
        }

        public virtual void SetTaunt(ICombatEntity source)
        {
            // Without a current target, the taunt is ignored and no index is saved.
            if (combatTarget == null) return;
            targetIndexBeforeTaunt = CombatManager.Instance.GetTargetIndex(combatTarget, false);
            combatTarget = source as CombatEntity;
            Debug.Log($"{gameObject.name} 被 {source.Name} 嘲讽了", this);
        }

        public virtual void RemoveTaunt()
        {
            if (combatTarget == null) return;
            // Looks up whatever CombatManager has at the saved index at this moment.
            combatTarget = CombatManager.Instance.GetTargetByIndex(targetIndexBeforeTaunt, false);
            Debug.Log($"{gameObject.name} 的嘲讽效果消失了", this);
        }

        #endregion

        #region 效果管理

        /// <summary>
        /// 添加效果
        /// </summary>
        public virtual void AddEffect(IEffect effect)
        {
            // Null is ignored and duplicates are accepted. Stats are not recomputed here.
            if (effect == null) return;

            effects.Add(effect);
            OnEffectApplied?.Invoke(this, effect);
        }

        /// <summary>
        /// 移除效果
        /// </summary>
        public virtual void RemoveEffect(IEffect effect)
        {
            // List.Remove takes only the first occurrence. The stat recompute and the event run
            // only if something was removed, so the stat reflects the modifiers still in the list.
            if (effects.Remove(effect))
            {
                // A removed stat modifier no longer counts towards its stat.
                if (effect is StatModifyEffect statEffect)
                    SetModifiedStat(statEffect.StatType);
                OnEffectRemoved?.Invoke(this, effect);
            }
        }

        /// <summary>
        /// 移除指定类型的效果
        /// </summary>
        public virtual void RemoveEffectsByType(EffectType type)
        {
            // Copied with ToList because RemoveEffect changes effects; this local shadows the
            // effectsToRemove field.
            var effectsToRemove = effects.Where(e => e.Config.Type == type).ToList();
            foreach (var effect in effectsToRemove)
            {
                RemoveEffect(effect);
            }
        }

        /// <summary>
        /// 检查是否有指定类型的效果
        /// </summary>
        public virtual bool HasEffect(EffectType type)
        {
            return effects.Any(e => e.Config.Type == type);
        }

        /// <summary>
        /// 清除所有效果
        /// </summary>
        public virtual void ClearAllEffects()
        {
            // Same snapshot, because RemoveEffect edits the list being walked.
            var allEffects = effects.ToList();
            foreach (var effect in allEffects)
            {
                RemoveEffect(effect);
            }
        }

        /// <summary>
        /// 更新所有效果
        /// </summary>
        protected virtual void UpdateEffects(float deltaTime)
        {
            // 清空列表旧数据
            effectsToRemove.Clear();

            // 更新每个效果，并将需要移除的效果添加到移除列表
            foreach (var effect in effects)
            {
                effect.Update(deltaTime);

                // Permanent effects are kept even when their timer is at or below zero.
                if (effect.RemainingTime <= 0 && !effect.RemainForever)
                {
                    effectsToRemove.Add(effect);
                }
            }

            // 移除到期或结束的效果
            foreach (var effect in effectsToRemove)
            {
                // Removal runs in a second pass because changing effects inside the first foreach
                // would throw InvalidOperationException.
                RemoveEffect(effect);
            }
        }

        #endregion

        #region 技能管理

        /// <summary>
        /// 添加技能
        /// </summary>
        public virtual void AddSkill(ISkill skill)
        {
            if (skill == null) return;

            // 检查是否已存在同ID技能
            var existingSkill = skills.FirstOrDefault(s => s.SkillID == skill.SkillID);
            if (existingSkill != null)
            {
                // 保留高等级技能
                existingSkill.Level = Mathf.Max(existingSkill.Level, skill.Level);
                return;
            }

            skills.Add(skill);
            Debug.Log($"{Name} 学会了技能: {skill.SkillID}");
        }

        /// <summary>
        /// 移除技能
        /// </summary>
        public virtual void RemoveSkill(int skillID)
        {
            // Removes only the first skill with a matching ID; an unknown ID does nothing.
            var skill = skills.FirstOrDefault(s => s.SkillID == skillID);
            if (skill != null)
            {
                skills.Remove(skill);
                Debug.Log($"{Name} 遗忘了技能: {skillID}");
            }
        }

        /// <summary>
        /// 更新技能
        /// </summary>
        protected virtual void UpdateSkills(float deltaTime)
        {
            foreach (var skill in skills)
            {
                skill.UpdateCooldown(deltaTime);
            }
        }
        #endregion
        #region 属性计算

        /// <summary>
        /// 获取修改后的属性值
        /// </summary>
        protected virtual float GetModifiedStat(StatType statType, float baseStat)
        {
            // Returns the stat unchanged here; subclasses can override it.
            return baseStat;
        }

        /// <summary>
        /// Sums ModifyValue across every StatModifyEffect for this stat and writes the result into
        /// the stat's field. Each call works from the stat's value before any modifier, and the
        /// percentage flag comes from the last matching effect in the list.
        /// </summary>
        public void SetModifiedStat(StatType statType)
        {
            // Example: base attack 10 with two percentage effects of +20 and +30 gives a total of
            // 50 and a result of 1.5 × 10 = 15. A flat +5 followed by a percentage +20 gives a
            // total of 25 read as a percentage, so 12.5. With no matching effects left, the total
            // is 0 and the flag is false, which restores the base.
            float modifyValue = 0;
            bool isPercentage = false;
            foreach (var effect in effects)
            {
                if (effect is StatModifyEffect statEffect)
                {
                    if (statEffect.StatType == statType)
                    {
                        modifyValue += statEffect.ModifyValue;
                        isPercentage = statEffect.IsPercentage;
                    }
                }
            }
            // Changing maxHp does not touch currentHp until the next CurrentHp assignment clamps
            // it.
            switch (statType)
            {
                case StatType.AttackPower:
                    attackPower = SetStatValue(statType, modifyValue, attackPower, isPercentage);
                    break;
                case StatType.PhysicalDefense:
                    physicalDefense = SetStatValue(statType, modifyValue, physicalDefense, isPercentage);
                    break;
                case StatType.MagicalDefense:
                    magicalDefense = SetStatValue(statType, modifyValue, magicalDefense, isPercentage);
                    break;
                case StatType.AttackSpeed:
                    attackSpeed = SetStatValue(statType, modifyValue, attackSpeed, isPercentage);
                    break;
                case StatType.MoveSpeed:
                    moveSpeed = SetStatValue(statType, modifyValue, moveSpeed, isPercentage);
                    break;
                case StatType.MaxHp:
                    maxHp = SetStatValue(statType, modifyValue, maxHp, isPercentage);
                    break;
                case StatType.MaxEnergy:
                    maxEnergy = SetStatValue(statType, modifyValue, maxEnergy, isPercentage);
                    break;
                // Writes magicalDefense and caches under the MagicalDefense key, so it shares a
                // base with that stat.
                case StatType.MagicDefenseBonus:
                    magicalDefense = SetStatValue(StatType.MagicalDefense, modifyValue, magicalDefense, isPercentage);
                    break;
                case StatType.HitChance:
                    hitChance = SetStatValue(statType, modifyValue, hitChance, isPercentage);
                    break;
                // No field is changed for this stat.
                case StatType.EnergyRegenBonus:
                    break;
            }
        }

        /// <summary>
        /// The first call for a stat caches the current field value as its base, and later calls
        /// reuse that cached value. A direct edit to the field is therefore overwritten at the next
        /// recompute.
        /// </summary>
        private float SetStatValue(StatType statType, float totalValue, float currentStat, bool isPercentage)
        {
            if (!baseStats.TryGetValue(statType, out float baseStat))
                baseStats[statType] = baseStat = currentStat;
            // Percentage example: a base of 20 and a total of -25 give 0.75 × 20 = 15. Flat
            // example: the same values give 20 + (-25) = -5, which is not clamped.
            return isPercentage ? (1 + totalValue / 100f) * baseStat : totalValue + baseStat;
        }

        /// <summary>
        /// 获取位置
        /// </summary>
        public virtual Vector3 GetPosition()
        {
            // Reads and writes the GameObject's world-space transform position.
            return transform.position;
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        public virtual void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        #endregion
        #region 虚方法

        /// <summary>
        /// Called once from Start, after HP and energy have been filled.
        /// </summary>
        protected abstract void InitializeSkills();

        #endregion

    }
}
