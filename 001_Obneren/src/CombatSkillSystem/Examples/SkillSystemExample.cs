/*
 * Drives a timed demo between two ExampleCharacter instances assigned in the Inspector. On Start
 * it checks that both are set, then a coroutine has character1 use its first attack-category skill
 * on character2, then its first skill-category skill, and finally logs both characters' status.
 * Context-menu methods refill HP and energy, repeat the attack, and step character1's TankSet
 * piece count from 2 to 4.
 */
using UnityEngine;
using System.Collections;

namespace CombatSkillSystem.Examples
{
    /// <summary>
    /// 技能系统使用示例
    /// </summary>
    public class SkillSystemExample : MonoBehaviour
    {
        [Header("测试角色")]
        public ExampleCharacter character1;
        public ExampleCharacter character2;

        private void Start()
        {
            DemoSkillSystem();
        }

        private void DemoSkillSystem()
        {
            // Both characters are required, and if either is missing the demo ends without any log
            // output.
            if (character1 == null || character2 == null)
            {
                return;
            }

            Debug.Log("=== 技能系统演示开始 ===");

            // 演示基础攻击
            StartCoroutine(DemoBasicAttack());
        }

        /// <summary>
        /// The waits add up, so the attack happens about 1 second after Start, the active skill at
        /// about 3 seconds and the status logs at about 5.
        /// </summary>
        private IEnumerator DemoBasicAttack()
        {
            yield return new WaitForSeconds(1f);
            
            Debug.Log("--- 演示普攻 ---");
            var basicAttack = character1.GetSkillByCategory(SkillCategory.Attack);
            if (basicAttack != null)
            {
                character1.UseActiveSkill(basicAttack.SkillID, character2);
            }
            
            yield return new WaitForSeconds(2f);
            
            Debug.Log("--- 演示主动技能 ---");
            var activeSkill = character1.GetSkillByCategory(SkillCategory.Skill);
            if (activeSkill != null)
            {
                character1.UseActiveSkill(activeSkill.SkillID, character2);
            }
            
            yield return new WaitForSeconds(2f);
            
            Debug.Log("--- 显示角色状态 ---");
            character1.ShowCharacterStatus();
            character2.ShowCharacterStatus();
        }

        /// <summary>
        /// 重置角色状态（用于重新测试）
        /// </summary>
        [ContextMenu("重置角色状态")]
        public void ResetCharacters()
        {
            if (character1 != null)
            {
                // Only HP and energy are set back to their maximums; this method does not touch
                // cooldowns or active effects.
                character1.CurrentHp = character1.MaxHp;
                character1.CurrentEnergy = character1.MaxEnergy;
            }
            
            if (character2 != null)
            {
                character2.CurrentHp = character2.MaxHp;
                character2.CurrentEnergy = character2.MaxEnergy;
            }
        }

        /// <summary>
        /// 快速测试普攻
        /// </summary>
        [ContextMenu("角色1攻击角色2")]
        public void Character1AttackCharacter2()
        {
            if (character1 != null && character2 != null)
            {
                var basicAttack = character1.GetSkillByCategory(SkillCategory.Attack);
                if (basicAttack != null)
                {
                    character1.UseActiveSkill(basicAttack.SkillID, character2);
                }
            }
        }

        /// <summary>
        /// 测试套装系统
        /// </summary>
        [ContextMenu("测试套装效果")]
        public void TestSetEffect()
        {
            StartCoroutine(DemoSetEffect());
        }

        /// <summary>
        /// The two counts are applied one second apart, so the 2-piece state holds for that second
        /// before it becomes 4.
        /// </summary>
        private IEnumerator DemoSetEffect()
        {
            if (character1 != null)
            {
                character1.EquipSetPiece(EquipmentType.TankSet, 2);
                Debug.Log("角色1装备了2件坦克套装");
                yield return new WaitForSeconds(1f);
                
                character1.EquipSetPiece(EquipmentType.TankSet, 4);
                Debug.Log("角色1装备了4件坦克套装");
            }
        }
    }
}
