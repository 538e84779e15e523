/*
 * Tracks a linear chain of tasks ordered by Sort, with CurTaskSort pointing at the active one and
 * a persisted list of Sort numbers already completed. Progress events arrive through TaskProgress
 * from a score listener, from replays of saved state at init, and from outside callers. Each event
 * is checked against the active task and against every other task of the same type, so tasks can
 * complete out of turn and wait to be claimed. Rewards are paid and the pointer advanced only
 * through GetTaskReward. Feature unlocks are answered by comparing the pointer against the Sort of
 * the task that carries the feature.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.Events;

public class TaskModel : AbstractModel
{
    /// <summary>
    /// Sort value of the active task; persisted through IStorage in OnInit, which also supplies 1
    /// as the starting value when nothing is saved.
    /// </summary>
    public BindableProperty<int> CurTaskSort = new BindableProperty<int>(0);
    /// <summary>
    /// Sort numbers of tasks whose condition has been met, whether or not the reward was claimed;
    /// saved after each new completion.
    /// </summary>
    private List<int> _finishedTaskSorts = new List<int>();
    private List<TaskConfig> taskConfigs;
    private List<TaskConfig> _taskConfigs
    {
        get
        {
            if (taskConfigs == null)
            {
                // Keeps tasks whose demo flag matches the running build, or every task in a
                // playtest build, ordered by Sort so Find returns the lowest-Sort match.
                taskConfigs = ConfigLoader.GetConfigsList<TaskConfig>().FindAll(x => x.IsDemo == GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest).OrderBy(x => x.Sort).ToList();
            }
            return taskConfigs;
        }
    }

    /// <summary>
    /// Subset of tasks with a positive Unlock code, used only by IsFeatureUnlock.
    /// </summary>
    private List<TaskConfig> _unlockFeatureTaskConfigs = new List<TaskConfig>();

    private IStorage _storage;

    /// <summary>
    /// Invoked with the Sort of a task when the active task completes.
    /// </summary>
    public UnityAction<int> OnTaskComplete;
    /// <summary>
    /// Invoked after each progress check on the active task, completed or not.
    /// </summary>
    public UnityAction OnTaskProgress;

    protected override void OnInit()
    {
        // 初始化存储
        _storage = this.GetUtility<IStorage>();
        // Storage must be initialised before any TaskProgress call below, because completions are
        // saved through it.
        _storage.InitValue(CurTaskSort, "CurTaskSort", 1);
        _finishedTaskSorts = _storage.Load<List<int>>("_finishedTaskSorts", new List<int>());
        // 初始化任务列表
        _unlockFeatureTaskConfigs = _taskConfigs.FindAll(x => x.Unlock > 0).OrderBy(x => x.Sort).ToList();
        // 点单
        GameModel gameModel = this.GetModel<GameModel>();
        // The listener is registered before the replay calls below, so later score changes keep
        // feeding Score tasks.
        gameModel.Score.Register((score) =>
        {
            TaskProgress(TaskType.Score, score);
        });
        // 物品获得 加号
        ItemModel itemModel = this.GetModel<ItemModel>();
        // Replays saved state so tasks already satisfied by existing progress are recorded at
        // startup rather than waiting for the next change.
        TaskProgress(TaskType.Score, gameModel.Score.Value);

        if (itemModel.HasUnlockedHideItem())
        {
            TaskProgress(TaskType.GetHiddenDecoration, 1);
        }

        // 加号
        TaskProgress(TaskType.AddOperator, itemModel.GetUnlockedOperationCount());
        TaskProgress(TaskType.AddTable, itemModel.GetUnlockedTableCount());
        TaskProgress(TaskType.OperatorStarUp, itemModel.GetMaxOperationStar());
        TaskProgress(TaskType.UnlockDish, itemModel.GetUnlockedDishCount());
        FishingModel fishingModel = this.GetModel<FishingModel>();
        // Fishing progress is only replayed above level 5; lower levels never reach TaskProgress
        // from here.
        if (fishingModel.FishingLevel.Value > 5)
            TaskProgress(TaskType.AdvanceFishingLevel, fishingModel.FishingLevel.Value);
        // Passes each task's own Param2, which AddTaskProgress compares with Param2 again, so the
        // check always goes on to ask ItemModel about the current upgrade state.
        _taskConfigs.FindAll(x => x.Type == TaskType.UpgradeAllOperator).ForEach(x =>
        {
            TaskProgress(x.Type, x.Param2);
        });

        _taskConfigs.FindAll(x => x.Type == TaskType.UpgradeAllTable).ForEach(x =>
        {
            TaskProgress(x.Type, x.Param2);
        });

        // Reports each configured item that is already unlocked; completion needs the reported id
        // to equal the task's Param.
        _taskConfigs.FindAll(x => x.Type == TaskType.UnlockItem).ForEach(x =>
        {
            var itemId = x.Param;
            if (itemModel.IsItemUnlocked(itemId))
                TaskProgress(x.Type, itemId);
        });
    }

    /// <summary>
    /// Evaluates one progress event. If the active task has another type, or was already completed,
    /// all tasks of this type are checked silently. Otherwise the active task is checked with
    /// callbacks, then the rest of its type silently, so only the active task raises UI events.
    /// </summary>
    public void TaskProgress(TaskType type, int param)
    {
        TaskConfig taskConfig = _taskConfigs.Find(x => x.Sort == CurTaskSort.Value);
        // No task at the current Sort, for example after the last reward is claimed, means the
        // event is dropped and nothing is recorded.
        if (taskConfig == null)
            return;
        if (taskConfig.Type != type)
        {
            List<TaskConfig> configs = _taskConfigs.FindAll(x => x.Type == type).OrderBy(x => x.Sort).ToList();
            foreach (TaskConfig config in configs)
            {
                AddTaskProgress(config, type, param, false);
            }
        }
        else if (_finishedTaskSorts.Contains(taskConfig.Sort))
        {
            List<TaskConfig> configs = _taskConfigs.FindAll(x => x.Type == type).OrderBy(x => x.Sort).ToList();
            foreach (TaskConfig config in configs)
                AddTaskProgress(config, type, param, false);
        }
        else
        {
            AddTaskProgress(taskConfig, type, param, true);
            foreach (TaskConfig config in _taskConfigs.FindAll(x => x.Type == type && x != taskConfig))
                AddTaskProgress(config, type, param, false);
        }
    }

    /// <summary>
    /// Decides completion per task type and records it once. Equality types need param to match
    /// Param exactly, count types subtract earlier same-type targets first, upgrade types ask
    /// ItemModel, and all others need param of at least Param.
    /// </summary>
    public void AddTaskProgress(TaskConfig taskConfig, TaskType type, int param, bool triggerCallback)
    {
        bool isComplete = false;
        switch (type)
        {
            //等于就完成 
            case TaskType.ClickCat:
            case TaskType.OperatorStarUp:
            case TaskType.PlayLittleGame:
            case TaskType.UnlockItem:
                isComplete = param == taskConfig.Param;
                break;
            case TaskType.AddTable:
                // For AddTable, unlocking 7 tables against a task with Param 3 whose only earlier
                // AddTable task has Param 2 gives 7 - (2 + 2) = 3, which completes it; 6 tables
                // would not.
                isComplete = param - GetSpecialDecrease(taskConfig) >= taskConfig.Param;
                break;
            case TaskType.AddOperator:
                isComplete = param - GetSpecialDecrease(taskConfig) >= taskConfig.Param;
                break;
            case TaskType.UnlockDish:
                isComplete = param - GetSpecialDecrease(taskConfig) >= taskConfig.Param;
                break;
            case TaskType.UpgradeAllTable:
                int upgradeType = taskConfig.Param2;
                int upgradeIndex = taskConfig.Param3;
                int upgradeTo = taskConfig.Param;
                // param here is the upgrade category; an event for another category leaves the
                // task incomplete without querying ItemModel.
                if (param == upgradeType)
                {
                    ItemModel itemModel = this.GetModel<ItemModel>();
                    isComplete = itemModel.IsCurrentAllTableUpgradeTo(upgradeType, upgradeIndex, upgradeTo);
                }
                break;

            case TaskType.UpgradeAllOperator:
                int upgradeType1 = taskConfig.Param2;
                int upgradeIndex1 = taskConfig.Param3;
                int upgradeTo1 = taskConfig.Param;
                if (param == upgradeType1)
                {
                    ItemModel itemModel = this.GetModel<ItemModel>();
                    isComplete = itemModel.IsCurrentAllOperatorUpgradeTo(upgradeType1, upgradeIndex1, upgradeTo1);
                }
                break;
            default:
                // Every type not listed above, including Score and AdvanceFishingLevel, completes
                // once param reaches or exceeds Param.
                isComplete = param >= taskConfig.Param;
                break;
        }
        if (isComplete)
        {
            // 这里作弊产生了不合理的数据，可能需要这里兜底一下
            if (_finishedTaskSorts.Contains(taskConfig.Sort)) { return; }
            _finishedTaskSorts.Add(taskConfig.Sort);
            // Saved right away, so a completion survives even if the reward is never claimed in
            // this session.
            _storage.Save<List<int>>("_finishedTaskSorts", _finishedTaskSorts);
            Debug.Log($"<color=green>完成了任务，排序：{taskConfig.Sort} triggerCallback：{triggerCallback}</color>");
            if (triggerCallback)
                OnTaskComplete?.Invoke(taskConfig.Sort);
        }
        // Fires for the active task whether or not it completed, letting UI refresh partial
        // progress.
        if (triggerCallback)
            OnTaskProgress?.Invoke();
    }

    //返回需要冗余扣除的值
    private int GetSpecialDecrease(TaskConfig config)
    {
        // Offset for count-based tasks: the sum of Param over same-type tasks with a lower Sort,
        // whether finished or not, plus a fixed baseline of 1 for AddOperator and UnlockDish, 2
        // for AddTable and 0 otherwise.
        List<TaskConfig> configs = _taskConfigs.FindAll(x => x.Type == config.Type).OrderBy(x => x.Sort).ToList();
        //扣减之前完成的量
        int count = 0;
        for (int i = 0; i < configs.Count; i++)
        {
            if (configs[i].Sort < config.Sort)
            {
                count += configs[i].Param;
            }
        }

        //扣减当前消耗量
        int curCost = 0;
        switch (config.Type)
        {
            case TaskType.AddOperator:
            case TaskType.UnlockDish:
                curCost = 1;
                break;
            case TaskType.AddTable:
                curCost = 2;
                break;
        }

        // Both branches yield curCost + count, since count is 0 in the fallthrough case.
        if (count != 0)
            return curCost + count;
        return curCost;
    }

    /// <summary>
    /// Returns the active task and its displayable progress, or null with 0 when no task exists at
    /// the current Sort. Count types use the same offset as completion checks, so progress and
    /// completion agree.
    /// </summary>
    public TaskConfig GetCurTaskInfo(out int curProgress)
    {
        TaskConfig config = _taskConfigs.Find(x => x.Sort == CurTaskSort.Value);
        if (config == null)
        {
            curProgress = 0;
            return null;
        }
        switch (config.Type)
        {
            case TaskType.AddTable:
                curProgress = this.GetModel<ItemModel>().GetUnlockedTableCount() - GetSpecialDecrease(config);
                break;
            case TaskType.AddOperator:
                curProgress = this.GetModel<ItemModel>().GetUnlockedOperationCount() - GetSpecialDecrease(config);
                break;
            case TaskType.UnlockDish:
                curProgress = this.GetModel<ItemModel>().GetUnlockedDishCount() - GetSpecialDecrease(config);
                break;
            case TaskType.OperatorStarUp:
                curProgress = this.GetModel<ItemModel>().GetMaxOperationStar();
                break;
            case TaskType.Score:
                curProgress = this.GetModel<GameModel>().Score.Value;
                break;
            case TaskType.UpgradeAllTable:
                curProgress = this.GetModel<ItemModel>().GetAllTableStarCount(config.Param2, config.Param3);
                break;
            case TaskType.UpgradeAllOperator:
                curProgress = this.GetModel<ItemModel>().GetAllOperatorStarCount(config.Param2, config.Param3);
                break;
            case TaskType.AdvanceFishingLevel:
            case TaskType.UnlockItem:
                // These types have no partial progress, so they show 1 or 0 depending on whether
                // the active task is recorded as complete.
                curProgress = IsCurTaskComplete() ? 1 : 0;
                break;
            default:
                curProgress = 0;
                break;
        }
        // 查找已经完成过的任务，避免清理缓存或其他原因，导致任务记录丢失

        if (_finishedTaskSorts.Contains(config.Sort))
        {
            // A recorded completion overrides live values, so progress shows as full even if the
            // underlying counts later read lower.
            curProgress = config.Param;
            switch (config.Type)
            {
                case TaskType.ClickCat:
                case TaskType.PlayLittleGame:
                case TaskType.UnlockItem:
                case TaskType.AdvanceFishingLevel:
                    curProgress = 1;
                    break;
                default:
                    break;
            }
        }

        return config;
    }

    /// <summary>
    /// Pays the active task's coin and boost-ticket rewards only when its condition is recorded,
    /// then moves to the next Sort. The next task is the one whose Sort is exactly one higher.
    /// </summary>
    public void GetTaskReward()
    {
        if (!IsCurTaskComplete())
            return;
        TaskConfig config = _taskConfigs.Find(x => x.Sort == CurTaskSort.Value);
        this.GetModel<GameModel>().Money.Value += config.RewardCoin;
        this.GetModel<FishingModel>().BoostTicket.Value += config.RewardBoostTicket;
        // Advancing is the only thing that lets TaskProgress and IsFeatureUnlock move past this
        // task; completion alone does not.
        CurTaskSort.Value++;
    }

    /// <summary>
    /// Checks only the lowest-Sort task of the given type and returns it through taskConfig, or
    /// null when the type has no tasks.
    /// </summary>
    public bool IsTaskComplete(TaskType type, out TaskConfig taskConfig)
    {
        taskConfig = _taskConfigs.Find(x => x.Type == type);
        if (taskConfig == null)
        {
            return false;
        }
        return _finishedTaskSorts.Contains(taskConfig.Sort);
    }

    public bool IsCurTaskComplete()
    {
        return _finishedTaskSorts.Contains(CurTaskSort.Value);
    }

    /// <summary>
    /// A feature counts as unlocked only after the reward of its carrying task is claimed: a task
    /// with Sort 4 unlocks once CurTaskSort reaches 5. Types with no carrying task are always
    /// locked.
    /// </summary>
    public bool IsFeatureUnlock(UnlockFeatureType unlockType)
    {
        foreach (TaskConfig config in _unlockFeatureTaskConfigs)
        {
            if (config.Unlock == (int)unlockType)
            {
                return CurTaskSort.Value > config.Sort;
            }
        }
        return false;
    }
}
