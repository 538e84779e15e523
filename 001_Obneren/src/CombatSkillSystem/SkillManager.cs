/*
 * Keeps a per-entity registry of skills as a scene-persistent singleton, and routes registration,
 * use, cooldown ticking and cleanup through it. Registration wires each skill up by kind:
 * conditional skills start listening and are kept in a second map, active skills forward their use
 * event to every conditional skill, and passive skills are applied at once. Update ticks every
 * registered cooldown each frame and drops entities that have died. Targets for each target type
 * are resolved through the combat manager, and set skills are switched on or off as their piece
 * count changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 技能管理器
    /// 管理所有技能的使用、冷却等
    /// </summary>
    public class SkillManager : MonoBehaviour, ISkillManager
    {
        /// <summary>
        /// Shared instance. It is set by Awake or, when none exists yet, by the Instance getter,
        /// and it is cleared in OnDestroy.
        /// </summary>
        private static SkillManager instance;
        
        // 存储每个角色的技能，手动维护角色和技能的关联
        private Dictionary<ICombatEntity, List<ISkill>> entitySkills;
        /// <summary>
        /// Holds only the conditional skills of each entity. Its keys are added and removed
        /// together with entitySkills, so an owner in one map is also in the other.
        /// </summary>
        private Dictionary<ICombatEntity, List<ConditionalSkill>> conditionalSkills;
        
        private SkillFactory skillFactory;
        private IEffectManager effectManager;
        
        public static SkillManager Instance
        {
            get
            {
                // With no instance yet, a new object is created. Unity runs Awake during
                // AddComponent, so the maps and managers are set up before the getter returns.
                if (instance == null)
                {
                    GameObject go = new GameObject("SkillManager");
                    instance = go.AddComponent<SkillManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                // Initialize runs only for the first instance, so the registry maps are created
                // once.
                Initialize();
            }
            else if (instance != this)
            {
                // A second SkillManager destroys its own object and leaves the existing registry
                // in place.
                Destroy(gameObject);
            }
        }

        private void Initialize()
        {
            entitySkills = new Dictionary<ICombatEntity, List<ISkill>>();
            conditionalSkills = new Dictionary<ICombatEntity, List<ConditionalSkill>>();
            // The factory and effect manager are taken from their singletons here. This must
            // happen before any skill creation or registration call uses them.
            skillFactory = SkillFactory.Instance;
            effectManager = EffectManager.Instance;
        }
        
        private void Update()
        {
            // Cooldowns advance by the frame's elapsed time, and dead entities are pruned in the
            // same pass.
            UpdateSkills(Time.deltaTime); // 每帧更新技能冷却时间
        }

        /// <summary>
        /// 注册技能到指定角色
        /// </summary>
        public void RegisterSkill(ISkill skill, ICombatEntity owner)
        {
            // A null skill or owner is ignored without a log.
            if (skill == null || owner == null) return;
            
            // 确保角色在字典中有条目
            if (!entitySkills.ContainsKey(owner))
            {
                // Both maps get an entry at the same time. Later code indexes
                // conditionalSkills[owner] without checking for the key.
                entitySkills[owner] = new List<ISkill>();
                conditionalSkills[owner] = new List<ConditionalSkill>();
            }

            // 检查是否已有相同技能（升级逻辑）
            var existingSkill = entitySkills[owner].FirstOrDefault(s => s.SkillID == skill.SkillID);
            // A skill with the same ID is treated as an upgrade. The stored instance keeps the
            // higher level (stored 2 and new 3 gives 3; stored 3 and new 1 keeps 3), and the
            // owner's copy is set to match. The passed-in instance is discarded without being
            // wired up.
            if (existingSkill != null)
            {
                // 升级已有技能
                existingSkill.Level = Mathf.Max(existingSkill.Level, skill.Level);
                // 同时更新角色的技能列表
                var characterSkill = owner.Skills.FirstOrDefault(s => s.SkillID == skill.SkillID);
                if (characterSkill != null)
                {
                    characterSkill.Level = existingSkill.Level;
                }
                Debug.Log($"{owner.Name} 的技能 {skill.SkillID} 升级到等级 {existingSkill.Level}");
                return;
            }

            // 注册新技能
            entitySkills[owner].Add(skill);
            // The owner's own skill list is kept in step with the registry.
            owner.AddSkill(skill);
            
            // 如果是条件技能，开始监听
            var cs = skill as ConditionalSkill;
            // Conditional skills are tracked separately so OnUseSkill can reach them, and they
            // start listening on their owner.
            if (cs != null)
            {
                conditionalSkills[owner].Add(cs);
                cs.StartListening(owner);
            }
            
            // 如果是主动技能，添加事件监听
            if (skill is ActiveSkill)
            {
                // Only active skills forward their use event. When one fires, every conditional
                // skill of every registered entity is notified.
                skill.OnUseSkill += OnUseSkill;
            }
            
            // 如果是被动技能，立即应用
            var ps = skill as PassiveSkill;
            // Passive skills are applied immediately, with no target, if CanUse allows it. An
            // already active passive is refused by its own check.
            if (ps != null && ps.CanUse(owner, null))
            {
                ps.Use(owner, null);
            }
            
            Debug.Log($"{owner.Name} 注册了技能: {skill.SkillID}");
        }

        /// <summary>
        /// Fans one skill use out to all conditional skills. Each skill receives its own owner as
        /// the caster, not the entity that used the skill.
        /// </summary>
        private void OnUseSkill(int skillID)
        {
            foreach (var kvp in conditionalSkills)
            {
                var caster = kvp.Key;
                var skills = kvp.Value;
                foreach (var cs in skills)
                {
                    cs.OnUseSkillCallback(caster, skillID);
                }
            }
        }

        /// <summary>
        /// 移除角色的技能
        /// </summary>
        public void UnregisterSkill(int skillID, ICombatEntity owner)
        {
            // Unknown owners and unknown IDs are ignored silently.
            if (owner == null || !entitySkills.ContainsKey(owner)) return;

            var skill = entitySkills[owner].FirstOrDefault(s => s.SkillID == skillID);
            // The use-event handler is removed for every kind of skill. Removing a handler that
            // was never added has no effect.
            if (skill != null)
            {
                // 取消事件监听
                skill.OnUseSkill -= OnUseSkill;
                
                entitySkills[owner].Remove(skill);
                owner.RemoveSkill(skillID);
                
                // 如果是条件技能，停止监听
                var cs = skill as ConditionalSkill;
                if (cs != null)
                {
                    cs.StopListening(owner);
                    conditionalSkills[owner].Remove(cs);
                }
                
                // 如果是被动技能，停用
                var ps = skill as PassiveSkill;
                if (ps != null && ps.IsActive)
                {
                    ps.Deactivate();
                }
                
                Debug.Log($"{owner.Name} 移除了技能: {skillID}");
                
                // 如果角色没有任何技能了，移除字典条目
                if (entitySkills[owner].Count == 0)
                {
                    // An owner with no skills left is removed from both maps, so later lookups for
                    // it return an empty list or null.
                    entitySkills.Remove(owner);
                    conditionalSkills.Remove(owner);
                }
            }
        }

        /// <summary>
        /// 使用技能
        /// </summary>
        public void UseSkill(int skillID, ICombatEntity caster, ICombatEntity target = null)
        {
            // A null or dead caster returns without a warning. A missing skill or a failed CanUse
            // logs one.
            if (caster == null || !caster.IsAlive) return;

            var skill = GetSkill(skillID, caster);
            if (skill == null)
            {
                Debug.LogWarning($"{caster.Name} 没有技能: {skillID}");
                return;
            }

            if (!skill.CanUse(caster, target))
            {
                Debug.LogWarning($"{caster.Name} 无法使用技能: {skillID}");
                return;
            }

            // 使用技能（会自动处理冷却和效果）
            skill.Use(caster, target);
        }
        
        /// <summary>
        /// 应用技能效果
        /// </summary>
        private void ApplySkillEffects(ISkill skill, ICombatEntity caster, ICombatEntity target)
        {
            // With no effect IDs, whether null or empty, nothing is resolved or applied.
            if (skill.Config.EffectIDs == null || skill.Config.EffectIDs.Length == 0)
                return;

            var targets = GetSkillTargets(skill, caster, target);
            // Every effect ID is applied to every resolved target at the skill's level, so 2
            // effects and 3 targets make 6 ApplyEffect calls.
            foreach (int effectId in skill.Config.EffectIDs)
            {
                foreach (var t in targets)
                {
                    effectManager.ApplyEffect(effectId, t, caster, skill.Level);
                }
            }
        }
        
        /// <summary>
        /// 获取技能的实际目标
        /// </summary>
        private List<ICombatEntity> GetSkillTargets(ISkill skill, ICombatEntity caster, ICombatEntity specificTarget)
        {
            var targets = new List<ICombatEntity>();
            
            // Each target type fills the list in its own way. Types not listed leave it empty.
            switch (skill.Config.TargetType)
            {
                case TargetType.Self:
                    targets.Add(caster);
                    break;
                case TargetType.SingleEnemy:
                    // A single target is kept only if it is alive and passes the side check for
                    // the skill's type.
                    if (specificTarget != null && specificTarget.IsAlive && IsEnemy(caster, specificTarget))
                        targets.Add(specificTarget);
                    break;
                case TargetType.AllEnemies:
                    targets.AddRange(GetAllEnemies(caster));
                    break;
                case TargetType.SingleAlly:
                    if (specificTarget != null && specificTarget.IsAlive && IsAlly(caster, specificTarget))
                        targets.Add(specificTarget);
                    break;
                case TargetType.AllAllies:
                    targets.AddRange(GetAllAllies(caster));
                    break;
                case TargetType.RandomEnemy:
                    var enemies = GetAllEnemies(caster);
                    // Integer Random.Range excludes the upper bound, so with 3 enemies the index
                    // is 0, 1 or 2. With no enemies, nothing is added.
                    if (enemies.Count > 0)
                        targets.Add(enemies[Random.Range(0, enemies.Count)]);
                    break;
                case TargetType.FrontRowEnemies:
                    targets.AddRange(GetFrontRowEnemies(caster));
                    break;
                case TargetType.BackRowEnemies:
                    targets.AddRange(GetBackRowEnemies(caster));
                    break;
                case TargetType.LowestHpEnemy:
                    var lowestHpEnemy = GetLowestHpEnemy(caster);
                    if (lowestHpEnemy != null)
                        targets.Add(lowestHpEnemy);
                    break;
                case TargetType.HighestHpEnemy:
                    var highestHpEnemy = GetHighestHpEnemy(caster);
                    if (highestHpEnemy != null)
                        targets.Add(highestHpEnemy);
                    break;
            }
            
            // Every result is filtered again for null and dead entries, so even a Self skill on a
            // dead caster yields an empty list.
            return targets.Where(t => t != null && t.IsAlive).ToList();
        }

        /// <summary>
        /// 每帧更新技能冷却
        /// </summary>
        public void UpdateSkills(float deltaTime)
        {
            // 遍历所有角色的技能
            var entitiesToRemove = new List<ICombatEntity>();
            
            // Dead entities are only collected during the loop and removed afterwards, because
            // removing keys from entitySkills while enumerating it would throw.
            foreach (var kvp in entitySkills)
            {
                var entity = kvp.Key;
                var skills = kvp.Value;
                
                // 如果角色死亡或不存在，标记为待移除
                if (entity == null || !entity.IsAlive)
                {
                    entitiesToRemove.Add(entity);
                    continue;
                }
                
                // 更新该角色的所有技能冷却
                foreach (var skill in skills)
                {
                    skill.UpdateCooldown(deltaTime);
                }
            }
            
            // 移除死亡的角色
            foreach (var entity in entitiesToRemove)
            {
                CleanupEntitySkills(entity);
            }
        }
        
        /// <summary>
        /// 清理角色的技能
        /// </summary>
        private void CleanupEntitySkills(ICombatEntity entity)
        {
            // Unlike UnregisterSkill, this clears only the manager's records and handlers. It does
            // not call RemoveSkill on the entity or deactivate passives.
            if (entitySkills.ContainsKey(entity))
            {
                // 停止条件技能监听
                if (conditionalSkills.ContainsKey(entity))
                {
                    // Conditional skills stop listening before their list is dropped from the map.
                    foreach (var cs in conditionalSkills[entity])
                    {
                        cs.StopListening(entity);
                    }
                    conditionalSkills.Remove(entity);
                }
                
                // 取消技能事件监听
                foreach (var skill in entitySkills[entity])
                {
                    skill.OnUseSkill -= OnUseSkill;
                }
                
                entitySkills.Remove(entity);
            }
        }

        /// <summary>
        /// 获取角色的所有技能
        /// </summary>
        public List<ISkill> GetSkillsByOwner(ICombatEntity owner)
        {
            if (owner == null || !entitySkills.ContainsKey(owner))
                return new List<ISkill>();
            
            // A copy is returned, so callers can add to or remove from it without changing the
            // registry. The skill objects themselves are shared.
            return new List<ISkill>(entitySkills[owner]);
        }
        
        /// <summary>
        /// 获取指定技能
        /// </summary>
        public ISkill GetSkill(int skillID, ICombatEntity owner)
        {
            if (owner == null || !entitySkills.ContainsKey(owner))
                return null;
                
            // Returns the first skill with a matching ID, or null if the owner or skill is
            // unknown. RegisterSkill keeps IDs unique per owner.
            return entitySkills[owner].FirstOrDefault(s => s.SkillID == skillID);
        }

        /// <summary>
        /// 根据ID创建并初始化技能
        /// </summary>
        public void InitializeSkill(ICombatEntity character, int skillId)
        {
            // New skills start at level 1. If the owner already has this ID, RegisterSkill keeps
            // the higher existing level instead.
            var newSkill = skillFactory.CreateSkill(skillId, 1);
            RegisterSkill(newSkill, character);
        }

        /// <summary>
        /// 根据角色职业创建并初始化技能
        /// </summary>
        public void InitializeCharacterSkills(ICombatEntity character)
        {
            var skills = skillFactory.CreateCharacterSkills(character.CharacterType);
            // Each created skill goes through RegisterSkill, so a repeated ID becomes a level
            // merge rather than a duplicate.
            foreach (var skill in skills)
            {
                RegisterSkill(skill, character);
            }
        }

        /// <summary>
        /// 添加装备技能
        /// </summary>
        public void AddEquipmentSkills(ICombatEntity character, EquipmentType equipmentType, int pieceCount = 1)
        {
            var skills = skillFactory.CreateEquipmentSkills(equipmentType);
            foreach (var skill in skills)
            {
                // The piece count is set before registration. If the owner already has a skill
                // with this ID, the new instance and its count are discarded and only the level is
                // merged, so UpdateSetPieceCount is how an existing count changes.
                if (skill is SetSkill setSkill)
                {
                    setSkill.UpdatePieceCount(pieceCount);
                }
                RegisterSkill(skill, character);
            }
        }

        /// <summary>
        /// 更新套装技能的件数
        /// </summary>
        public void UpdateSetPieceCount(ICombatEntity character, EquipmentType equipmentType, int pieceCount)
        {
            if (!entitySkills.ContainsKey(character))
                return;
                
            // Only set skills whose config matches the equipment type are updated. A null config
            // fails the match.
            var setSkills = entitySkills[character]
                .OfType<SetSkill>()
                .Where(s => s.Config?.EquipmentType == equipmentType);
                
            foreach (var skill in setSkills)
            {
                // After the count changes, an inactive set that is complete and passes CanUse is
                // applied, and an active set that is no longer complete is deactivated. A set that
                // stays complete and active, or stays incomplete and inactive, is left as it is.
                skill.UpdatePieceCount(pieceCount);
                
                // 如果套装激活，应用效果
                if (skill.IsSetComplete && !skill.IsActive && skill.CanUse(character))
                {
                    skill.Use(character);
                }
                // 如果套装不再激活，取消效果
                else if (!skill.IsSetComplete && skill.IsActive)
                {
                    skill.Deactivate();
                }
            }
        }
        
        #region 目标获取方法（简化实现）
        
        private bool IsEnemy(ICombatEntity a, ICombatEntity b)
        {
            return true;
        }

        private bool IsAlly(ICombatEntity a, ICombatEntity b)
        {
            return !IsEnemy(a, b);
        }

        /// <summary>
        /// Enemy and ally lists come from the CombatManager singleton. They are filtered for null
        /// and dead entries only in GetSkillTargets.
        /// </summary>
        private List<ICombatEntity> GetAllEnemies(ICombatEntity caster)
        {
            return CombatManager.Instance.GetEnemies(caster);
        }

        private List<ICombatEntity> GetAllAllies(ICombatEntity caster)
        {
            return CombatManager.Instance.GetAllies(caster);
        }

        private List<ICombatEntity> GetFrontRowEnemies(ICombatEntity caster)
        {
            return CombatManager.Instance.GetFrontRowEnemies(caster);
        }

        private List<ICombatEntity> GetBackRowEnemies(ICombatEntity caster)
        {
            return CombatManager.Instance.GetBackRowEnemies(caster);
        }

        private ICombatEntity GetLowestHpEnemy(ICombatEntity caster)
        {
            var enemies = GetAllEnemies(caster);
            // Ties go to the enemy listed first, since OrderBy is stable. An empty list yields
            // null, which GetSkillTargets skips.
            return enemies.OrderBy(e => e.CurrentHp).FirstOrDefault();
        }

        private ICombatEntity GetHighestHpEnemy(ICombatEntity caster)
        {
            var enemies = GetAllEnemies(caster);
            // OrderByDescending is also stable, so among enemies with equal highest HP the earlier
            // one is picked.
            return enemies.OrderByDescending(e => e.CurrentHp).FirstOrDefault();
        }
        
        #endregion
        
        private void OnDestroy()
        {
            // Only the live singleton clears the static field, so a duplicate destroyed in Awake
            // leaves the reference intact.
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
