using System;

/// <summary>
/// Task definition; Sort sets the display order.
/// </summary>
public class TaskConfig : Config
{
    public TaskType Type;
    public int Param; // 参数，可以是道具ID，也可以是关卡ID
    public int Param2; // 可选为任务添加的参数
    public int Param3; // 可选为任务添加的参数
    public int RewardCoin; // 奖励金币
    public int RewardBoostTicket; // 奖励抽卡券
    public int Describe; //任务描述
    public int Tips; //备注
    public int Sort; // 任务排序
    public int Unlock; //解锁内容
    public int UnlockDescribe; //解锁内容描述

    public bool IsDemo;
}
