using System;

/// <summary>
/// 条件配置
/// </summary>
[Serializable]
public class ConditionConfig : Config
{
    public int TranslateID;
    public ConditionType Type;    // 条件类型枚举
    public CompareType CompareType; // 比较类型枚举
    public float[] Parameters;     // 条件参数
    public int CooldownTime;      // 检查冷却时间
}
