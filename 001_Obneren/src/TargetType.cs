using System;

/// <summary>
/// Self is 0, so an unset target means the user itself.
/// </summary>
[Serializable]
public enum TargetType
{
    Self, // 自身
    SingleEnemy, // 单体敌人
    AllEnemies, // 所有敌人
    SingleAlly, // 单体友方
    AllAllies, // 所有友方
    RandomEnemy, // 随机敌人
    FrontRowEnemies, // 前排敌人
    BackRowEnemies, // 后排敌人
    LowestHpEnemy, // 生命值最低的敌人
    HighestHpEnemy // 生命值最高的敌人
}
