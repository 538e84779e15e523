/*
 * Reasons an action can fail, with 0 meaning no failure.
 */
using System;
using UnityEngine;

[Serializable]
public enum FailTip
{
    None=0,
    MoneyNotEnough=1,
    ScoreNotEnough=2,
    ConditionNotComplete=3,
    LevelNotEnough=4,
}
