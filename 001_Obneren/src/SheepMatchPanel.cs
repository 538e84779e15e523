/*
 * Runs the UI for a tile-matching minigame. It binds model values (current score, reward gold and
 * time, needed score, claimable score) to labels and to the reward button. It sends three paid
 * skill buttons to power-ups in the controller: affordability is checked first, then the power-up
 * is tried, and money is taken only if it reports success. Static win and fail events from the
 * controller set a win flag and lock the skill buttons. Claiming a reward adds gold and boost
 * time, shows a summary panel, then restarts through the same path as the restart button.
 */
using System;
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Obneren;

/// <summary>
/// Pairs a card with a position stored for it; Serializable lets Unity serialize it inside
/// inspector fields and lists.
/// </summary>
[Serializable]
public struct CardMoveRecord
{
    public MatchCard card;
    public Vector3 originalPosition;
    public CardMoveRecord(MatchCard card, Vector3 originalPosition)
    {
        this.card = card;
        this.originalPosition = originalPosition;
    }
}

public class SheepMatchPanel : UIPanel
{
    [SerializeField] Button closeBtn;
    [SerializeField] Button descBtn;
    [SerializeField] Button descCloseBtn;
    [SerializeField] Transform descPanel;
    [SerializeField] Button getRewardBtn;
    [SerializeField] Button restartBtn;
    [SerializeField] Button moveOutSkillBtn;
    [SerializeField] TextMeshProUGUI moveOutSkillCostTxt;
    [SerializeField] Button undoSkillBtn;
    [SerializeField] TextMeshProUGUI undoSkillCostTxt;
    [SerializeField] Button refreshSkillBtn;
    [SerializeField] TextMeshProUGUI refreshSkillCostTxt;
    [SerializeField] PUController puController;
    [SerializeField] GameController gameController;
    [SerializeField] TextMeshProUGUI currentScoreTxt;
    [SerializeField] TextMeshProUGUI rewardNeedScoreTxt;
    [SerializeField] TextMeshProUGUI rewardGoldTxt;
    [SerializeField] TextMeshProUGUI rewardTimeTxt;
    [SerializeField] TextMeshProUGUI passRewardGoldTxt;
    [SerializeField] TextMeshProUGUI passRewardTimeTxt;
    [SerializeField] GameObject rewardPanel;
    [SerializeField] TextMeshProUGUI getRewardGoldTxt;
    [SerializeField] TextMeshProUGUI getRewardTimeTxt;
    [SerializeField] Button rewardPanelCloseBtn;
    [SerializeField] GameObject devOverlay;

    SheepMatchModel _model;
    bool _isGameWin = false;

    private void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        getRewardBtn.onClick.AddListener(OnGetRewardClick);
        restartBtn.onClick.AddListener(OnRestartClick);
        moveOutSkillBtn.onClick.AddListener(OnClickMoveOut);
        undoSkillBtn.onClick.AddListener(OnClickUndo);
        refreshSkillBtn.onClick.AddListener(OnClickRefresh);
        rewardPanelCloseBtn.onClick.AddListener(() => { rewardPanel.SetActive(false); });

        descCloseBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            descPanel.SetActive(false);
        });
        descBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            descPanel.SetActive(true);
        });

        _model = this.GetModel<SheepMatchModel>();
        // Each RegisterWithInitValue callback runs at once with the current value and again on
        // each change, so labels are right before any change happens. Each score is also passed to
        // the achievement model.
        _model.SheepScore.RegisterWithInitValue(score =>
        {
            currentScoreTxt.text = LocalizationManager.Instance.Get(8001, currentScoreTxt, score.ToString()) + score;
            var achievementModel = this.GetModel<SteamAchievementModel>();
            achievementModel.GameSheepGetPoint(score);
        }).UnRegisterWhenGameObjectDestroyed(this);

        _model.GoldReward.RegisterWithInitValue(gold =>
        {
            rewardGoldTxt.text = gold.ToString();
        }).UnRegisterWhenGameObjectDestroyed(this);

        _model.TimeReward.RegisterWithInitValue(time =>
        {
            rewardTimeTxt.text = string.Format(LocalizationManager.Instance.Get(57, rewardTimeTxt, null, time.ToString()), time);
        }).UnRegisterWhenGameObjectDestroyed(this);

        // Enabled when the current score reaches a positive claimable score, or after a win; for
        // example score 30 with claimable 20 enables it, while claimable 0 disables it unless the
        // game was won. This check runs only when the claimable score changes, not when the
        // current score changes.
        _model.SheepCanGetScore.RegisterWithInitValue(score =>
        {
            getRewardBtn.interactable = (_model.SheepScore.Value >= score && score > 0) || _isGameWin;

        }).UnRegisterWhenGameObjectDestroyed(this);

        _model.RewardNeedScore.RegisterWithInitValue(needScore =>
       {
           rewardNeedScoreTxt.text = LocalizationManager.Instance.Get(8004, rewardNeedScoreTxt, needScore.ToString()) + needScore;
       }).UnRegisterWhenGameObjectDestroyed(this);

        // Skill ids are 1 move-out, 2 undo and 3 refresh, the same ids used for cost lookup and
        // payment below.
        UpdateSkillCost(1);
        UpdateSkillCost(2);
        UpdateSkillCost(3);
        rewardPanel.SetActive(false);

        // These events are static, so they outlive this panel; OnDestroy removes the same handlers
        // so a destroyed panel is not called.
        GameController.OnGameFailed += OnGameFailed;
        GameController.OnGameSuccess += OnGameSuccess;

        DevPanelEnabler.RegisterPanel(devOverlay);
    }

    private void OnDestroy()
    {
        GameController.OnGameFailed -= OnGameFailed;
        GameController.OnGameSuccess -= OnGameSuccess;
    }

    void OnGameFailed()
    {
        // Skills stay locked until OnRestartClick turns them back on.
        _isGameWin = false;
        SetSkillInteractable(false);
        TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8116), true);
    }

    void OnGameSuccess()
    {
        TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8115), true);
        _isGameWin = true;
        gameController.Init();
    }

    private void OnRestartClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        gameController.Init();
        _model.Clear();
        UpdateSkillCost(1);
        UpdateSkillCost(2);
        UpdateSkillCost(3);
        SetSkillInteractable(true);
        _isGameWin = false;
        getRewardBtn.interactable = false;
    }

    void SetSkillInteractable(bool interactable)
    {
        moveOutSkillBtn.interactable = interactable;
        undoSkillBtn.interactable = interactable;
        refreshSkillBtn.interactable = interactable;
    }

    /// <summary>
    /// Each skill handler follows the same pattern: check the cost, try the power-up, and pay only
    /// if it returns true.
    /// </summary>
    void OnClickMoveOut()
    {
        if (CanUseSkill(1))
        {
            var result = puController.UsePowerUp(PUType.MoveOut);
            if (result)
            {
                UseSkillSuccess(1);
            }
        }
    }
    void OnClickUndo()
    {
        if (CanUseSkill(2))
        {
            var result = puController.UsePowerUp(PUType.Undo);
            if (result)
            {
                UseSkillSuccess(2);
            }
        }
    }
    void OnClickRefresh()
    {
        if (CanUseSkill(3))
        {
            var result = puController.UsePowerUp(PUType.Shuffle);
            if (result)
            {
                UseSkillSuccess(3);
            }
        }

    }

    /// <summary>
    /// The skill is paid only once its power-up has worked; using it raises its cost in the model,
    /// so the label is refreshed to show the next price.
    /// </summary>
    void UseSkillSuccess(int type)
    {
        // The price is read before UseSkill raises it, so a skill costing 10 removes 10, and only
        // the next use pays the higher price.
        this.GetModel<GameModel>().Money.Value -= _model.GetSkillCost(type);
        _model.UseSkill(type);
        UpdateSkillCost(type);
    }

    /// <summary>
    /// Only affordability is checked here; a false result shows the not-enough tip. The cost is
    /// paid in UseSkillSuccess.
    /// </summary>
    bool CanUseSkill(int type)
    {
        var cost = _model.GetSkillCost(type);
        var gameModel = this.GetModel<GameModel>();
        if (gameModel.Money.Value >= cost)
        {
            return true;
        }
        else
        {
            GameManager.Instance.ShowFailTip(FailTip.MoneyNotEnough);
            return false;
        }

    }

    /// <summary>
    /// Any type other than 1, 2 or 3 leaves every label unchanged.
    /// </summary>
    void UpdateSkillCost(int type)
    {
        var cost = _model.GetSkillCost(type);
        switch (type)
        {
            case 1:
                moveOutSkillCostTxt.text = cost.ToString();
                break;
            case 2:
                undoSkillCostTxt.text = cost.ToString();
                break;
            case 3:
                refreshSkillCostTxt.text = cost.ToString();
                break;
            default:
                break;
        }
    }
    void OnGetRewardClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        int gold, time;
        // GotReward turns the claimable score into gold and time through its out parameters.
        _model.GotReward((int)_model.SheepCanGetScore, out gold, out time);
        var gameModel = this.GetModel<GameModel>();
        gameModel.Money.Value += gold;
        // Time is multiplied by 60 before it is added, so a reward of 5 adds 300 to BoostTime
        // while the panel shows 5.
        gameModel.BoostTime.Value += time * 60;
        ShowRewardPanel(gold, time);
        // The restart does not touch the reward panel, so the summary stays visible until its
        // close button is pressed.
        OnRestartClick();
    }

    void ShowRewardPanel(int gold, int time)
    {
        rewardPanel.SetActive(true);
        getRewardGoldTxt.text = gold.ToString();
        getRewardTimeTxt.text = string.Format(LocalizationManager.Instance.Get(57, getRewardTimeTxt, null, time.ToString()), time);
        getRewardBtn.interactable = false;
    }

}
