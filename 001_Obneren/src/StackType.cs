using System;
using UnityEngine;

/// <summary>
/// None is 0, so effects do not stack unless another mode is set.
/// </summary>
[Serializable]
public enum StackType
{
    None, // 不可叠加
    Duration, // 持续时间叠加
    Intensity, // 效果强度叠加
    Independent, // 独立叠加
}
