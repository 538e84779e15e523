/*
 * Runs the UI around a screw puzzle mini-game. It wires buttons, mirrors ScrewPuzzleModel score
 * and rewards into text, charges GameModel money for power-ups, and pays out gold and boost time.
 * Awake sets listeners and model bindings, Start subscribes to static game, level and power-up
 * events and starts the game controller, and OnDestroy drops those static subscriptions. A win
 * reloads the level and adds score. The reward button works once the score reaches the lowest
 * needed score, or after a win; it credits money and boost time and opens a popup whose close
 * button restarts. A separate camera draws the stage, placed under panelGame by mapping positions
 * between cameras.
 */
using Obneren.ScrewPuzzle;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class ScrewPuzzlePanel : UIPanel, IDragHandler
{
    [SerializeField] private ScrewGameController gameController;
    [SerializeField] private Button closeBtn;
    [SerializeField] private Button descriptionBtn;
    [SerializeField] private GameObject descriptionPanel;
    [SerializeField] private Button descriptionCloseBtn;
    [SerializeField] private Button restartBtn;
    [SerializeField] private Button getRewardBtn;
    [SerializeField] private TextMeshProUGUI currentScoreTxt;
    [SerializeField] private TextMeshProUGUI rewardNeedScoreTxt;
    [SerializeField] private TextMeshProUGUI rewardGoldTxt;
    [SerializeField] private TextMeshProUGUI rewardTimeTxt;
    [SerializeField] private Button destroyPlankSkillBtn;
    [SerializeField] private GameObject destroyPlankSelected;
    [SerializeField] private TextMeshProUGUI destroyPlankSkillCostTxt;
    [SerializeField] private Button extraHoleSkillBtn;
    [SerializeField] private TextMeshProUGUI extraHoleSkillCostTxt;
    [SerializeField] private GameObject extraHoleSelected;
    [SerializeField] private Button removeScrewSkillBtn;
    [SerializeField] private GameObject removeScrewSelected;
    [SerializeField] private TextMeshProUGUI removeScrewSkillCostTxt;
    [SerializeField] private PUUIController puUIController;
    [SerializeField] private GameObject rewardPanel;
    [SerializeField] private TextMeshProUGUI getRewardGoldTxt;
    [SerializeField] private TextMeshProUGUI getRewardTimeTxt;
    [SerializeField] private ScrewPUController puController;
    [SerializeField] private Button rewardPanelCloseBtn;
    /// <summary>
    /// Registered with DevPanelEnabler in Awake.
    /// </summary>
    [SerializeField] private GameObject devOverlay;


    [SerializeField] private Transform panelGame;

    private ScrewPuzzleModel _model;
    /// <summary>
    /// Set on a win and by GetReward, cleared on failure and restart; read by the score binding
    /// that enables the reward button.
    /// </summary>
    private bool _isGameWin = false;
    private bool _isInit;

    private void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        restartBtn.onClick.AddListener(Restart);
        getRewardBtn.onClick.AddListener(GetReward);
        destroyPlankSkillBtn.onClick.AddListener(OnClickDestroyPlank);
        extraHoleSkillBtn.onClick.AddListener(OnClickExtraHole);
        removeScrewSkillBtn.onClick.AddListener(OnClickRemoveScrew);
        descriptionBtn.onClick.AddListener(OnClickDescription);
        descriptionCloseBtn.onClick.AddListener(OnClickDescriptionClose);
        rewardPanelCloseBtn.onClick.AddListener(() =>
        {
            rewardPanel.SetActive(false);
            ScrewLevelController.StageParent.SetActive(true);
            Restart();
        });
        // Fetched before the bindings below, which all read it.
        _model = GetModel<ScrewPuzzleModel>();
        _model.ScrewScore.RegisterWithInitValue(score =>
        {
            // The score is passed to the localized label and also appended after it; each score
            // change is also reported to the achievement model.
            currentScoreTxt.text = LocalizationManager.Instance.Get(8001, currentScoreTxt, score.ToString()) +
                                   score.ToString();
            GetModel<SteamAchievementModel>().GameScrewGetPoint(score);
        }).UnRegisterWhenGameObjectDestroyed(this);
        _model.GoldReward.RegisterWithInitValue(gold => { rewardGoldTxt.text = gold.ToString(); })
            .UnRegisterWhenGameObjectDestroyed(this);
        _model.TimeReward.RegisterWithInitValue(time =>
        {
            rewardTimeTxt.text = string.Format(LocalizationManager.Instance.Get(57, null, null, time.ToString()), time);
        }).UnRegisterWhenGameObjectDestroyed(this);
        _model.ScrewScore.RegisterWithInitValue(score =>
        {
            // For example, with LowestNeedScore 10 a score of 8 leaves the button off unless a win
            // was recorded; it is re-evaluated only when the score changes.
            getRewardBtn.interactable = score >= _model.LowestNeedScore() || _isGameWin;
            rewardNeedScoreTxt.text = LocalizationManager.Instance.Get(8004, rewardNeedScoreTxt,
                                          _model.RewardNeedScore.Value.ToString()) +
                                      _model.RewardNeedScore.Value.ToString();
        }).UnRegisterWhenGameObjectDestroyed(this);
        // Skill types 1, 2 and 3 are destroy plank, extra hole and remove screw; their prices show
        // before the first use.
        UpdateSkillCost(1);
        UpdateSkillCost(2);
        UpdateSkillCost(3);
        rewardPanel.SetActive(false);
        destroyPlankSelected.SetActive(false);
        extraHoleSelected.SetActive(false);
        removeScrewSelected.SetActive(false);
        descriptionPanel.SetActive(false);
        DevPanelEnabler.RegisterPanel(devOverlay);
    }

    public override void Start()
    {
        base.Start();
        // Static events are subscribed here and unsubscribed in OnDestroy.
        ScrewGameController.OnGameSuccess += OnGameSuccess;
        ScrewGameController.OnGameFailed += OnGameFailed;
        OnDragCallback += OnDragCall;
        ScrewLevelController.LevelLoaded += OnLevelLoaded;
        ScrewPUController.Used += OnPowerUpUsed;

        gameController.Init();
    }

    private void OnDestroy()
    {
        // Static events outlive this panel, so leaving them attached would keep calling a
        // destroyed panel.
        ScrewGameController.OnGameSuccess -= OnGameSuccess;
        ScrewGameController.OnGameFailed -= OnGameFailed;
        ScrewLevelController.LevelLoaded -= OnLevelLoaded;
        ScrewPUController.Used -= OnPowerUpUsed;
    }

    private void OnLevelLoaded()
    {
        // The stage is reset to the origin, then re-aligned under panelGame.
        ScrewLevelController.StageParent.position = Vector3.zero;
        OnDragCall(Vector3.zero);
    }

    private void OnPowerUpUsed(PUType type)
    {
        // PUType values count from zero and skill types from one, so PUType 0 charges skill 1;
        // money is taken only here, once the power-up reports it was used.
        UseSkillSuccess((int)type + 1);
    }

    private void OnEnable()
    {
        // Showing the panel turns the puzzle camera on and puts the canvas in screen space; hiding
        // it turns the camera off and goes back to overlay.
        GameManager.Instance.screwPuzzleCamera.SetActive(true);
        GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>().enabled = true;
        UIManager.Instance.SetCanvasScreenSpace();
    }

    private void OnDisable()
    {
        GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>().enabled = false;
        UIManager.Instance.SetCanvasOverlay();
    }

    private void Restart()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        // Clears the win flag, reloads the level, resets the model and redraws all three prices
        // before re-enabling the skill buttons.
        _isGameWin = false;
        LoadLevel();
        _model.Clear();
        UpdateSkillCost(1);
        UpdateSkillCost(2);
        UpdateSkillCost(3);
        SetSkillInteractable(true);
    }

    private void LoadLevel()
    {
        ScrewLevelController.StageParent.position = Vector3.zero;
        gameController.Init();
    }

    private void SetSkillInteractable(bool interactable)
    {
        destroyPlankSkillBtn.interactable = interactable;
        extraHoleSkillBtn.interactable = interactable;
        removeScrewSkillBtn.interactable = interactable;
    }

    private void OnGameSuccess()
    {
        TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8115), true);
        _isGameWin = true;
        LoadLevel();
        // Score is added after the level reload, and the score binding then re-checks the reward
        // button.
        _model.AddScore();
    }

    private void OnGameFailed()
    {
        _isGameWin = false;
        TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8116), true);
    }

    private void OnClickDestroyPlank()
    {
        OnClickSkill(1);
    }

    private void OnClickExtraHole()
    {
        OnClickSkill(2);
    }

    private void OnClickRemoveScrew()
    {
        OnClickSkill(3);
    }

    private void OnClickSkill(int type)
    {
        // Only checks money; nothing is charged until the power-up reports its use.
        if (CanUseSkill(type))
        {
            switch (type)
            {
                // Extra hole is applied directly; the other two go through their UI behavior at
                // index type - 1, 0 for destroy plank and 2 for remove screw, whose redraw updates
                // the selected markers.
                case 2:
                    ScrewPUController.UsePowerUp(PUType.AddExtraHole);
                    break;
                default:
                    puUIController.UIBehaviors[type - 1].OnRedraw = () => UpdateSelected();
                    puUIController.UIBehaviors[type - 1].OnButtonClicked();
                    break;
            }
        }
    }

    private void UpdateSelected()
    {
        // Only the two selectable skills have markers; extra hole has no selection state here.
        destroyPlankSelected.SetActive(puUIController.UIBehaviors[0].Behavior.IsSelected);
        removeScrewSelected.SetActive(puUIController.UIBehaviors[2].Behavior.IsSelected);
    }

    private void UseSkillSuccess(int type)
    {
        // The price is read before UseSkill, so the amount charged is the one shown;
        // UpdateSkillCost then shows the new price.
        int money = _model.GetSkillCost(type);
        GetModel<GameModel>().Money.Value -= money;
        _model.UseSkill(type);
        UpdateSkillCost(type);
    }

    private bool CanUseSkill(int type)
    {
        int skillCost = _model.GetSkillCost(type);
        if (GetModel<GameModel>().Money.Value >= skillCost)
        {
            return true;
        }
        else
        {
            // Too little money shows the fail tip and blocks the skill.
            GameManager.Instance.ShowFailTip(FailTip.MoneyNotEnough);
            return false;
        }
    }

    private void UpdateSkillCost(int type)
    {
        var skillCost = _model.GetSkillCost(type);
        // Types other than 1 to 3 change no text.
        switch (type)
        {
            case 1:
                destroyPlankSkillCostTxt.text = skillCost.ToString();
                break;
            case 2:
                extraHoleSkillCostTxt.text = skillCost.ToString();
                break;
            case 3:
                removeScrewSkillCostTxt.text = skillCost.ToString();
                break;
        }
    }

    private void GetReward()
    {
        _isGameWin = true;
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        var model = GetModel<GameModel>();
        var m = _model.GoldReward.Value;
        var time = _model.TimeReward.Value;
        // Gold is added to money and the time reward times 60 to BoostTime, so a time reward of 5
        // adds 300.
        model.Money.Value += m;
        model.BoostTime.Value += time * 60;
        ShowRewardPanel(m, time);
    }

    private void ShowRewardPanel(int gold, int time)
    {
        rewardPanel.SetActive(true);
        getRewardGoldTxt.text = gold.ToString();
        getRewardTimeTxt.text =
            string.Format(LocalizationManager.Instance.Get(57, getRewardTimeTxt, null, time.ToString()), time);
        // The button stays off and the stage hidden while the popup is open; closing it shows the
        // stage and restarts.
        getRewardBtn.interactable = false;
        ScrewLevelController.StageParent.SetActive(false);
    }

    
    private void OnDragCall(Vector3 dragOffset)
    {
        Camera screenCamera = GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>();
        Camera uiCamera = Camera.main;

        Vector3 uiWorldPos = panelGame.position;
        // The panelGame position goes through the UI camera (Camera.main) to screen space, then
        // into the puzzle camera's world space, using the screen z as depth.
        Vector3 screenPos = uiCamera.WorldToScreenPoint(uiWorldPos);
        Vector3 screenCameraPos = screenCamera.ScreenToWorldPoint(screenPos);
        // The stage is raised by 0.45 on y and keeps its own z.
        ScrewLevelController.StageParent.position =
            new Vector3(screenCameraPos.x, screenCameraPos.y + 0.45f, ScrewLevelController.StageParent.position.z);
        Debug.Log($"OnDragCall worldPos:{screenCameraPos}");
    }

    private void OnClickDescription()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        descriptionPanel.SetActive(true);
    }

    private void OnClickDescriptionClose()
    {
        descriptionPanel.SetActive(false);
    }
}
