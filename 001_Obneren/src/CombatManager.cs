/*
 * Scene-wide holder of the enemy and ally CombatEntity lists set in the inspector, reached through
 * the static Instance assigned in Awake. Each query returns a new list, so callers can change it
 * without touching the stored lists.
 */
using System.Collections.Generic;
using CombatSkillSystem;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public static CombatManager Instance;

    [SerializeField] private List<CombatEntity> enemies;
    [SerializeField] private List<CombatEntity> allies;

    private void Awake()
    {
        Instance = this;
    }

    public List<ICombatEntity> GetEnemies(ICombatEntity caster)
    {
        return new List<ICombatEntity>(enemies);
    }

    public List<ICombatEntity> GetAllies(ICombatEntity caster)
    {
        return new List<ICombatEntity>(allies);
    }

    public List<ICombatEntity> GetFrontRowEnemies(ICombatEntity caster)
    {
        // Null slots are skipped: x?.CombatPosition is null for them, which never equals Front.
        return new List<ICombatEntity>(enemies.FindAll(x => x?.CombatPosition == CombatPosition.Front));
    }

    public List<ICombatEntity> GetBackRowEnemies(ICombatEntity caster)
    {
        return new List<ICombatEntity>(enemies.FindAll(x => x?.CombatPosition == CombatPosition.Back));
    }

    /// <summary>
    /// Returns -1 when the target is not in the chosen list; GetTargetByIndex turns the index back
    /// into the entity.
    /// </summary>
    public int GetTargetIndex(CombatEntity target, bool findEnemy)
    {
        if (findEnemy)
        {
            return enemies.IndexOf(target);
        }

        return allies.IndexOf(target);

    }

    public CombatEntity GetTargetByIndex(int index, bool findEnemy)
    {
        if (findEnemy)
        {
            // An index of -1 or past the end throws ArgumentOutOfRangeException.
            return enemies[index];
        }

        return allies[index];
    }
}
