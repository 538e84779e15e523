/*
 * A task panel that shows the current TaskModel task: its description with progress, its rewards
 * or unlock text, and its tips. The panel refreshes when CurTaskSort changes, on every progress
 * event, and when the current task completes. The claim button is enabled only for a completed
 * task. It fills a reward popup and then calls GetTaskReward. When the model has no current task,
 * _taskConfig is null and the panel hides itself on enable or when the popup closes.
 */
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TaskPanel : UIPanel
{
    [SerializeField] TextMeshProUGUI describeText;
    [SerializeField] GameObject gold;
    [SerializeField] TextMeshProUGUI goldCountText;
    [SerializeField] GameObject boostTicket;
    [SerializeField] TextMeshProUGUI boostTicketCountText;
    [SerializeField] TextMeshProUGUI unlockFeatureText;
    [SerializeField] TextMeshProUGUI tipsText;
    [SerializeField] Button getBtn;
    [SerializeField] RewardPanel rewardPanel;

    [SerializeField] Transform tips;
    [SerializeField] TextMeshProUGUI tipsTxt;
    [SerializeField] OnPointerItem moneyPointer;
    [SerializeField] OnPointerItem ticketPointer;
    TaskModel _taskModel;
    /// <summary>
    /// Config from the last UpdateTaskInfo; null once the model reports no current task.
    /// </summary>
    TaskConfig _taskConfig;

    void Awake()
    {
        unlockFeatureText.text = string.Empty;
        _taskModel = this.GetModel<TaskModel>();
        // Runs UpdateTaskInfo immediately, so _taskConfig is set before OnEnable checks it.
        _taskModel.CurTaskSort.RegisterWithInitValue((int sort) =>
        {
            UpdateTaskInfo();
        }).UnRegisterWhenGameObjectDestroyed(gameObject);

        _taskModel.OnTaskComplete += OnTaskComplete;

        _taskModel.OnTaskProgress += UpdateTaskInfo;

        getBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            rewardPanel.gameObject.SetActive(true);
            // The popup is filled from the current config before GetTaskReward is called.
            rewardPanel.rewardGoldCountText.text = _taskConfig.RewardCoin.ToString();
            rewardPanel.rewardBoostTicketCountText.text = _taskConfig.RewardBoostTicket.ToString();
            // An UnlockDescribe of 0 means no text at all.
            rewardPanel.rewardDescribe.text = _taskConfig.UnlockDescribe == 0 ? "" : LocalizationManager.Instance.Get(_taskConfig.UnlockDescribe, rewardPanel.rewardDescribe);

            // Unlock tasks hide the gold and ticket rows, both in the popup and in UpdateTaskInfo.
            var isUnlock = _taskConfig.Unlock > 0;
            rewardPanel.rewardGold.SetActive(!isUnlock);
            rewardPanel.rewardBoostTicket.SetActive(!isUnlock);
            _taskModel.GetTaskReward();
            AudioManager.Instance.PlayAudio(AudioType.CustomerPay);
        });

        rewardPanel.rewardCloseBtn.onClick.AddListener(() =>
        {
            rewardPanel.gameObject.SetActive(false);
            // Closing the popup also hides the panel when no task is left to show.
            if (_taskConfig == null)
            {
                gameObject.SetActive(false);
            }
        });
        rewardPanel.gameObject.SetActive(false);

        // Hovering the money or ticket icon shows the tips box with a localized text, and leaving
        // hides it; the call below starts the box hidden.
        moneyPointer.Init(() => { OnPointerEnter(6071, moneyPointer.transform); }, OnPointerExit);
        ticketPointer.Init(() => { OnPointerEnter(6075, ticketPointer.transform); }, OnPointerExit);
        OnPointerExit();

    }

    void OnEnable()
    {
        if (_taskConfig == null)
        {
            gameObject.SetActive(false);
        }
    }

    // The model outlives the panel, so the panel's handlers are removed with it.
    void OnDestroy()
    {
        _taskModel.OnTaskComplete -= OnTaskComplete;
        _taskModel.OnTaskProgress -= UpdateTaskInfo;
    }

    void OnTaskComplete(int sort)
    {
        // Completion of any other task is ignored.
        if (sort == _taskModel.CurTaskSort.Value)
        {
            UpdateTaskInfo();
        }
    }

    void UpdateTaskInfo()
    {
        _taskConfig = _taskModel.GetCurTaskInfo(out int curValue);
        if (_taskConfig == null)
        {
            return;
        }

        // Param is the target, except for four types whose target is 1; for example, ClickCat with
        // curValue 1 shows "(1/1)".
        int targetValue = _taskConfig.Param;
        switch (_taskConfig.Type)
        {
            case TaskType.ClickCat:
            case TaskType.PlayLittleGame:
            case TaskType.UnlockItem:
            case TaskType.AdvanceFishingLevel:
                targetValue = 1;
                break;
        }
        LocalizationManager.Instance.Get(_taskConfig.Describe, describeText, $"({curValue}/{targetValue})");
        goldCountText.text = _taskConfig.RewardCoin.ToString();
        boostTicketCountText.text = _taskConfig.RewardBoostTicket.ToString();
        // Falls back to an empty string if Get returns null.
        tipsText.text = LocalizationManager.Instance.Get(_taskConfig.Tips, tipsText) ?? "";

        bool isComplete = _taskModel.IsCurTaskComplete();
        // The button is grayed while the task is incomplete. The finish sound plays on every
        // refresh that finds it complete, including later progress events.
        getBtn.interactable = isComplete;
        Util.GrayImg(getBtn.transform, !isComplete);
        if (isComplete)
        {
            AudioManager.Instance.PlayAudio(AudioType.FinishTask);
        }

        bool isUnlock = _taskConfig.Unlock > 0;
        gold.SetActive(!isUnlock);
        boostTicket.SetActive(!isUnlock);
        // Cleared first, so a non-unlock task never keeps the previous task's unlock text.
        unlockFeatureText.text = string.Empty;
        if (isUnlock)
        {
            unlockFeatureText.text = LocalizationManager.Instance.Get(_taskConfig.UnlockDescribe, unlockFeatureText);
        }
    }

    void OnPointerEnter(int txtId, Transform target)
    {
        tips.SetActive(true);
        tipsTxt.text = LocalizationManager.Instance.Get(txtId, tipsTxt);
    }
    void OnPointerExit()
    {
        tips.SetActive(false);
    }
}
