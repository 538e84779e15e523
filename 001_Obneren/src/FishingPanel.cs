/*
 * Drives the fishing screen's two tabs: a promotion board where dishes are put on or taken off
 * boost slots, and an upgrade tab comparing the current and next fishing-effect tiers. Each time
 * the panel is enabled, the lists are rebuilt from FishingModel and ItemModel and the first
 * unlocked dish is selected. Clicks in either list set SelectItemId, which the select button then
 * toggles on or off the board through FishingModel. Start subscribes to level, money and
 * experience so the upgrade texts and button state follow the models. These handlers read
 * _currentConfig, which InitUpgradeInfo sets during OnEnable.
 */
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FishingPanel : UIPanel
{
    [SerializeField]
    private Button close;
    [SerializeField]
    private Button btnUpgrade;
    [SerializeField]
    private Button btnPublicize;
    [SerializeField]
    private Transform upgrade;
    [SerializeField]
    private Transform publicize;
    [Header("宣传栏页签")]
    [SerializeField]
    private Transform boostContent;
    [SerializeField]
    private Transform boostItemTemplate;
    [SerializeField]
    private Image dishIcon;
    [SerializeField]
    private TextMeshProUGUI dishName;
    [SerializeField]
    private TextMeshProUGUI dishDescription;
    [SerializeField]
    private Image characterIcon;
    [SerializeField]
    private Transform dishContent;
    [SerializeField]
    private Transform dishTemplate;
    [SerializeField]
    private Button fishingBtn;
    [SerializeField]
    private Button selectBtn;
    [SerializeField]
    private TextMeshProUGUI selectBtnTxt;
    [Header("升级页签")]
    [SerializeField]
    private Button levelUpBtn;
    [SerializeField]
    private  TextMeshProUGUI curLevelLimit;
    [SerializeField]
    private TextMeshProUGUI nextLevelLimit;
    [SerializeField]
    private TextMeshProUGUI curBoostCount;
    [SerializeField]
    private TextMeshProUGUI nextBoostCount;
    [SerializeField]
    private TextMeshProUGUI curOneRatio;
    [SerializeField]
    private TextMeshProUGUI nextOneRatio;
    [SerializeField]
    private TextMeshProUGUI curDoubleRatio;
    [SerializeField]
    private TextMeshProUGUI nextDoubleRatio;
    [SerializeField]
    private TextMeshProUGUI curTripleRatio;
    [SerializeField]
    private TextMeshProUGUI nextTripleRatio;
    [SerializeField]
    private TextMeshProUGUI curQuadrupleRatio;
    [SerializeField]
    private TextMeshProUGUI nextQuadrupleRatio;
    [SerializeField]
    private TextMeshProUGUI curPentaRatio;
    [SerializeField]
    private TextMeshProUGUI nextPentaRatio;
    [SerializeField]
    private TextMeshProUGUI curHexaRatio;
    [SerializeField]
    private TextMeshProUGUI nextHexaRatio;
    [SerializeField]
    private TextMeshProUGUI curHeptaRatio;
    [SerializeField]
    private TextMeshProUGUI nextHeptaRatio;
    [SerializeField]
    private TextMeshProUGUI curOctaRatio;
    [SerializeField]
    private TextMeshProUGUI nextOctaRatio;
    [SerializeField]
    private TextMeshProUGUI  curNonaRatio;
    [SerializeField]
    private TextMeshProUGUI nextNonaRatio;
    [SerializeField]
    private TextMeshProUGUI curDecaRatio;
    [SerializeField]
    private TextMeshProUGUI nextDecaRatio;
    [SerializeField]
    private TextMeshProUGUI curBoostLimit;
    [SerializeField]
    private TextMeshProUGUI nextBoostLimit;
    [SerializeField]
    private TextMeshProUGUI boostLimitLock;
    [SerializeField]
    private Transform boostLimitArrow;
    [SerializeField]
    private TextMeshProUGUI curBoostRatio;
    [SerializeField]
    private TextMeshProUGUI nextBoostRatio;
    [SerializeField]
    private TextMeshProUGUI boostRatioLock;
    [SerializeField]
    private Transform boostRatioArrow;
    [SerializeField]
    private TextMeshProUGUI curBoostBoardRatio;
    [SerializeField]
    private TextMeshProUGUI nextBoostBoardRatio;
    [SerializeField]
    private TextMeshProUGUI boostBoardRatioLock;
    [SerializeField]
    private Transform boostBoardRatioArrow;
    [SerializeField]
    private TextMeshProUGUI upgradeLimit;
    [SerializeField]
    private TextMeshProUGUI cost;
    [SerializeField]
    private Transform maxLevelBtn;

    /// <summary>
    /// Id of the dish shown in the detail pane. Clicks in either the boost slots or the dish list
    /// set it, and the select button acts on it.
    /// </summary>
    public int SelectItemId { get; set; }
    /// <summary>
    /// Localized labels cached once in Awake. The select button shows the first while SelectItemId
    /// is off the board and the second while it is on.
    /// </summary>
    private string _onSelectStr;
    private string _deSelectStr;
    /// <summary>
    /// Both lists are cleared and refilled on every OnEnable, in the same order as the visible
    /// slots.
    /// </summary>
    private List<BoostItem> _boostItems = new List<BoostItem>();
    private List<FishDish> _dishes = new List<FishDish>();
    /// <summary>
    /// The tier whose cost and level cap the upgrade tab shows. It is set by InitUpgradeInfo and
    /// read by UpdateCostTxt and UpdateUpgradeLimit.
    /// </summary>
    private FishingEffectConfig _currentConfig;
    /// <summary>
    /// Forwarded unchanged to IsLevelExpOk, IsMoneyEnough and BreakLevel.
    /// </summary>
    [SerializeField]
    private bool test;

    private void Awake()
    {
        close.onClick.AddListener(() => { UIManager.Instance.FishingPanel.gameObject.SetActive(false); });
        btnUpgrade.onClick.AddListener(() =>
        {
            upgrade.gameObject.SetActive(true);
            publicize.gameObject.SetActive(false);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });
        btnPublicize.onClick.AddListener(() =>
        {
            upgrade.gameObject.SetActive(false);
            publicize.gameObject.SetActive(true);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });
        fishingBtn.onClick.AddListener(OnClickFishing);
        levelUpBtn.onClick.AddListener(OnLevelUp);
        selectBtn.onClick.AddListener(OnClickSelect);
        // Simulating a click opens the promotion tab first and hides the upgrade tab. It also
        // plays the click sound.
        btnPublicize.onClick.Invoke();
        dishName.text = string.Empty;
        dishDescription.text = string.Empty;
        _onSelectStr = LocalizationManager.Instance.Get(7025);
        _deSelectStr = LocalizationManager.Instance.Get(7026);
    }

    /// <summary>
    /// The level, money and exp subscriptions unregister when the object is destroyed.
    /// </summary>
    public override void Start()
    {
        // Each handler fires once at registration with the current value, so the level cap, cost
        // and button gray state are correct before any change arrives.
        base.Start();
        this.GetModel<FishingModel>().FishingLevel.RegisterWithInitValue(level =>
        {
            // The max-level marker shows once the level reaches or passes MaxLevel, for example at
            // level 30 with MaxLevel 30.
            maxLevelBtn.SetActive(level >= this.GetModel<FishingModel>().MaxLevel);
            UpdateUpgradeLimit(level);
            this.GetModel<SteamAchievementModel>().FishingLevel(level);
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
        // The money value itself is ignored. Any change just rewrites the cost text and
        // re-evaluates whether the level-up button is grayed.
        this.GetModel<GameModel>().Money.RegisterWithInitValue(UpdateCostTxt).UnRegisterWhenGameObjectDestroyed(gameObject);
        this.GetModel<FishingModel>().FishingCurExp.RegisterWithInitValue(exp =>
        {
            UpdateLevelUpBtn();
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
    }

    /// <summary>
    /// Rebuilding here rather than in Awake picks up dishes unlocked and board changes made while
    /// the panel was closed.
    /// </summary>
    private void OnEnable()
    {
        InitBoost();
        InitDishes();
        InitUpgradeInfo();
        // With no unlocked dish, nothing is selected and the detail pane keeps its previous
        // contents, or the empty texts set in Awake.
        if(_dishes.Count > 0)
            OnClickDish(_dishes[0].Info);
    }

    private void InitBoost()
    {
        // Every existing slot is hidden first, so slots beyond the new count stay hidden after the
        // rebuild.
        foreach (Transform trans in boostContent.transform)
        {
            trans.gameObject.SetActive(false);
        }
        var model = this.GetModel<FishingModel>();
        var unlockDic = model.UnlockIndexDic;
        _boostItems.Clear();
        var onBoostDishIds = model.GetOnBoostDishIds();
        var count = 0;
        // There is one slot per entry in UnlockIndexDic. Slot i shows the i-th boosted dish, or 0
        // when fewer dishes are boosted. For example, 3 slots with 1 boosted dish get [id, 0, 0].
        foreach (var pair in unlockDic)
        {
            // Slots are reused by looking up a child named after the index, and a clone of the
            // template is made only when that child is missing.
            var item = boostContent.transform.Find(count.ToString());
            if (item == null)
            {
                item = Util.Clone(boostItemTemplate, boostContent.transform, count);
            }
            item.GetComponent<BoostItem>().Init(pair.Value, onBoostDishIds.Count > count ? onBoostDishIds[count] : 0, OnClickBoostItem);
            _boostItems.Add(item.GetComponent<BoostItem>());
            item.gameObject.SetActive(true);
            count++;
        }
    }

    /// <summary>
    /// Selecting from the board highlights only the matching slot and clears every dish-list
    /// highlight, so only one list shows a selection.
    /// </summary>
    private void OnClickBoostItem(int dishId)
    {
        SelectItemId = dishId;
        UpdateItemInfo(ConfigLoader.GetConfig<ItemConfig>(dishId));
        UpdateSelectBtnTxt();
        foreach (var item in _boostItems)
        {
            item.choose.SetActive(item.DishId == SelectItemId); 
        }
        foreach (var item in _dishes)
        {
            item.choose.SetActive(false);
        }
    }

    private void InitDishes()
    {
        foreach (Transform trans in dishContent.transform)
        {
            trans.gameObject.SetActive(false);
        }
        var dic = this.GetModel<ItemModel>().DishInfos;
        var count = 0;
        _dishes.Clear();
        foreach (var pair in dic)
        {
            // Locked dishes are skipped without advancing count, so slot indices stay contiguous.
            if(!pair.Value.IsUnlocked)
                continue;
            var item = dishContent.transform.Find(count.ToString());
            if (item == null)
            {
                item = Util.Clone(dishTemplate, dishContent.transform, count);
            }
            item.GetComponent<FishDish>().Init(pair.Value, OnClickDish);
            _dishes.Add(item.GetComponent<FishDish>());
            item.gameObject.SetActive(true);
            count++;
        }
    }

    /// <summary>
    /// This mirrors OnClickBoostItem: it highlights the dish with the matching ID and clears all
    /// boost-slot highlights. Unlike the board click, it also plays the click sound.
    /// </summary>
    private void OnClickDish(ItemInfo info)
    {
        SelectItemId = info.ID;
        UpdateItemInfo(info.ItemConfig);
        UpdateSelectBtnTxt();
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        foreach (var item in _dishes)
        {
            item.choose.SetActive(item.Info.ID == SelectItemId);
        }
        foreach (var item in _boostItems)
        {
            item.choose.SetActive(false);
        }
    }

    public void UpdateItemInfo(ItemConfig itemConfig)
    {
        Util.SetImage(dishIcon.transform, itemConfig.IconPath);
        dishName.text = LocalizationManager.Instance.Get(itemConfig.Name, dishName);
        dishDescription.text = LocalizationManager.Instance.Get(itemConfig.Description, dishDescription);
        // FishingCustomers must hold an integer string, because int.Parse throws otherwise. That
        // number is the id of the customer whose art is shown.
        var customerConfig = ConfigLoader.GetConfig<CustomerConfig>(int.Parse(itemConfig.FishingCustomers));
        Util.SetImage(characterIcon.transform, customerConfig.ArtPath, true);
    }

    public void UpdateSelectBtnTxt()
    {
        selectBtnTxt.text = CanItemSelect() ? _onSelectStr : _deSelectStr;
    }

    /// <summary>
    /// 选择或反选
    /// </summary>
    public void SelectOrDeSelectDish(int id)
    {
        // Toggles id on or off the board, then rewrites every slot in order.
        var fishingModel = this.GetModel<FishingModel>();
        var onBoostDishIds = fishingModel.GetOnBoostDishIds();
        // Board capacity is the number of unlocked slots, not the number of slot objects.
        var unlockCount = _boostItems.FindAll(x => x.IsUnlock).Count;
        // An id already on the board is removed from the model and from the local list, so the
        // slot refill below leaves it out.
        if (onBoostDishIds.Contains(id))
        {
            fishingModel.RemoveBoostDishId(id);
            onBoostDishIds.Remove(id);
        }
        else
        {
            // When all unlocked slots are taken, the add is refused and only a log line is
            // written.
            if(onBoostDishIds.Count < unlockCount)
                fishingModel.AddBoostDishId(id);
            else
            {
                Debug.Log("宣传栏已满");
            }
        }
        // For example, with 4 slots and ids [12, 7], the slots are set to 12, 7, 0, 0.
        for (int i = 0; i < _boostItems.Count; i++)
        {
            _boostItems[i].UpdateInfo(onBoostDishIds.Count > i ? onBoostDishIds[i] : 0);
        }
    }

    /// <summary>
    /// Returns true when SelectItemId is not currently on the board, meaning the next select click
    /// would add it.
    /// </summary>
    private bool CanItemSelect()
    {
        var model = this.GetModel<FishingModel>();
        var ids = model.GetOnBoostDishIds();
        if (ids.Contains(SelectItemId))
           return false;
        return true;
    }

    /// <summary>
    /// After toggling, the button label and every dish's selection marker are refreshed to match
    /// the new board.
    /// </summary>
    private void OnClickSelect()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        SelectOrDeSelectDish(SelectItemId);
        UpdateSelectBtnTxt();
        UpdateDishes();
    }

    public void UpdateDishes()
    {
        foreach (var item in _dishes)
        {
            item.UpdateSelect();
        }
    }

    private void OnClickFishing()
    {
        // The button is disabled so repeat clicks are ignored, and the completion callback passed
        // to Fishing turns it back on.
        GameManager.Instance.Fishing(() => fishingBtn.interactable = true);
        fishingBtn.interactable = false;
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
    }

    /// <summary>
    /// Fills both columns of the upgrade comparison and resets the cost and level-cap texts. It
    /// runs on enable and after each successful level-up.
    /// </summary>
    private void InitUpgradeInfo()
    {
        var model = this.GetModel<FishingModel>();
        FishingEffectConfig nextConfig;
        var configs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        // Entry 0 is never used here, and at least three entries are required. While the level is
        // at or below configs[1].LevelLimit, for example 7 with a limit of 10, tiers 1 and 2 are
        // compared. Above that, the model's current and next tiers are compared.
        if (model.FishingLevel.Value <= configs[1].LevelLimit)
        {
            _currentConfig = configs[1];
            nextConfig = configs[2];
        }
        else
        {
            _currentConfig = model.CurrentEffectConfig;
            nextConfig = model.NextEffectConfig;
        }
        curLevelLimit.text = _currentConfig.LevelLimit.ToString();
        nextLevelLimit.text = nextConfig.LevelLimit.ToString();
        curOneRatio.text = $"+{_currentConfig.OneRatio}%";
        nextOneRatio.text = $"+{nextConfig.OneRatio}%";
        curDoubleRatio.text = $"+{_currentConfig.DoubleRatio}%";
        nextDoubleRatio.text = $"+{nextConfig.DoubleRatio}%";
        curTripleRatio.text = $"+{_currentConfig.TripleRatio}%";
        nextTripleRatio.text = $"+{nextConfig.TripleRatio}%";
        curQuadrupleRatio.text = $"+{_currentConfig.QuadrupleRatio}%";
        nextQuadrupleRatio.text = $"+{nextConfig.QuadrupleRatio}%";
        curPentaRatio.text = $"+{_currentConfig.PentaRatio}%";
        nextPentaRatio.text =   $"+{nextConfig.PentaRatio}%";
        curHexaRatio.text = $"+{_currentConfig.HexaRatio}%";
        nextHexaRatio.text = $"+{nextConfig.HexaRatio}%";
        curHeptaRatio.text = $"+{_currentConfig.HeptaRatio}%";
        nextHeptaRatio.text = $"+{nextConfig.HeptaRatio}%";
        curOctaRatio.text = $"+{_currentConfig.OctaRatio}%";
        nextOctaRatio.text = $"+{nextConfig.OctaRatio}%";
        curNonaRatio.text = $"+{_currentConfig.NonaRatio}%";
        nextNonaRatio.text = $"+{nextConfig.NonaRatio}%";
        curDecaRatio.text = $"+{_currentConfig.DecaRatio}%";
        nextDecaRatio.text = $"+{nextConfig.DecaRatio}%";
        
        // These run last because both read the _currentConfig just chosen above.
        UpdateUpgradeLimit(model.FishingLevel.Value);
        UpdateCostTxt(this.GetModel<GameModel>().Money.Value);
    }

    private void UpdateCostTxt(long money)
    {
        cost.text = _currentConfig.Cost.ToString();
        UpdateLevelUpBtn();
    }

    private void UpdateLevelUpBtn()
    {
        var model = this.GetModel<FishingModel>();
        // Graying is only visual and is applied when either the experience/level check or the
        // money check fails. The button stays clickable, and OnLevelUp relies on BreakLevel's
        // result.
        Util.GrayImg(levelUpBtn.transform, !model.IsLevelExpOk(true, test) || !model.IsMoneyEnough(test));
    }
    
    private void UpdateUpgradeLimit(int level)
    {
        // Shown as level over cap, for example "7/10".
        upgradeLimit.text = $"{level}/{_currentConfig.LevelLimit}";
    }

    private void OnLevelUp()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        // Only a successful break re-renders the tier comparison and plays the level-up sound. A
        // failed attempt just plays the click.
        if(this.GetModel<FishingModel>().BreakLevel(test))
        {
            InitUpgradeInfo();
            AudioManager.Instance.PlayAudio(AudioType.ItemLevelUp);
        }
    }
}
