using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using QFramework;
using System;
using DG.Tweening;
using Kirurobo;
using UnityEngine.Events;
#if PLATFORM_ANDROID
using Lofelt.NiceVibrations;
#endif

public class GameManager : NormalQController
{
    [Header("打包配置 Demo")]
    public bool IsDemo = false;
    [Header("打包配置 Playtest")]
    public bool IsPlaytest = false;
    public static GameManager Instance { get; private set; }
    [SerializeField]
    private GameObject debugPrefab = default;
    [SerializeField]
    private List<GameObject> tables = default;
    [SerializeField]
    private List<GameObject> operations = default;

    public SerializableDictionary<ItemType, GameObject> placeables = new SerializableDictionary<ItemType, GameObject>();

    [SerializeField]
    private GameObject moneyPrefab = default;
    private Transform _moneyParent = default;
    [SerializeField]
    private GameObject dropMoneyPrefab = default;
    [SerializeField]
    private GameObject leftDropMoneyParent = default;
    [SerializeField]
    private Transform dropMoneyParent = default;
    [SerializeField]
    private List<Transform> dropMoneyCollectPostionsX = default;
    [SerializeField]
    private List<Transform> dropMoneyCollectPostionsY = default;
    public List<Transform> DropMoneyCollectPostionsX { get { return dropMoneyCollectPostionsX; } }
    public List<Transform> DropMoneyCollectPostionsY { get { return dropMoneyCollectPostionsY; } }
    private ObjectPool _dropMoneyPool = default;

    [Header("员工")]
    public SerializableDictionary<EmployeeType, GameObject> employeParents = new SerializableDictionary<EmployeeType, GameObject>();
    [SerializeField]
    private GameObject employeePrefab = default;

    public int DishPriceRatio { get; set; }
    private Dictionary<EmployeeType, GameObject> _employees = new Dictionary<EmployeeType, GameObject>();
    public int TableCount
    {
        get { return tables.Count; }
    }
    public int OperationCount
    {
        get { return operations.Count; }
    }
    public GameObject fisherMan;
    #region 镜头调整Demo
    public GameObject mainCamera;
    public GameObject middleCamera;
    public GameObject screwPuzzleCamera;
    #endregion 

    #region 背景音乐
    public bool bIsBGMPlaying = false;      //背景音乐播放状态
    public int nBGMPlayIndex = 0;           //背景音乐播放下标
    #endregion //背景音乐
    private void Awake()
    {
        Instance = this;
        ResetDishPriceRatio();
        mainCamera.SetActive(true);
        middleCamera.SetActive(false);
        screwPuzzleCamera.SetActive(false);
    }

    private void Start()
    {
        _dropMoneyPool = new ObjectPool(dropMoneyPrefab, dropMoneyParent, 5, 30, (money) =>
        {
            if (money != null) money.transform.SetParent(dropMoneyParent);
        });
        GetModel<ItemModel>().UnlockTableCount.RegisterWithInitValue(InitTables).UnRegisterWhenGameObjectDestroyed(gameObject);
        GetModel<ItemModel>().UnlockOperationCount.RegisterWithInitValue(InitOperations).UnRegisterWhenGameObjectDestroyed(gameObject);
        foreach (var placeable in placeables)
        {
            placeable.Value.SetActive(false);
            SetPlaceable(placeable.Key);
        }
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.SetSoundVolum(GetModel<GameModel>().AudioVolume);
        }

        if (CrossFadeMusic.Instance != null)
        {
            CrossFadeMusic.Instance.audioSource.volume = GetModel<GameModel>().BgmVolume;
        }
        int dropMoney = GetModel<GameModel>().DropMoney.Value;
        if (dropMoney > 0)
        {
            SpawnDropMoney(dropMoney, leftDropMoneyParent, false);
            SpawnDropMoney(0, leftDropMoneyParent, false);
            SpawnDropMoney(0, leftDropMoneyParent, false);
            SpawnDropMoney(0, leftDropMoneyParent, false);
            SpawnDropMoney(0, leftDropMoneyParent, false);
        }
        //播放背景音乐
        nBGMPlayIndex = GetModel<GameModel>().nBGMPlayIndex.Value;
        CrossFadeMusic.Instance.Init(nBGMPlayIndex);
        foreach (KeyValuePair<EmployeeType, GameObject> employeParent in employeParents)
        {
            SpawnEmployee(employeParent.Key);
        }

