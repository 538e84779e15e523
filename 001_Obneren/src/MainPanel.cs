/*
 * Drives the main in-game HUD. It keeps the money, score, boost-time and fishing labels in step
 * with model properties, and wires buttons that open other panels, launch mini-games, switch maps
 * and show hover tips. Start does all the wiring once, and the model registrations are released
 * when the GameObject is destroyed. The publicize button counts clicks toward a configured
 * threshold, and reaching it spawns a customer. The two map-switch buttons are toggled both after
 * Map.Instance finishes a ChangeMap and whenever the map raises OnDragToEdge.
 */
using DG.Tweening;
using QFramework;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class MainPanel : UIPanel
{

    [SerializeField]
    private Button testBtn;

    [SerializeField]
    private TextMeshProUGUI moneyText;
    [SerializeField]
    private TextMeshProUGUI scoreText;
    [SerializeField]
    private TextMeshProUGUI boostTimeText;

    [SerializeField]
    private Button recipeBtn;
    [SerializeField]
    private Button restaurantBtn;
    [SerializeField]
    private Button kitchenBtn;
    [SerializeField]
    private Button frontBtn;
    [SerializeField]
    private Button employeeBtn;
    [SerializeField]
    private Button publicizeBtn;
    [SerializeField]
    private Button themeBtn;
    [SerializeField]
    private Button recipeLockBtn, frontLockBtn, themeLockBtn;

    [SerializeField]
    private Button LittleGame21Point;
    [SerializeField]
    private Button LittleGamePizza;
    [SerializeField]
    private Button LittleGameTigerMines;
    [SerializeField]
    private Button LittleGameFruit;
    [SerializeField]
    private Button SheepMatch;
    [SerializeField]
    private Button Tetris;
    [SerializeField]
    private Button Poker;
    [SerializeField]
    private Button ScrewPuzzle;


    [SerializeField]
    private GameObject publicizeProgress;
    [SerializeField]
    private Image publicizeProgressFill;
    /// <summary>
    /// Clicks needed before a customer spawns. Start reads it from ConstConfig entry 1, and
    /// OnPlayPublicizeBtnClick uses it as the divisor for the progress fill.
    /// </summary>
    private int publiclizeNeedClick;
    /// <summary>
    /// Clicks gathered so far. It returns to 0 each time it reaches publiclizeNeedClick.
    /// </summary>
    private int publicizeClickCount;


    [SerializeField]
    private Button changeMap1Btn, changeMap2Btn, changeMap2LockBtn;

    /// <summary>
    /// In Start, every button in this list gets the same handler, which shows localized tip 62.
    /// </summary>
    [SerializeField] private List<Button> lockButtons = new List<Button>();

    [SerializeField]
    private Button settingBtn;

    [SerializeField] private TextMeshProUGUI fishingLevelText;

    [SerializeField]
    private Image fishingExpFill;

    [SerializeField] private Transform tips;
    [SerializeField] private TextMeshProUGUI tipsTxt;
    
    /// <summary>
    /// Hover areas. Each one shows the shared tips box with its own localized text, placed at the
    /// area's x position.
    /// </summary>
    [SerializeField] OnPointerItem moneyPointer;
    [SerializeField] OnPointerItem scorePointer;
    [SerializeField] OnPointerItem levelPointer;
    [SerializeField] OnPointerItem boostTimePointer;

    void Start()
    {
        testBtn.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("SampleMenu");
        });
        // The test button is visible only in development player builds, never in the editor.
        testBtn.SetActive(Debug.isDebugBuild && !Application.isEditor);

        GameModel gameModel = this.GetModel<GameModel>();
        // RegisterWithInitValue calls the handler at once with the current value and again on
        // every change, so the labels are filled before the first change happens.
        gameModel.Money.RegisterWithInitValue(UpdateMoney).UnRegisterWhenGameObjectDestroyed(this);
        gameModel.Score.RegisterWithInitValue(UpdateScore).UnRegisterWhenGameObjectDestroyed(this);
        gameModel.BoostTime.RegisterWithInitValue(UpdateBostTime).UnRegisterWhenGameObjectDestroyed(this);

        recipeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.DishPanel, true);
        });

        restaurantBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.RestaurantPanel, true);
        });

        kitchenBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.KitchenPanel, true);
        });

        frontBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.FrontPanel, true);
        });

        employeeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.EmployeePanel, true);
        });

        themeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.PageEffect);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.ThemePanel, true);
        });

        LittleGame21Point.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            UIManager.Instance.LittleGame21Point.SetActive(true);
            // Moving the panel to the last sibling draws it on top of the other panels under the
            // same parent.
            UIManager.Instance.LittleGame21Point.transform.SetAsLastSibling();
            // Reports PlayLittleGame task progress with 1 as the argument; the pizza handler
            // passes 2.
            this.GetModel<TaskModel>().TaskProgress(TaskType.PlayLittleGame, 1);
        });

        LittleGamePizza.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            UIManager.Instance.LittleGameBigPizza.SetActive(true);
            UIManager.Instance.LittleGameBigPizza.transform.SetAsLastSibling();
            this.GetModel<TaskModel>().TaskProgress(TaskType.PlayLittleGame, 2);
        });

        LittleGameTigerMines.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            // In demo builds this game stays closed and localized tip 6061 is shown instead. The
            // next five mini-game handlers repeat the same check.
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.LittleGameTigerMines.SetActive(true);
        });

        LittleGameFruit.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.LittleGameFruit.SetActive(true);
        });

        SheepMatch.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.SheepMatchPanel.SetActive(true);
        });

        Tetris.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.LittleGameTetris.SetActive(true);
        });

        Poker.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.LittleGamePoker.SetActive(true);
        });

        ScrewPuzzle.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            if (GameManager.Instance.IsDemo == true)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6061), true);
                return;
            }
            UIManager.Instance.ScrewPuzzlePanel.SetActive(true);
        });

        // The 21-point and pizza buttons are shown only in demo builds. The other six mini-game
        // buttons start hidden in every build.
        LittleGame21Point.SetActive(GameManager.Instance.IsDemo);
        LittleGamePizza.SetActive(GameManager.Instance.IsDemo);
        LittleGameTigerMines.SetActive(false);
        LittleGameFruit.SetActive(false);
        SheepMatch.SetActive(false);
        Tetris.SetActive(false);
        Poker.SetActive(false);
        ScrewPuzzle.SetActive(false);

        publicizeBtn.onClick.AddListener(OnPlayPublicizeBtnClick);
        publicizeProgress.SetActive(false);
        // The cast to int drops any fractional part of the configured value.
        publiclizeNeedClick = (int)ConfigLoader.GetConfig<ConstConfig>(1).Value;

        settingBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.SettingPanel, true);
        });

        changeMap1Btn.onClick.AddListener(() =>
        {
            OnChangeMap(0);
        });
        changeMap2Btn.onClick.AddListener(() =>
        {
            OnChangeMap(1);
        });
        // The initial button state assumes map 0 is showing: only the button that goes to map 1 is
        // visible.
        changeMap1Btn.SetActive(false);
        changeMap2Btn.SetActive(true);
        // Dragging the map to its edge updates the same two buttons as the switch buttons do.
        Map.Instance.OnDragToEdge += UpdateChangeMapBtns;

        this.GetModel<FishingModel>().FishingLevel.RegisterWithInitValue(level =>
        {
            fishingLevelText.text = level.ToString();
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
        this.GetModel<FishingModel>().FishingCurExp.RegisterWithInitValue(exp =>
        {
            // NeedExp is read again on each change, so the fill tracks the current requirement.
            // For example, exp 30 with NeedExp 120 gives a fill of 0.25.
            fishingExpFill.fillAmount = (float)exp / this.GetModel<FishingModel>().NeedExp;
        }).UnRegisterWhenGameObjectDestroyed(gameObject);

        TaskModel taskModel = this.GetModel<TaskModel>();
        // The lock overlays are recomputed every time the current task sort changes. Each overlay
        // stays visible while its feature is still locked.
        this.GetModel<TaskModel>().CurTaskSort.RegisterWithInitValue(sort =>
        {
            // Uses the taskModel captured above rather than fetching the model again inside the
            // lambda.
            recipeLockBtn.SetActive(!taskModel.IsFeatureUnlock(UnlockFeatureType.Dish));
            frontLockBtn.SetActive(!taskModel.IsFeatureUnlock(UnlockFeatureType.Decoration));
            themeLockBtn.SetActive(!taskModel.IsFeatureUnlock(UnlockFeatureType.Theme));
            changeMap2LockBtn.SetActive(!taskModel.IsFeatureUnlock(UnlockFeatureType.Backyard));
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
        // Demo builds also hide the employee panel button.
        if (GameManager.Instance.IsDemo)
            employeeBtn.SetActive(false);
        tips.SetActive(false);
        
        moneyPointer.Init(()=> OnPointerEnter(6071, moneyPointer.transform), OnPointerExit);
        scorePointer.Init(()=> OnPointerEnter(6072, scorePointer.transform), OnPointerExit);
        levelPointer.Init(()=> OnPointerEnter(6073, levelPointer.transform), OnPointerExit);
        // Boost time uses localized text 160, while the other three use the 607x range.
        boostTimePointer.Init(()=> OnPointerEnter(160, boostTimePointer.transform), OnPointerExit);
        
        foreach (var button in lockButtons)
        {
            button.onClick.AddListener(() =>
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(62),true);
            });
        }
    }

    /// <summary>
    /// Tweens the shown number from the label's current value to the new amount over 0.5 s,
    /// linearly. For example, going from 100 to 600 shows 350 at the halfway point. long.Parse
    /// needs the label to hold only an integer, so nothing else should write formatted text into
    /// moneyText. SetUpdate(true) runs the tween on unscaled time, so it keeps animating when
    /// Time.timeScale is 0.
    /// </summary>
    private void UpdateMoney(long amount)
    {
        DOTween.To(() => long.Parse(moneyText.text),
            (x) => moneyText.text = x.ToString(), amount, 0.5f)
            .SetEase(Ease.Linear).SetUpdate(true);
    }

    /// <summary>
    /// Returns the world position of the money label's transform.
    /// </summary>
    public Vector3 GetMoneyTxtPos()
    {
        return moneyText.transform.position;
    }

    private void UpdateScore(int amount)
    {
        scoreText.text = $"{amount}";
    }
    
    /// <summary>
    /// Formats whole seconds as HH:MM:SS. For example, 3725 gives 3725/3600 = 1, (3725/60) % 60 = 2
    /// and 3725 % 60 = 5, which shows "01:02:05". Hours do not wrap, so 360000 seconds shows
    /// "100:00:00".
    /// </summary>
    private void UpdateBostTime(int second)
    {
        boostTimeText.text = $"{second / 3600:D2}:{(second / 60) % 60:D2}:{second % 60:D2}";
    }

    /// <summary>
    /// Each click shows the bar and moves the fill forward by one step. With a threshold of 5,
    /// clicks one to four fill the bar to 0.2, 0.4, 0.6 and 0.8. The fifth click resets the count
    /// and fill to 0, spawns a Normal customer and hides the bar.
    /// </summary>
    private void OnPlayPublicizeBtnClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        publicizeProgress.SetActive(true);
        publicizeClickCount++;
        publicizeProgressFill.fillAmount = (float)publicizeClickCount / publiclizeNeedClick;
        if (publicizeClickCount >= publiclizeNeedClick)
        {
            publicizeClickCount = 0;
            publicizeProgressFill.fillAmount = 0;
            // The null-conditional skips GetComponent and StartMove when SpawnCustomer returns
            // null, so the counter still resets.
            CustomerManager.Instance.SpawnCustomer(CustomerType.Normal)?.GetComponent<Customer>().StartMove(true);
            publicizeProgress.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the tips box to the target's local x while keeping the box's own y, then fills in the
    /// localized text for txtId.
    /// </summary>
    private void OnPointerEnter(int txtId, Transform target)
    {
        tips.SetActive(true);
        tips.localPosition = new Vector2(target.localPosition.x, tips.localPosition.y);
        tipsTxt.text = LocalizationManager.Instance.Get(txtId,tipsTxt);
    }
    
    private void OnPointerExit()
    {
        tips.SetActive(false);
    }

    /// <summary>
    /// Plays the click sound and asks the map to switch. The buttons change only in the completion
    /// callback, so they keep their old state while the change is running.
    /// </summary>
    private void OnChangeMap(int index)
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        Map.Instance.ChangeMap(index, () =>
        {
            UpdateChangeMapBtns(index);
        });
    }

    /// <summary>
    /// Shows the button that leads to the other map: index 1 shows changeMap1Btn and index 0 shows
    /// changeMap2Btn. Any other index hides both.
    /// </summary>
    private void UpdateChangeMapBtns(int index)
    {
        changeMap1Btn.SetActive(index == 1);
        changeMap2Btn.SetActive(index == 0);
    }
}
