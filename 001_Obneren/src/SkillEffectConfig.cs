using QFramework;
using System;

/// <summary>
/// 技能效果配置
/// </summary>
[Serializable]
public class SkillEffectConfig : Config
{
    public int TranslateID;
    public EffectType Type;         // 效果类型枚举
    /// <summary>
    /// -1 marks a permanent effect.
    /// </summary>
    public int Duration;           // 持续回合数（-1表示永久）
    /// <summary>
    /// MaxStack and StackType together decide how reapplying the effect is handled.
    /// </summary>
    public int MaxStack;           // 最大叠加层数
    public StackType StackType;    // 叠加类型枚举
    public float[] Parameters;      // 效果参数
    public int TickInterval;       // 触发间隔（回合数）
    public bool IsPositive;        // 是否有益效果
    public bool CanDispel;         // 是否可以被驱散
    public string ParticleEffect;  // 特效资源路径
    public string SoundEffect;     // 音效资源路径
    public int Priority;           // 效果优先级
}
