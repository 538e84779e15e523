/*
 * Builds skill and effect objects from config records loaded by ID through ConfigLoader when the
 * factory is constructed. CreateSkill picks a skill class from the config's SkillType.
 * CreateEffect picks an effect class, plus its damage or stat arguments, from the config's
 * EffectType. Both log and return null for an unknown ID or type. The two batch methods scan every
 * skill config and build each match at level 1 through CreateSkill. EffectManager gets the shared
 * instance and calls CreateEffect for each effect it applies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSkillSystem
{
    public class SkillFactory : ISkillFactory
    {
        private static SkillFactory instance;
        /// <summary>
        /// Created on first access, which loads all configs at that point; later calls reuse the
        /// same dictionaries.
        /// </summary>
        public static SkillFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SkillFactory();
                }
                return instance;
            }
        }

        // 配置缓存
        private Dictionary<int, SkillConfig> skillConfigs;
        /// <summary>
        /// Both config tables map a config ID to its record, and CreateSkill and CreateEffect look
        /// records up by these keys.
        /// </summary>
        private Dictionary<int, SkillEffectConfig> effectConfigs;

        // 效果类型映射
        private Dictionary<EffectType, System.Type> effectTypes;

        public SkillFactory()
        {
            InitializeConfigs();
            InitializeEffectTypes();
        }

        /// <summary>
        /// Replaces both dictionaries wholesale with what ConfigLoader returns, which lets
        /// ReloadConfigs reuse it.
        /// </summary>
        private void InitializeConfigs()
        {
            skillConfigs = ConfigLoader.GetConfigs<SkillConfig>();
            effectConfigs = ConfigLoader.GetConfigs<SkillEffectConfig>();
        }

        /// <summary>
        /// This table gates CreateEffect. An EffectType missing here is rejected before the switch,
        /// and one listed here without a switch case goes to reflection. Several types share one
        /// class and are told apart only by the constructor arguments CreateEffect passes.
        /// </summary>
        private void InitializeEffectTypes()
        {
            // 注册效果类型映射
            effectTypes = new Dictionary<EffectType, System.Type>
            {
                { EffectType.PhysicalDamage, typeof(DamageEffect) },
                { EffectType.MagicalDamage, typeof(DamageEffect) },
                { EffectType.IceDamage, typeof(DamageEffect) },
                { EffectType.FireDamage, typeof(DamageEffect) },
                { EffectType.Heal, typeof(HealEffect) },
                { EffectType.Shield, typeof(ShieldEffect) },
                { EffectType.AttackBonus, typeof(StatModifyEffect) },
                { EffectType.DefenseBonus, typeof(StatModifyEffect) },
                { EffectType.MagicDefenseBonus, typeof(StatModifyEffect) },
                { EffectType.SpeedBonus, typeof(StatModifyEffect) },
                { EffectType.EnergyRegenBonus, typeof(StatModifyEffect) },
                { EffectType.Freeze, typeof(StatModifyEffect) },        
                { EffectType.Frozen, typeof(FrozenEffect) },            
                { EffectType.Burn, typeof(BurnEffect) },
                { EffectType.Blind, typeof(StatModifyEffect) },         
                { EffectType.Immobilize, typeof(ImmobilizeEffect) },
                { EffectType.Taunt, typeof(TauntEffect) },
                { EffectType.SuckBlood, typeof(SuckBloodEffect) },
                { EffectType.EnergyRestore, typeof(EnergyRestoreEffect) },
                { EffectType.DispelBuff, typeof(DispelBuffEffect) },
                { EffectType.DispelDebuff, typeof(DispelDebuffEffect) }
            };
        }

        public ISkill CreateSkill(int skillID, int level = 1)
        {
            // An unknown skill ID is logged and gives null, and the batch methods skip such nulls.
            if (!skillConfigs.TryGetValue(skillID, out var config))
            {
                Debug.LogError($"找不到技能配置: {skillID}");
                return null;
            }

            // The level goes straight into the chosen skill's constructor. Any SkillType without a
            // case is logged and gives null.
            switch (config.Type)
            {
                case SkillType.Passive:
                    return new PassiveSkill(config, level);

                case SkillType.Active:
                    return new ActiveSkill(config, level);

                case SkillType.Conditional:
                    return new ConditionalSkill(config, level);

                case SkillType.Set:
                    return new SetSkill(config, level);

                case SkillType.Ring:
                    return new RingSkill(config, level);

                default:
                    Debug.LogError($"未知的技能类型: {config.Type}");
                    return null;
            }
        }

        public IEffect CreateEffect(int effectID, ICombatEntity source, int level = 1)
        {
            if (!effectConfigs.TryGetValue(effectID, out var config))
            {
                Debug.LogError($"找不到效果配置: {effectID}");
                return null;
            }

            // Finding the ID in effectConfigs is not enough; the config's type must also be
            // registered in effectTypes.
            if (!effectTypes.TryGetValue(config.Type, out var effectType))
            {
                Debug.LogError($"未注册的效果类型: {config.Type}");
                return null;
            }

            switch (config.Type)
            {
                // The four damage types share DamageEffect and differ only in the DamageType
                // passed to it.
                case EffectType.PhysicalDamage:
                    return new DamageEffect(config, source, DamageType.Physical, level);
                case EffectType.MagicalDamage:
                    return new DamageEffect(config, source, DamageType.Magical, level);
                case EffectType.IceDamage:
                    return new DamageEffect(config, source, DamageType.Ice, level);
                case EffectType.FireDamage:
                    return new DamageEffect(config, source, DamageType.Fire, level);
                case EffectType.Heal:
                    return new HealEffect(config, source, level);
                case EffectType.Shield:
                    return new ShieldEffect(config, source, level);
                // The stat effects share StatModifyEffect, and the StatType argument picks the
                // stat. For example, SpeedBonus and Freeze both target AttackSpeed. Every case
                // passes the same true argument.
                case EffectType.AttackBonus:
                    return new StatModifyEffect(config, source, StatType.AttackPower, true, level);
                case EffectType.DefenseBonus:
                    return new StatModifyEffect(config, source, StatType.PhysicalDefense, true, level);
                case EffectType.MagicDefenseBonus:
                    return new StatModifyEffect(config, source, StatType.MagicDefenseBonus, true, level);
                case EffectType.SpeedBonus:
                    return new StatModifyEffect(config, source, StatType.AttackSpeed, true, level);
                case EffectType.EnergyRegenBonus:
                    return new StatModifyEffect(config, source, StatType.EnergyRegenBonus, true, level);
                case EffectType.Freeze:
                    return new StatModifyEffect(config, source, StatType.AttackSpeed, true, level);
                case EffectType.Frozen:
                    return new FrozenEffect(config, source, level);
                case EffectType.Burn:
                    return new BurnEffect(config, source, level);
                case EffectType.Blind:
                    return new StatModifyEffect(config, source, StatType.HitChance, true, level);
                case EffectType.Immobilize:
                    return new ImmobilizeEffect(config, source, level);
                case EffectType.Taunt:
                    return new TauntEffect(config, source, level);
                case EffectType.SuckBlood:
                    return new SuckBloodEffect(config, source, level);
                case EffectType.EnergyRestore:
                    return new EnergyRestoreEffect(config, source, level);
                case EffectType.DispelBuff:
                    return new DispelBuffEffect(config, source, level);
                case EffectType.DispelDebuff:
                    return new DispelDebuffEffect(config, source, level);
                default:
                    // 默认使用反射创建
                    try
                    {
                        // Reflection needs a public constructor taking (SkillEffectConfig,
                        // ICombatEntity, int) on the registered class. Any exception, including
                        // one for a missing constructor, is logged and turned into null.
                        return (IEffect)System.Activator.CreateInstance(effectType, config, source, level);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError($"创建效果失败: {config.Type}, 错误: {e.Message}");
                        return null;
                    }
            }
        }

        /// <summary>
        /// 从配置批量创建技能
        /// </summary>
        public List<ISkill> CreateCharacterSkills(CharacterType characterType)
        {
            var skills = new List<ISkill>();

            // Every skill config is scanned on each call, so the cost grows with the total number
            // of skills, not with how many match.
            foreach(var config in skillConfigs.Values)
            {
                if (config is not null && config.CharacterType == characterType)
                {
                    // Skills here are always built at level 1, and the result follows the
                    // dictionary's enumeration order.
                    var skill = CreateSkill(config.ID);
                    if (skill != null)
                    {
                        skills.Add(skill);
                    }
            }
            }

            return skills;
        }

        /// <summary>
        /// 为装备创建技能
        /// </summary>
        public List<ISkill> CreateEquipmentSkills(EquipmentType equipmentType)
        {
            var skills = new List<ISkill>();

            foreach (var config in skillConfigs.Values)
            {
                // Same scan as CreateCharacterSkills, matched on EquipmentType instead.
                if (config.EquipmentType == equipmentType)
                {
                    var skill = CreateSkill(config.ID);
                    if (skill != null)
                    {
                        skills.Add(skill);
                    }
                }
            }

            return skills;
        }

        /// <summary>
        /// 重新加载配置
        /// </summary>
        public void ReloadConfigs()
        {
            // Only the two config tables are replaced. The effect type map stays as it is, and
            // skills or effects already created are not rebuilt by this call.
            InitializeConfigs();
        }
    }
}
