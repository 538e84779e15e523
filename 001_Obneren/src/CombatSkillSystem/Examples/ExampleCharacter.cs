/*
 * Example combat character built on CombatEntity. On Start it lets the base class set up stats and
 * skills, binds an HP label to OnHpChanged and starts a waiting coroutine. Its InitializeSkills
 * override asks SkillManager to create each skill ID listed in the Inspector. The use, equipment
 * and lookup methods forward to SkillManager or read the inherited skills list. Context-menu
 * methods log the character's stats, skills and effects, and try its first attack-category or
 * skill-category skill on the current combat target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Object = System.Object;

namespace CombatSkillSystem.Examples
{
    /// <summary>
    /// 示例角色类 - 展示技能系统在角色中的使用
    /// 继承自CombatEntity，具备完整的战斗能力
    /// </summary>
    public class ExampleCharacter : CombatEntity
    {
        #region Inspector配置

        [Header("角色特定设置")]
        [SerializeField] private bool autoInitializeSkills = true;      // 是否自动初始化技能
        [SerializeField] private List<int> skillIds;                      // 需要测试的技能ID

        /// <summary>
        /// Read together with setPieceCounts by index, so equippedSets[0] is worn with
        /// setPieceCounts[0] pieces.
        /// </summary>
        [SerializeField] private EquipmentType[] equippedSets;          // 装备的套装类型
        [SerializeField] private int[] setPieceCounts;                  // 对应套装的件数
        
        /// <summary>
        /// UpdateHp writes to this label during Start and on every HP change, so it has to be
        /// assigned in the Inspector.
        /// </summary>
        [SerializeField] private TextMeshProUGUI hpText;                // 血量文本
        #endregion

        #region Unity生命周期

        protected override void Start()
        {
            // 调用父类Start方法，初始化基础属性和技能
            base.Start();
            
            // Subscribed after base.Start, then called once so the label shows the starting HP
            // before any change event arrives.
            OnHpChanged += UpdateHp;
            UpdateHp();
            StartCoroutine(AutoAttack());
        }

        /// <summary>
        /// 自动攻击协程
        /// </summary>
        private IEnumerator AutoAttack()
        {
            // combatTarget is read once when the coroutine starts. With no target the coroutine
            // ends; otherwise each loop pass only waits one second.
            if (combatTarget == null) yield break;

            while (true)
            {
                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateHp()
        {
            hpText.text = $"{CurrentHp}/{MaxHp}";
        }
        #endregion

        #region 技能系统初始化

        /// <summary>
        /// 初始化角色技能
        /// </summary>
        protected override void InitializeSkills()
        {
            // 使用SkillManager初始化技能
            if (SkillManager.Instance != null)
            {
                // Each listed ID goes to SkillManager with this character as owner. If
                // SkillManager.Instance is null, none of them are created here.
                foreach (int i in skillIds)
                {
                    SkillManager.Instance.InitializeSkill(this, i); 
                }
            }
        }

        /// <summary>
        /// 初始化角色基础技能
        /// </summary>
        private void InitializeCharacterSkills()
        {
            // 通过SkillManager初始化普攻和主动技能
            SkillManager.Instance.InitializeCharacterSkills(this);
        }

        /// <summary>
        /// 初始化装备技能
        /// </summary>
        private void InitializeEquipmentSkills()
        {
            // Stops at the shorter array, so with three sets and two counts only the first two
            // sets are applied.
            for (int i = 0; i < equippedSets.Length && i < setPieceCounts.Length; i++)
            {
                SkillManager.Instance.AddEquipmentSkills(this, equippedSets[i], setPieceCounts[i]);
            }
        }
        #endregion

        #region 技能使用

        /// <summary>
        /// 使用主动技能
        /// </summary>
        /// <param name="skillID">技能ID</param>
        /// <param name="target">目标</param>
        public void UseActiveSkill(int skillID, ICombatEntity target = null)
        {
            // target may be null, because the test methods pass combatTarget through as it is.
            SkillManager.Instance.UseSkill(skillID, this, target);
        }
        
        /// <summary>
        /// 根据技能分类获取技能
        /// </summary>
        /// <param name="category">技能分类</param>
        /// <returns>对应分类的技能</returns>
        public ISkill GetSkillByCategory(SkillCategory category)
        {
            // Returns the first skill in list order whose config has the category, or null if none
            // does. When several skills share a category, the later ones are never returned here.
            foreach (var skill in skills)
            {
                var config = skill.Config;
                if (config != null && config.Category == category)
                {
                    return skill;
                }
            }
            return null;
        }

        /// <summary>
        /// 装备新的套装件数
        /// </summary>
        /// <param name="setType">套装类型</param>
        /// <param name="newPieceCount">新的装备件数</param>
        public void EquipSetPiece(EquipmentType setType, int newPieceCount)
        {
            // The demo calls this with 2 and then 4 for the same set, so the value is the count
            // worn at that moment, not an amount to add.
            SkillManager.Instance.UpdateSetPieceCount(this, setType, newPieceCount);
        }

        #endregion

        #region 调试信息

        /// <summary>
        /// 显示角色技能信息
        /// </summary>
        [ContextMenu("显示角色状态")]
        public void ShowCharacterStatus()
        {
            Debug.Log($"=== {Name} 状态 ===");
            Debug.Log($"生命值: {CurrentHp}/{MaxHp}");
            Debug.Log($"能量: {CurrentEnergy}/{MaxEnergy}");
            Debug.Log($"攻击力: {AttackPower}");
            Debug.Log($"物理防御: {PhysicalDefense}");
            Debug.Log($"魔法防御: {MagicalDefense}");
            Debug.Log($"技能列表 ({skills.Count}):");
            
            foreach (var skill in skills)
            {
                Debug.Log($"  - ID:{skill.SkillID}, 等级:{skill.Level}, 冷却:{skill.IsOnCooldown}");
            }
            
            Debug.Log($"效果列表 ({effects.Count}):");
            foreach (var effect in effects)
            {
                // RemainingTime is printed to one decimal place next to the effect's type and
                // stack count.
                Debug.Log($"  - {effect.Config.Type}, 剩余时间:{effect.RemainingTime:F1}s, 层数:{effect.StackCount}");
            }
        }

        /// <summary>
        /// 测试对目标使用普攻
        /// </summary>
        [ContextMenu("测试普攻")]
        public void TestBasicAttack()
        {
            var basicAttack = GetSkillByCategory(SkillCategory.Attack);
            if (basicAttack != null)
            {
                // combatTarget is handed on unchecked, so the call can carry a null target.
                UseActiveSkill(basicAttack.SkillID, combatTarget);
            }
        }

        /// <summary>
        /// 测试使用主动技能
        /// </summary>
        [ContextMenu("测试主动技能")]
        public void TestActiveSkill()
        {
            var activeSkill = GetSkillByCategory(SkillCategory.Skill);
            if (activeSkill != null)
            {
                UseActiveSkill(activeSkill.SkillID, combatTarget);
            }
        }

        #endregion
    }
}
