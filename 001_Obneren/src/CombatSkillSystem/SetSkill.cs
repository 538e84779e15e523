/*
 * Makes a passive skill depend on how many pieces of its equipment set are worn. UpdatePieceCount
 * stores the count and deactivates the skill when it falls below RequiredPieces. Activation is
 * left to the inherited use path, which CanUseInternal allows only when the set is complete and
 * the skill is not already active.
 */
namespace CombatSkillSystem
{
    /// <summary>
    /// 套装技能类，继承自被动技能
    /// </summary>
    public class SetSkill : PassiveSkill
    {
        private SkillConfig setConfig;           // 套装特定配置
        private int currentPieces;               // 当前装备件数

        // 公开属性
        public int CurrentPieces => currentPieces;
        public int RequiredPieces => setConfig.RequiredPieces;
        public bool IsSetComplete => currentPieces >= setConfig.RequiredPieces;

        public SetSkill(SkillConfig config, int level = 1) : base(config, level)
        {
            setConfig = config;
        }

        public virtual void UpdatePieceCount(int pieces)
        {
            // With RequiredPieces 4, going from 4 pieces to 2 deactivates an active skill, while
            // going from 2 to 4 only records the new count.
            currentPieces = pieces;

            // 件数不足时停用效果
            if (!IsSetComplete && isActive)
            {
                Deactivate();
            }
        }

        protected override bool CanUseInternal(ICombatEntity caster, ICombatEntity target)
        {
            return IsSetComplete && !isActive;
        }
    }
}
