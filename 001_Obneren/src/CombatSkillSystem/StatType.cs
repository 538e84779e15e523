/*
 * Lists modifiable stats; explicit values 0 to 9 keep each stat's number fixed even if members are
 * reordered.
 */
namespace CombatSkillSystem
{
    /// <summary>
    /// 属性类型
    /// </summary>
    public enum StatType
    {
        AttackPower = 0,
        PhysicalDefense = 1,
        MagicalDefense = 2,
        AttackSpeed = 3,
        MoveSpeed = 4,
        MaxHp = 5,
        MaxEnergy = 6,
        EnergyRegenBonus = 7,
        MagicDefenseBonus = 8,
        HitChance = 9
    }
}