        GetModel<ItemModel>().InitEmptySave();
        GetModel<EmployeeModel>().InitEmptySave();

        ThemeConfig config = ConfigLoader.GetConfigsList<ThemeConfig>().Find(x => x.IsDlc == true);
        if (SteamManager.IsDlcInstalled())
        {
            if (!GetModel<ThemeModel>().IsThemeUnlocked(config.ID))
            {
                Debug.Log("解锁dlc主题");
                GetModel<ThemeModel>().UnlockTheme(config.ID);
            }

            GetModel<ItemModel>().UnlockDlcItems(config.ID);
        }
        else
        {
            GetModel<ThemeModel>().UninstallDlcHandler(config.ID);
            GetModel<ItemModel>().UninstallDlcHandler(config.ID);
        }

        var totalScore = GetModel<ItemModel>().GetTotalScore();
        totalScore += GetModel<EmployeeModel>().GetTotalScore();
        Debug.Log("总积分 " + totalScore);
        GetModel<GameModel>().Score.Value = totalScore;

        if (Debug.isDebugBuild && !Application.isEditor)
        {
            OpenDebugLogConsole();
        }

        bIsBGMPlaying = AudioManager.Instance.audioSources[AudioType.BGM].isPlaying;
    }

    public void SetFitToMonitor(int val)
    {
        Debug.Log($"GameManager SetFitToMonitor val:{val}");
        UniWindowController.current.monitorToFit = val - 1;
        UniWindowController.current.shouldFitMonitor = true;
    }

    public void OpenDebugLogConsole()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }
        Instantiate(debugPrefab);
        IngameDebugConsole.DebugLogConsole.AddCommand("获得金币", "获得一万金币", () =>
        {
            AddMoney(10000);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("获得十万金币", "获得十万金币", () =>
        {
            AddMoney(100000);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("获得积分", "获得一百积分", () =>
        {
            AddScore(100);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("增加钓鱼等级", "增加钓鱼等级", () =>
        {
            AddFishingLevel(1);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("获得钓鱼经验", "获得一百钓鱼经验", () =>
        {
            AddFishingExp(100);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("获得钓鱼宣传蛋糕", "获得10钓鱼宣传蛋糕", () =>
        {
            AddFishingBoost(10);
        });
        IngameDebugConsole.DebugLogConsole.AddCommand<float>("游戏加速", "游戏加速", () =>
        {
            float speed = Time.timeScale + 1;
            Time.timeScale = speed;
            return speed;
        });
        IngameDebugConsole.DebugLogConsole.AddCommand("解锁全部物品和主题", "解锁全部物品和主题", () =>
        {
            GetModel<ThemeModel>().UnlockAllThemes();
            GetModel<ItemModel>().UnlockAllItems();
            Debug.Log("解锁全部物品和主题完成");
        });
    }

    private float _timer = 0f;
    private void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= 1f)
        {
            _timer = 0;
            if (GetModel<GameModel>().CatCoolDownTime.Value > 0)
            {
                GetModel<GameModel>().CatCoolDownTime.Value--;
            }
            if (GetModel<GameModel>().BoostTime.Value > 0)
            {
                GetModel<GameModel>().BoostTime.Value--;
            }
        }
    }

    public void ResetDishPriceRatio()
    {
        DishPriceRatio = 1;
    }

    private void InitTables(int unlockCount)
    {
        var unlockInfos = GetModel<ItemModel>().UnlockTableInfos;
        for (int i = 0; i < tables.Count; i++)
        {
            tables[i].GetComponent<Table>().SetUnlock(unlockInfos.ContainsKey(i), i);
        }
    }

    public IEnumerator CookDish(ItemInfo info, GameObject operation, int count)
    {
        if (operation != null)
        {
            Operation ope = operation.GetComponent<Operation>();
            yield return StartCoroutine(ope.SetProgress(info, count));
            ope.ClearProgress();
            GetModel<ItemModel>().MakeDish(info.ID, count);
        }
        else
        {
            Debug.Log("厨房操作台没有空位");
        }
    }

    public void SetPlaceable(ItemType type)
    {
        var info = GetModel<ItemModel>().GetUsingItemInfo(type);
        if (info != null && placeables.TryGetValue(type, out GameObject go))
        {
            go.GetComponent<PlaceableItem>().Init(info);
            go.SetActive(true);
        }
    }

    private void InitOperations(int unlockCount)
    {
        var unlockInfos = GetModel<ItemModel>().UnlockOperationInfos;
        for (int i = 0; i < operations.Count; i++)
        {
            operations[i].GetComponent<Operation>().SetUnlock(unlockInfos.ContainsKey(i), i);
        }
    }

    public GameObject GetOperation(bool taken)
    {
        GameObject ret = operations.Find(operation => operation.GetComponent<Operation>().IsTaken == false && operation.GetComponent<Operation>().IsUnlock);
        if (ret != null)
        {
            if (taken) ret.GetComponent<Operation>().IsTaken = taken;
            return ret;
        }
        return null;
    }

    public void GetTipsMoney(GameObject parent)
    {
        if (GetModel<GameModel>().Tip.Value > 0)
        {
            SpawnDropMoney(0, parent, false).GetComponent<DropMoney>().GetMoney(null, false);
            SpawnDropMoney(0, parent, false).GetComponent<DropMoney>().GetMoney(null, false);
            SpawnDropMoney(0, parent, false).GetComponent<DropMoney>().GetMoney(null, false);
        }

    }

    public void ShowMoney(int amount, Transform parent, int coinSpriteIndex = -1, bool bIsBalcony = false)
    {
        _moneyParent = parent;
        ShowDropMoney(amount, parent.gameObject, coinSpriteIndex, bIsBalcony);
    }

    public void DespawnMoney(GameObject money)
    {
    }

    public void ShowDropMoney(int amount, GameObject go, int coinSpriteIndex = -1, bool bIsBalcony = false)
    {
        SpawnDropMoney(amount, go, true, coinSpriteIndex, bIsBalcony);
        GetModel<GameModel>().DropMoney.Value += amount;
    }

    private GameObject SpawnDropMoney(int amount, GameObject go, bool showAnim, int coinSpriteIndex = -1, bool bIsBalcony = false)
    {
        var money = _dropMoneyPool.Get();
        money.GetComponent<DropMoney>().Init(amount, go, showAnim, coinSpriteIndex, bIsBalcony);
        List<GameObject>  dropMoneys = GetDropMoneys();
        if (dropMoneys.Count > 300)
        {
            dropMoneys[0].GetComponent<DropMoney>().Money +=
            dropMoneys[dropMoneys.Count - 1].GetComponent<DropMoney>().Money;
            DespawnDropMoney(dropMoneys[dropMoneys.Count - 1], 0, false);
        }

        return money;

    }

    public void DespawnDropMoney(GameObject go, int money, bool changeSave)
    {
        _dropMoneyPool.Despawn(go);
        if (changeSave)
        {
            GetDropMoney(money);
        }

    }

    public void GetDropMoney(int money)
    {
        var gameModel = GetModel<GameModel>();
        gameModel.Money.Value += money;
        var count = gameModel.DropMoney.Value;
        gameModel.DropMoney.Value = Mathf.Max(0, count - money); // 策划那边说掉落金币数一定不会小于0
    }

    public List<GameObject> GetDropMoneys()
    {
        return new List<GameObject>(_dropMoneyPool.ActiveObjects);
    }

    public void GetAllDropMoneys(Transform mainMoney)
    {
        StartCoroutine(DelayAllGetDropMoney(mainMoney));
    }

    private IEnumerator DelayAllGetDropMoney(Transform mainMoney)
    {
        var dropMoneys = new List<GameObject>(_dropMoneyPool.ActiveObjects.FindAll(x => x.GetComponent<DropMoney>().CanClick));
        int area = mainMoney.GetComponent<DropMoney>().Area;
        int totalMoney = 0;
        foreach (var dropMoney in dropMoneys)
        {
            if (dropMoney != null && dropMoney.GetComponent<DropMoney>() != null)
            {
                DropMoney component = dropMoney.GetComponent<DropMoney>();
                if (component.Area == area)
                {
                    totalMoney += component.Money;
                    component.GetMoney(null, false);
                }
            }
        }

        GetDropMoney(totalMoney);
        yield break;
    }

    public void SpawnEmployee(EmployeeType type)
    {
        foreach (var employeeInfo in GetModel<EmployeeModel>().EmployeeInfos)
        {
            if (employeeInfo.Value.IsUnlocked && (int)type == employeeInfo.Value.Config.Type)
            {
                if (!_employees.ContainsKey(type))
                {
                    GameObject employee = Instantiate(employeePrefab, employeParents[type].transform);
                    employee.GetComponent<Employee>().Init(employeeInfo.Value);
                    _employees.Add(type, employee);
                }
            }
        }
    }

    public void SpeedUpCook(int percent)
    {
        foreach (var operation in operations)
        {
            operation.GetComponent<Operation>().SpeedUpCookPercent(percent);
        }
    }

    public void SpeedUpDish(int percent, int tableCount)
    {
        var filters = tables.FindAll(x => x.GetComponent<Table>().IsUnlock);
        var random = Util.RandomListNoRepeat2(filters, tableCount);
        foreach (var table in random)
        {
            table.GetComponent<Table>().SpeedUpOrderPercent(percent);
            Debug.Log($"桌子点餐时间缩短{percent}%", table);
        }
    }


    public void RestSpeedUpDish()
    {
        foreach (var table in tables)
        {
            table.GetComponent<Table>().SpeedUpOrderPercent(0);
        }
    }

    public void SpeedUpClean(int percent, int tableCount)
    {
        var filters = tables.FindAll(x => x.GetComponent<Table>().IsUnlock);
        var random = Util.RandomListNoRepeat2(filters, tableCount);
        foreach (var table in random)
        {
            table.GetComponent<Table>().SpeedUpCleanPercent(percent);
            Debug.Log($"桌子点餐时间缩短{percent}%", table);
        }
    }

    public void RestSpeedUpClean()
    {
        foreach (var table in tables)
        {
            table.GetComponent<Table>().SpeedUpCleanPercent(0);
        }
    }

    public List<GameObject> GetAvailableSeats()
    {

        List<GameObject> ret = null;
        var filters = new List<GameObject>() {
            tables[0], tables[4],
            tables[1], tables[5],
            tables[2], tables[6],
            tables[3], tables[7]
        }.FindAll(x => !x.GetComponent<Table>().IsTaken && x.GetComponent<Table>().IsUnlock);
        foreach (var table in filters)
        {
            ret ??= new List<GameObject>();
            ret.AddRange(table.GetComponent<Table>().GetAvailableSeats());
        }
        return ret;
    }

    public GameObject GetSeat()
    {
        var filters = tables.FindAll(table => table.GetComponent<Table>().IsTaken == false && table.GetComponent<Table>().IsUnlock);
        if (filters.Count > 0)
        {
            var table = filters[UnityEngine.Random.Range(0, filters.Count)];
            if (table != null)
            {
                return table.GetComponent<Table>().GetSeat();
            }
        }
        return null;
    }

    public void SetChairs()
    {
        var filters = tables.FindAll(x => x.GetComponent<Table>().IsUnlock);
        for (int i = 0; i < filters.Count; i++)
        {
            foreach (var seat in filters[i].GetComponent<Table>().seats)
            {
                seat.GetComponent<TableSeat>().SetSprite();
            }
        }
    }
    public void SetTables(bool customer2Table = true, bool setSeats = false)
    {
        var filters = tables.FindAll(x => x.GetComponent<Table>().IsUnlock);
        for (int i = 0; i < filters.Count; i++)
        {
            filters[i].GetComponent<Table>().SetSprite(i);
            if (setSeats)
            {
                filters[i].GetComponent<Table>().SetSeats();
            }
        }
        if (customer2Table)
        {
            CustomerManager.Instance.WaitCustomerToTable();
        }
    }
    public void SetSeats(int tableIndex)
    {
        tables[tableIndex].GetComponent<Table>().SetSeats();
    }

    public void SetOperations()
    {
        var filters = operations.FindAll(operation => operation.GetComponent<Operation>().IsUnlock);
        for (int i = 0; i < filters.Count; i++)
        {
            filters[i].GetComponent<Operation>().SetSprite(i);
        }
    }

    public void SetHighestPizzaScore(int score)
    {
        var model = GetModel<GameModel>();
        if (score > model.HighestPizzaScore)
        {
            model.HighestPizzaScore.Value = score; 
        }
    }

    public int GetHighestPizzaScore()
    {
        return GetModel<GameModel>().HighestPizzaScore.Value;
    }

    public bool ReSetADTime()
    {
        var model = GetModel<GameModel>();
        long nowTime = DateTime.Now.Ticks;
        if (nowTime/10000000 >= model.ADTime.Value)
        {
            model.ADTime.Value = nowTime / 10000000 + (int)ConfigLoader.GetConfig<ConstConfig>(32).Value;
            return true;
        }
        return false;
    }

    public void AddMoney(int i) => GetModel<GameModel>().Money.Value += i;
    public void AddScore(int i) => GetModel<GameModel>().Score.Value += i;
    public void AddFishingLevel(int i) => GetModel<FishingModel>().FishingLevel.Value += i;
    public void AddFishingExp(int i) => GetModel<FishingModel>().FishingCurExp.Value += i;
    public void AddFishingBoost(int i) => GetModel<FishingModel>().BoostTicket.Value += i;

    public void Fishing(UnityAction onComplete)
    {
        fisherMan.GetComponent<FisherMan>().SetAnimation(AnimationType.Trigger);
        StartCoroutine(GetModel<FishingModel>().Fishing(() =>
        {
            onComplete?.Invoke();
            fisherMan.GetComponent<FisherMan>().SetAnimation(AnimationType.Idle);
        }));
    }

    public void ShowFailTip(FailTip tip)
    {
        string tips = string.Empty;
        if (tip == FailTip.MoneyNotEnough) tips = LocalizationManager.Instance.Get(6011);
        else if (tip == FailTip.ScoreNotEnough) tips = LocalizationManager.Instance.Get(6012);
        else if (tip == FailTip.ConditionNotComplete) tips = LocalizationManager.Instance.Get(6013);
        else if (tip == FailTip.LevelNotEnough) tips = LocalizationManager.Instance.Get(6015);

        TipsManager.instance.ShowTip(tips);
    }

    /// <summary>
    /// 记录UI位置信息
    /// </summary>
    /// <param name="uigroup">EM_UIGroup类</param>
    /// <param name="pos">移动后的坐标</param>
    public void SetUIPos(EM_UIGroup uigroup, Vector2 pos)
    {
        var model = GetModel<GameModel>();
        if (model.dicPanelPos.ContainsKey(((int)uigroup).ToString()))
        {
            model.dicPanelPos[((int)uigroup).ToString()] = pos;
        }
        else
        {
            model.dicPanelPos.Add(((int)uigroup).ToString(), pos);
        }
        ES3.Save<Dictionary<string, Vector2>>("dicPanelPos", model.dicPanelPos);
    }
    /// <summary>
    /// 获取上次UI位置信息
    /// </summary>
    /// <returns>没找到UI位置信息则返回（0,0）</returns>
    public Vector2 GetUIPos(EM_UIGroup uigroup)
    {
        var model = GetModel<GameModel>();
        if (model.dicPanelPos.ContainsKey(((int)uigroup).ToString()))
        {
            return model.dicPanelPos[((int)uigroup).ToString()];
        }
        return Vector2.zero;
    }
    /// <summary>
    /// 设置BGM层级
    /// </summary>
    public void SetBGMLoopType(int loopType)
    {
        var model = GetModel<GameModel>();
        model.SetBGMLoopType(loopType);
    }
    /// <summary>
    /// 获取BGM层级
    /// </summary>
    public int GetBGMLoopType()
    {
        var model = GetModel<GameModel>();
        return model.nBGMLoopType.Value;
    }
    public void SetBGMIndex(int index) => GetModel<GameModel>().nBGMPlayIndex.Value = index;
   /// <summary>
   /// 设置屏幕缩放
   /// </summary>
    public void SetScreenScale(int index)
    {
        mainCamera.SetActive(index == 1);
        middleCamera.SetActive(index == 2);
        IsScaleSmall = index==2;
    }

    public bool IsScaleSmall;

    //判断鼠标选中物体是否是UI
    public bool IsUIOverlay()
    {
        var eventSystem = UnityEngine.EventSystems.EventSystem.current;
        if (eventSystem != null && eventSystem.IsPointerOverGameObject())
        {
            return true;
        }
        return false;
    }
}
