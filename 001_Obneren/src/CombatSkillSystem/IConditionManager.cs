/*
 * Maps condition types to handler delegates and checks a condition by ID for an entity, with extra
 * arguments.
 */
using System;
using UnityEngine;

namespace CombatSkillSystem
{
    /// <summary>
    /// 条件管理器接口
    /// </summary>
    public interface IConditionManager
    {
        bool CheckCondition(int conditionID, ICombatEntity entity, params object[] parameters);
        void RegisterConditionHandler(ConditionType type, Func<ICombatEntity, ConditionConfig, object[], bool> handler);
    }
}
