/*
 * Runs a pizza drop-and-merge mini game inside a UI panel. Start loads the level, drop-wave and
 * weight tables, resets the round with init and makes the first waiting pizza; GenerateNextPizza
 * picks the next pizza's level by wave and weight and parks it at DefaultPos, and SpawnPizza
 * instantiates that same level in the play area. AddPizzaIndex, AddPizzaCount and AddScore advance
 * the wave, the finished-pizza count and the score, and reaching score thresholds advances reward
 * tiers and enables the reward button. Collecting the reward credits money and boost time to the
 * game model, saves the best score and restarts the round.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class PizzaGameManager : UIPanel
{
    /// <summary>
    /// Singleton handle set by the first instance's Awake; later instances destroy their own
    /// object.
    /// </summary>
    public static PizzaGameManager instance;
    [SerializeField] private AudioSource auDropDollision;
    [SerializeField] private AudioSource auMerge;
    [SerializeField] private Button close;
    [SerializeField] private Button btnRestart;
    [SerializeField] private Button btnGetReward;

    /// <summary>
    /// Indexed by the Level column of the chosen weight row, so each level used there needs a
    /// prefab at that index.
    /// </summary>
    public GameObject[] PizzaPrefabs;
    public Transform DragArea;      // 拖拽区域
    public Transform DefaultPos;    // 默认位置（DragArea下的子节点）

    [SerializeField] private int score = 0;      // 分数
    [SerializeField] private int nextPizzaLevel; // 下一个预设体索引
    [SerializeField] private TextMeshProUGUI txtScore; //最高披萨分数

    [SerializeField] private TextMeshProUGUI txtCurScore; //当前得分
    [SerializeField] private TextMeshProUGUI txtCurPizza; //当前制作的披萨数量
    [SerializeField] private TextMeshProUGUI txtTargetScore; //下一个目标得分
    [SerializeField] private TextMeshProUGUI txtScoreRewardGold;//积分奖励的金币
    [SerializeField] private TextMeshProUGUI txtScoreRewardTime;//积分奖励的加速
    [SerializeField] private TextMeshProUGUI txtPizzaRewardGold;//当前披萨数量奖励的金币
    [SerializeField] private TextMeshProUGUI txtPizzaRewardTime;//当前披萨数量奖励的加速
    [SerializeField] private Button descBtn;//游戏说明按钮
    [SerializeField] private Button descCloseBtn;//游戏说明关闭按钮
    [SerializeField] private Transform descPanel;//游戏说明面板
    public PizzaGetReward pizzaRewardFrame;

    //当前制作的披萨数量
    public int BigPizzaNum = 0;
    //当前关卡
    public int CurLevel;
    /// <summary>
    /// Indexed by CurLevel - 1 for the per-level score table; reward and threshold strings are
    /// always read from row 1.
    /// </summary>
    private List<BigPizzaLevelConfig> levelConfig;
    
    //当前个波次的下落随机组
    private List<BigPizzaDropConfig> lstDropConfig;
    //当前波次的权重数据
    private List<BigPizzaDropGroupConfig> lstDropGroupConfig;
    // 游戏是否结束
    public bool isGameOver { get; private set; } = false;
    // 披萨生成波数
    public int CurPizzaIndex { get; private set; }
    
    //分数需求
    private int nScoreLevel;
    //披萨数量奖励
    private List<int> lstPizzaReward;
    //每个披萨掉落的分数
    private Dictionary<int, int> dicEveryScore = new Dictionary<int, int>();
    //分数需求
    private List<int> lstNeedScore = new List<int>();
    /// <summary>
    /// Only SpawnPizza adds to this list; nothing here removes from it.
    /// </summary>
    private List<Pizza> activePizzas = new List<Pizza>();
    [HideInInspector] public Pizza CurPizza;


    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        CurLevel = 1;
        close.onClick.AddListener(() =>
        {
            UIManager.Instance.LittleGameBigPizza.SetActive(false);
        });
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
        btnRestart.onClick.AddListener(RestartGame);
        btnGetReward.onClick.AddListener(OnGetRewardClick);
    }

    /// <summary>
    /// Tables must load before init, which reads levelConfig and lstNeedScore, and CurPizzaIndex
    /// must be 1 before the first GenerateNextPizza looks up its wave.
    /// </summary>
    void Start()
    {
        base.Start();
        levelConfig = ConfigLoader.GetConfigsList<BigPizzaLevelConfig>();
        lstDropConfig = ConfigLoader.GetConfigsList<BigPizzaDropConfig>();
        lstDropGroupConfig = ConfigLoader.GetConfigsList<BigPizzaDropGroupConfig>();
        // Two numbers per finished pizza: gold, and boost time, which OnGetRewardClick multiplies
        // by 60 before adding it.
        lstPizzaReward = Util.ParseStringToIntList(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).PizzaReward);
        string strScore = ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).NeedScore;
        // Score thresholds separated by '|', matched by position to the tiers in Reward.
        lstNeedScore = Util.ParseStringToIntList(strScore, '|');
        pizzaRewardFrame.transform.SetActive(false);
        init();
        CurPizzaIndex = 1;
        GenerateNextPizza();
        SetSoundVolum();
    }

    /// <summary>
    /// Resets round state and labels but not score or CurPizzaIndex, which RestartGame resets
    /// first; the reward button stays disabled until AddScore reaches a tier, and the tier-0 reward
    /// is shown up front.
    /// </summary>
    public void init()
    {
        isGameOver = false;
        nScoreLevel = 0;
        BigPizzaNum = 0;
        btnGetReward.interactable = false;
        dicEveryScore = Util.ParseStringToIntIntDictionary(levelConfig[CurLevel - 1].EveryScore);
        txtCurPizza.text = LocalizationManager.Instance.Get(8006, txtCurPizza, 0.ToString()) + 0;
        txtCurScore.text = LocalizationManager.Instance.Get(8001, txtCurScore);
        // Reward holds one entry per tier separated by '|', each parsed into gold and boost time.
        List<int> lstReward = Util.ParseStringToIntList(Util.ParseStringToStringList(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).Reward, '|')[nScoreLevel]);
        txtScoreRewardGold.text = lstReward[0].ToString();
        txtScoreRewardTime.text = string.Format(LocalizationManager.Instance.Get(57, txtScoreRewardTime, null, lstReward[1].ToString()), lstReward[1]);
        txtScore.text = GameManager.Instance.GetHighestPizzaScore().ToString();
        txtTargetScore.text =
            LocalizationManager.Instance.Get(8004, txtTargetScore, lstNeedScore[0].ToString())  +
            lstNeedScore[0];
        txtPizzaRewardGold.text = 0.ToString();
        txtPizzaRewardTime.text = string.Format(LocalizationManager.Instance.Get(57, txtPizzaRewardTime, null, 0.ToString()), 0);
    }
    
    //增加披萨波数
    public void AddPizzaIndex()
    {
        CurPizzaIndex++;
    }

    //增减当前制作的披萨数量
    public void AddPizzaCount()
    {
        BigPizzaNum += 1;
        txtCurPizza.text = LocalizationManager.Instance.Get(8006, txtCurPizza, BigPizzaNum.ToString()) + BigPizzaNum;
        int numGold = lstPizzaReward[0] * BigPizzaNum;
        int numTime = lstPizzaReward[1] * BigPizzaNum;
        txtPizzaRewardGold.text = numGold.ToString();
        txtPizzaRewardTime.text = string.Format(LocalizationManager.Instance.Get(57, txtPizzaRewardTime, null, numTime.ToString()), numTime);
    }

    //增加分数
    public void AddScore(int level)
    {
        score += dicEveryScore[level];
        txtCurPizza.text = LocalizationManager.Instance.Get(8006, txtCurPizza, BigPizzaNum.ToString()) + BigPizzaNum;
        txtCurScore.text = LocalizationManager.Instance.Get(8001, txtCurScore, score.ToString()) + score;
        // Scanning starts at the current tier and stops at the first reached threshold, so one
        // call advances at most one tier even if the score passed several, and the last threshold
        // never advances one. With thresholds 100,300,600 and score jumping from 0 to 350, one
        // call moves nScoreLevel to 1 and the next call to 2.
        for(int i = 0; i < lstNeedScore.Count; i++)
        {
            if (i < nScoreLevel)
                continue;
            if(score >= lstNeedScore[i] && i < lstNeedScore.Count - 1)
            {
                List<string> strReward = Util.ParseStringToStringList(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).Reward, '|');
                txtTargetScore.text =
                    LocalizationManager.Instance.Get(8004, txtTargetScore, lstNeedScore[i].ToString()) +
                    lstNeedScore[i];
                // nScoreLevel is read before it is raised, so with ascending thresholds the tier
                // just reached shows its own reward.
                List<int> lstReward = Util.ParseStringToIntList(strReward[nScoreLevel]);
                txtScoreRewardGold.text = lstReward[0].ToString();
                txtScoreRewardTime.text = string.Format(LocalizationManager.Instance.Get(57, txtScoreRewardTime, null, lstReward[1].ToString()), lstReward[1]);
                nScoreLevel += 1;
                btnGetReward.interactable = true;
                break;
            }
        }
        // Reports the running score on every call, whether or not a tier was reached.
        this.GetModel<SteamAchievementModel>().LittleGamePizzaScore(score);
    }

    // 生成下一个预设体
    public void GenerateNextPizza()
    {
        if (isGameOver) return;

        BigPizzaDropConfig config = null;
        // Wave holds an inclusive min,max range; the first row whose range contains CurPizzaIndex
        // wins, and its DropGroupID is dereferenced below, so every wave reached needs a row.
        for (int i = 0; i < lstDropConfig.Count; i++)
        {
            int nMin = Util.ParseStringToIntList(lstDropConfig[i].Wave)[0];
            int nMax = Util.ParseStringToIntList(lstDropConfig[i].Wave)[1];
            if (CurPizzaIndex >= nMin && CurPizzaIndex <= nMax)
            {
                config = lstDropConfig[i];
                break;
            }
        }
        Util.Check(config != null, "配置错误,表格BigPizzaDropConfig,关卡:" + CurLevel + "没有找到第" + CurPizzaIndex + "波的数据");

        List<BigPizzaDropGroupConfig> lstConfig = new List<BigPizzaDropGroupConfig>();
        foreach (BigPizzaDropGroupConfig item in lstDropGroupConfig)
        {
            if(item.GroupID == config.DropGroupID)
            {
                lstConfig.Add(item);
            }
        }

        // The roll runs from 0 to the total minus 1. With weights 3,0,5 the total is 8; a roll of
        // 4 skips the 3 (leaving 1), skips the 0, and picks the third row since 5 > 1.
        int nowWight = 0;
        List<int> allWight = new List<int>();
        for (int i = 0; i < lstConfig.Count; i++)
        {
            nowWight += lstConfig[i].Weight;
            allWight.Add(lstConfig[i].Weight);
        }
        int tempWight = UnityEngine.Random.Range(0, nowWight);
        // Counts skipped rows, so it indexes lstConfig; this holds because allWight was filled in
        // the same order.
        int nFiveExceptionFlag = 0;
        BigPizzaDropGroupConfig settleConfig = null;
        foreach (int v in allWight)
        {
            // A remaining roll equal to a weight moves on, so each entry gets exactly its weight
            // of rolls and an entry of weight 0 is never chosen.
            if (v <= tempWight)
            {
                nFiveExceptionFlag++;
                tempWight -= v;
                continue;
            }
            settleConfig = lstConfig[nFiveExceptionFlag];
            break;
        }
        Util.Check(settleConfig != null, "权重配置表错误");
        nextPizzaLevel = settleConfig.Level;


        // The waiting pizza floats at DefaultPos: zero gravity and a trigger collider keep it from
        // falling or pushing others, merging is off, and it grows from zero scale over ConstConfig
        // 41's value in seconds.
        GameObject newPizza = Instantiate(PizzaPrefabs[nextPizzaLevel], DefaultPos);
        newPizza.transform.SetParent(DefaultPos);
        newPizza.transform.localPosition = Vector2.zero;
        newPizza.GetComponent<Rigidbody2D>().gravityScale = 0;
        newPizza.GetComponent<CircleCollider2D>().isTrigger = true;
        var pizzaComponent = newPizza.GetComponent<Pizza>();
        CurPizza = pizzaComponent;
        pizzaComponent.isCanDrag = true;
        pizzaComponent.canMerge = false;
        pizzaComponent.transform.localScale = Vector2.zero;
        pizzaComponent.transform.DOScale(Vector2.one, ConfigLoader.GetConfig<ConstConfig>(41).Value);
    }


    // 生成新预设体
    public void SpawnPizza(Vector2 position)
    {
        // Uses nextPizzaLevel from the last GenerateNextPizza, so it must run before the next one
        // is generated.
        GameObject newPizza = Instantiate(PizzaPrefabs[nextPizzaLevel], position, Quaternion.identity, DragArea);
        activePizzas.Add(newPizza.GetComponent<Pizza>());
        // 检查游戏是否结束
        if (activePizzas.Count > 15)
        {
            CheckGameOver();
        }
    }

    // 检查游戏是否结束
    void CheckGameOver()
    {
        foreach (Pizza pizza in activePizzas)
        {
            if (pizza.transform.position.y > DragArea.position.y + 200)
            {
                return;
            }
        }
    }

    // 游戏结束
    public void GameOver(bool isShowTip)
    {
        // Runs once per round: isGameOver blocks repeats and stops GenerateNextPizza until init
        // clears it, and only with isShowTip is the tip shown and the high score saved.
        if (!isGameOver)
        {
            isGameOver = true;
            Destroy(CurPizza.gameObject);
            if (isShowTip)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8010), transform);
                GameManager.Instance.SetHighestPizzaScore(score);
            }
        }
    }

    // 重新开始游戏
    private void RestartGame()
    {
        // 重置游戏状态
        score = 0;
        // score and CurPizzaIndex are reset before init, which refreshes labels and clears
        // isGameOver; the old pizzas are removed before GenerateNextPizza adds the new waiting
        // one.
        CurPizzaIndex = 1;
        init();
        // Every pizza of the round lies under DefaultPos: the waiting, dropped and merged ones.
        // Each is hidden at once, so one over the line cannot end the new round before it is gone.
        foreach (Transform child in DefaultPos)
        {
            child.gameObject.SetActive(false);
            GameObject.Destroy(child.gameObject);
        }

        GenerateNextPizza();
    }

    private void OnGetRewardClick()
    {
        // Pays the last tier reached, or nothing if none, plus the per-pizza reward. E.g. tier
        // reward 50,2 with PizzaReward 10,1 and 3 pizzas gives 80 gold and 5 time, added as 300
        // boost time.
        List<string> strReward = Util.ParseStringToStringList(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).Reward, '|');
        string strNowReward = "0,0";
        if (nScoreLevel > 0)
            strNowReward = strReward[nScoreLevel - 1];
        List<int> lstReward = Util.ParseStringToIntList(strNowReward);
        int nGold = lstReward[0] + lstPizzaReward[0] * BigPizzaNum;
        int nTime = lstReward[1] + lstPizzaReward[1] * BigPizzaNum;
        pizzaRewardFrame.transform.SetActive(true);
        pizzaRewardFrame.SetInfo(nGold, nTime);
        if(nGold > 0)
        {
            this.GetModel<GameModel>().Money.Value += nGold;
        }
        if (nTime > 0)
        {
            int nValue = nTime * 60;
            this.GetModel<GameModel>().BoostTime.Value += nValue;
        }
        // The best score is saved and the round restarted, which also disables the button again
        // through init.
        GameManager.Instance.SetHighestPizzaScore(score);
        RestartGame();
    }
    
    /// <summary>
    /// Copies the model's volume once; call again after the volume changes.
    /// </summary>
    public void SetSoundVolum()
    {
        auDropDollision.volume = this.GetModel<GameModel>().AudioVolume;
        auMerge.volume = this.GetModel<GameModel>().AudioVolume;
    }

    /// <summary>
    /// 播放掉落地面音效
    /// </summary>
    public void PlayDropFloorSound()
    {
        auDropDollision.Play();
    }

    /// <summary>
    /// 播放合成音效
    /// </summary>
    public void PlayMergeSound()
    {
        auMerge.Play();
    }
}

/// <summary>
/// Reward popup that OnGetRewardClick shows and fills; its close button only hides it.
/// </summary>
public class PizzaGetReward : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtGold;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private Button close;
    private void Awake()
    {
        close.onClick.AddListener(() =>
        {
            transform.SetActive(false);
        });
    }

    public void SetInfo(int gold, int time)
    {
        txtGold.text = gold.ToString();
        txtTime.text = string.Format(LocalizationManager.Instance.Get(57, txtTime, null, time.ToString()), time);
    }
}
