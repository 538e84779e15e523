/*
 * Runs a fruit-machine mini-game panel: the player buys points with coins, spreads bets over fruit
 * selectors, and starts a marquee that steps a highlight around a ring of fruit items until it
 * stops on a target picked by the model. The type of the stop chooses a skill from the model's
 * config: extra repeat spins, a train that also scores the items behind the head, a random
 * multiplier, or an upgrade from a small fruit to its large one. CalculateScore turns the bets on
 * the hit items into a pending win held in _curScore. A second press of start banks that win into
 * FruitTotalScore, up to the model's MaxScore, while exchange-back and reward claims turn scores
 * into Money. Bound model values refresh the texts through registered callbacks, and
 * _isRunningMarquee, set through SetInteractable, blocks new starts and input while a spin runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every serialized reference is dereferenced in Awake or OnEnable, so a field left unassigned in
/// the editor throws a NullReferenceException when the panel first wakes.
/// </summary>
public class FruitPanel : UIPanel
{
    [SerializeField]
    private Button startBtn;       //开始按钮

    [SerializeField]
    private Button cancelBtn;      //退回按钮

    [SerializeField]
    private Button closeBtn;       //关闭按钮

    [SerializeField]
    private Button descBtn;        //说明按钮

    [SerializeField]
    private Button descCloseBtn;   //关闭按钮

    [SerializeField]
    private Transform descPanel;

    [SerializeField]
    private Transform fruitItemParent;  //物体父物体

    [SerializeField]
    private Transform fruitSelectParent;  //选择物体父物体

    [SerializeField]
    private Transform fruitSelectBtnParent; //选择按钮父物体

    [SerializeField]
    private TextMeshProUGUI curScoreTxt;    //当前分数

    [SerializeField]
    private TextMeshProUGUI totalScoreTxt;  //水果积分

    [SerializeField]
    private TextMeshProUGUI itemCountTxt;   //积分数目

    [SerializeField]
    private Toggle exchange1Btn;   //1倍积分兑换

    [SerializeField]
    private Toggle exchange10Btn;  //10倍积分兑换

    [SerializeField]
    private Toggle exchange30Btn;  //30倍积分兑换

    [SerializeField]
    private Toggle exchange50Btn;  //50倍积分兑换

    [SerializeField]
    private Toggle exchange100Btn;  //100倍积分兑换

    [SerializeField]
    private TextMeshProUGUI exchangeGoldTxt;      //兑换金币数

    [SerializeField]
    private TextMeshProUGUI exchangeScoreTxt;     //兑换积分

    [SerializeField]
    private Button exchangeBtn;    //兑换按钮

    [SerializeField]
    private Button backExchangeBtn; //返币按钮

    [SerializeField]
    private TextMeshProUGUI currentScoreTxt;       //当前分数

    [SerializeField]
    private TextMeshProUGUI targetScoreTxt;       //目标分数

    [SerializeField]
    private TextMeshProUGUI rewardCoinTxt;        //奖励金币数量

    [SerializeField]
    private TextMeshProUGUI rewardTimeTxt;        //奖励时间

    [SerializeField]
    private Button getRewardBtn;   //领取奖励

    [SerializeField]
    private FruitGetReward fruitGetReward; //领取奖励

    [SerializeField]
    private Animator lightAnimator;         //灯光动画

    [SerializeField]
    private GameObject lightSlowAnimator;   //灯光慢动画

    [SerializeField]
    private GameObject noLight;             //无灯光

    [SerializeField]
    private Animator zhaocaimaoAnimator;    //招财猫动画

    /// <summary>
    /// Written only by SetInteractable. It is true from the start of a RunMarquee until its effects
    /// finish, and OnClickStart and RunMarquee both return early while it is set.
    /// </summary>
    private bool _isRunningMarquee = false;                 //是否正在运行跑马灯
    private FruitScoreConfig _scoreConfig;                  //当前积分兑换配置
    /// <summary>
    /// This list runs parallel to _rewardList: entry i of the need scores pairs with row i of the
    /// rewards, where column 0 is the coin amount and column 1 is the time.
    /// </summary>
    private List<int> _needScoreList;                       //需要分数列表
    private List<List<string>> _rewardList;                 //奖励列表
    private List<FruitItem> _fruitItems = new List<FruitItem>(); //水果物体位置列表

    /// <summary>
    /// Keyed by the first type in each selector's list. A selector can cover several types, so
    /// _selectCounts may hold more keys than this dictionary.
    /// </summary>
    private Dictionary<FruitType, FruitSelect> _fruitSelectDict = new Dictionary<FruitType, FruitSelect>();  //水果选择物体字典
    /// <summary>
    /// Kept between spins on purpose: when the player starts without touching a selector, these
    /// counts from the previous round are replayed and charged again.
    /// </summary>
    private Dictionary<FruitType, int> _selectCounts = new Dictionary<FruitType, int>();                    //水果类型选择次数

    private int _rewardCoin;                                 //奖励金币
    private int _rewardTime;                                 //奖励加成时间
    /// <summary>
    /// A value of 0 means no multiplier. The Ratio skill sets it, and CalculateScore applies it and
    /// then sets it back to 0.
    /// </summary>
    private float _scoreMultiplier;                          //分数乘积
    /// <summary>
    /// Pending win of the current round. Only a start press (which banks it), an exchange-back, or
    /// a reward claim moves it elsewhere.
    /// </summary>
    private int _curScore;                                   //当前旋转的分数
    /// <summary>
    /// Items stopped on during the current round. They stay lit during later repeat spins and
    /// decide the flag passed to each selector on reset, and they are cleared when the round resets
    /// or a repeat run ends.
    /// </summary>
    private List<FruitItem> _lastTargetItems = new List<FruitItem>(); //最终停止的位置
    private bool _isRoundSkill;                              //是否是轮次技能
    private int _repeatCount;                                //重复执行次数
    private bool _canShowSkillEff;                           //能播放技能特效
    private List<FruitItem> _trainItems = new List<FruitItem>(); //火车车厢列表
    private FruitModel _fruitModel;                          //水果数据模型
    /// <summary>
    /// True once the player has changed a selector since the last start. OnClickStart does not
    /// charge these hand-set counts again, while the replay path deducts its total, and cancel and
    /// destroy refund counts only while this is set.
    /// </summary>
    private bool _clickFruitSelect;                          //点击过水果
    /// <summary>
    /// Lets the first selector press of a round clear the counts left over from the last round, so
    /// new bets do not stack on old ones.
    /// </summary>
    private bool _beforeClickFruitSelect;                    //点击之前按周水果

    private GameObject _coinEffect;                          //金币特效物体
    private bool _triggerSmall2Big;                          //触发小猫变大猫 
    private int _currentNeedScore;                           //当前需要分数
    private Tweener _tweener;                                //分数变化动画

    /// <summary>
    /// The slow phase lerps from 0.05 s to 0.2 s per step, and the pause after the stop is 3 × 0.2
    /// = 0.6 s.
    /// </summary>
    private readonly float _initialInterval = 0.05f; // 初始间隔时间（快）
    private readonly float _finalInterval = 0.2f;   // 最终间隔时间（慢）

    private void Awake()
    {
        // Listeners are added once here. Because Awake runs a single time per instance, hiding and
        // showing the panel again does not add duplicate handlers.
        closeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            Hide();
        });

        startBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.FruitStart);
            OnClickStart();
        });

        cancelBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            OnClickCancel();
        });

        descCloseBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            descPanel.SetActive(false);
        });

        descPanel.SetActive(false);
        descBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            descPanel.SetActive(true);
        });

        // Each toggle reacts only when it turns on; turning it off is ignored, so with a toggle
        // group only the newly chosen ratio loads its config.
        exchange1Btn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                OnClickExchangeRatioBtn(1);
            }
        });

        exchange10Btn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                OnClickExchangeRatioBtn(10);
            }
        });

        exchange30Btn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                OnClickExchangeRatioBtn(30);
            }
        });

        exchange50Btn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                OnClickExchangeRatioBtn(50);
            }
        });

        exchange100Btn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                OnClickExchangeRatioBtn(100);
            }
        });

        exchangeBtn.onClick.AddListener(OnClickExchangeBtn);

        backExchangeBtn.onClick.AddListener(OnClickBackExchangeBtn);

        getRewardBtn.onClick.AddListener(OnClickGetRewardBtn);

        // Child order under fruitItemParent is the ring order the marquee walks, and every index
        // in the highlight math refers to it. Children without a FruitItem are skipped.
        foreach (Transform item in fruitItemParent)
        {
            var fruitItem = item.GetComponent<FruitItem>();
            if (fruitItem)
            {
                _fruitItems.Add(fruitItem);
            }
        }

        // Each child here must carry a FruitSelect, because the result is used without a check.
        // Dictionary.Add throws if two selectors share the same first type.
        foreach (Transform item in fruitSelectParent)
        {
            var fruitSelect = item.GetComponent<FruitSelect>();
            fruitSelect.Init(OnClickSelectFruit, OnBeforeClickSelectFruit);
            _fruitSelectDict.Add(fruitSelect.types[0], fruitSelect);
        }

        // Both reward strings come from the row with id 1 of the reward config, so one table of
        // tiers serves the whole panel.
        string needScoreTxt = ConfigLoader.GetConfig<FruitRewardConfig>(1).NeedScore;
        _needScoreList = Util.ParseStringToIntList(needScoreTxt, Util.splitStrs[1]);

        string rewardTxt = ConfigLoader.GetConfig<FruitRewardConfig>(1).Reward;
        _rewardList = Util.ParseStringToStringArray(rewardTxt);

        _fruitModel = this.GetModel<FruitModel>();
        // RegisterWithInitValue runs the callback once right away with the current value and again
        // on every change. The registration is removed when this GameObject is destroyed.
        _fruitModel.FruitTotalScore.RegisterWithInitValue(val =>
        {
            totalScoreTxt.text = _fruitModel.GetColorScoreStr(val, 6);
        }).UnRegisterWhenGameObjectDestroyed(this);

        _fruitModel.CurrentFruitScore.RegisterWithInitValue(val =>
        {
            currentScoreTxt.text = LocalizationManager.Instance.Get(8001,currentScoreTxt, val.ToString())+ val.ToString();

            // Chooses the last tier whose need is at or below val. With needs [100, 300, 600] and
            // val 350, the loop ends on index 1, giving a need of 300, and the claim button turns
            // on. With val 50 it stays on tier 0 with a need of 100, and the button stays off.
            _currentNeedScore = _needScoreList[0];
            var rewardCoin = _rewardList[0][0];
            var rewardTime = _rewardList[0][1];
            for (int i = 0; i < _needScoreList.Count; i++)
            {
                if (val >= _needScoreList[i])
                {
                    _currentNeedScore = _needScoreList[i];
                    rewardCoin = _rewardList[i][0];
                    rewardTime = _rewardList[i][1];
                }
            }

            targetScoreTxt.text = LocalizationManager.Instance.Get(8004,targetScoreTxt,_currentNeedScore.ToString()) + _currentNeedScore.ToString();

            rewardCoinTxt.text = rewardCoin;

            rewardTimeTxt.text = string.Format(LocalizationManager.Instance.Get(57,rewardTimeTxt,null,rewardTime), rewardTime);
            // int.Parse throws if a reward cell is not an integer. _rewardCoin and _rewardTime are
            // what OnClickGetRewardBtn pays out.
            _rewardCoin = int.Parse(rewardCoin);
            _rewardTime = int.Parse(rewardTime);

            getRewardBtn.interactable = val >= _currentNeedScore;

        }).UnRegisterWhenGameObjectDestroyed(this);

        // LastScore is the model's copy of the pending win. Each change redraws the current-score
        // text and is passed to the model's InitConfig.
        _fruitModel.LastScore.RegisterWithInitValue(score =>
        {
            UpdateCurScoreTxt(score);
            _fruitModel.InitConfig(score);
        }).UnRegisterWhenGameObjectDestroyed(this);

        fruitGetReward.transform.SetActive(false);

        // Init runs after the LastScore registration, so its UpdateScore(0) sets the model's last
        // score to 0 and the text follows through the callback.
        Init();
    }

    private void OnEnable()
    {
        // Each time the panel is shown, it starts again in the idle state: slow light on, fast
        // light and dark overlay off, cat animation frozen, and any leftover coin particles
        // stopped.
        lightAnimator.transform.SetActive(false);
        lightSlowAnimator.SetActive(true);
        noLight.SetActive(false);
        zhaocaimaoAnimator.enabled = false;
        if (_coinEffect)
        {
            _coinEffect.GetComponent<ParticleSystem>().Stop();
        }
    }

    /// <summary>
    /// A hand-set bet still on the board is refunded into FruitTotalScore when the panel is
    /// destroyed. Counts left shown after a spin were spent and are not.
    /// </summary>
    private void OnDestroy()
    {
        int unOpenFruit = 0;
        foreach (var item in _fruitSelectDict)
        {
            unOpenFruit += item.Value.Count;
        }

        if (_clickFruitSelect)
        {
            _fruitModel.FruitTotalScore.Value += unOpenFruit;
        }
    }

    private void UpdateCurScoreTxt(int score)
    {
        curScoreTxt.text = _fruitModel.GetColorScoreStr(score, 6);
    }

    private void Init()
    {
        // Loading the ratio-1 config here makes sure _scoreConfig is set before either exchange
        // button can be pressed.
        OnClickExchangeRatioBtn(1);
        UpdateScore(0);
    }

    /// <summary>
    /// 开始
    /// </summary>
    private void OnClickStart()
    {
        // Start has two roles. With a pending win it only banks the win; otherwise it places the
        // bets and spins.
        if (_isRunningMarquee)
        {
            return;
        }
        
        // Banks as much as fits under MaxScore. With MaxScore 999, a total of 990 and a pending
        // 20, freeScore is 9: the total becomes 999 and 11 stays pending. When freeScore is 0,
        // nothing moves and a tip is shown.
        if(_curScore != 0)
        {
            int freeScore = _fruitModel.MaxScore - (int)_fruitModel.FruitTotalScore;

            _fruitModel.FruitTotalScore.Value += freeScore > _curScore ? _curScore : freeScore;

            _curScore = freeScore > _curScore ? 0 : _curScore - freeScore;

            if (freeScore == 0)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8108, null, null, null), true);
            }

            // When the player did not touch the selectors, the displayed counts are cleared.
            // _selectCounts still keeps them, so the next start can replay them.
            if (!_clickFruitSelect)
            {
                foreach (var item in _fruitSelectDict)
                {
                    item.Value.SetCount(0);
                }
            }
            
            // setLastScore is false, so the model's LastScore is left as it was and only the text
            // is redrawn directly.
            UpdateScore(_curScore, false);
            UpdateCurScoreTxt(_curScore);

            return;
        }

        lightSlowAnimator.SetActive(false);
        noLight.SetActive(true);

        // Hand-set bets: _selectCounts is rebuilt from selectors with a positive count, one entry
        // for every type a selector covers. These counts are not charged here.
        if (_clickFruitSelect)
        {
            _selectCounts.Clear();
            foreach (var item in _fruitSelectDict)
            {
                if (item.Value.Count > 0)
                {
                    foreach (var type in item.Value.types)
                    {
                        _selectCounts.Add(type, item.Value.Count);
                    }
                }
            }
        }
        else
        {
            // Replay: the last round's counts are put back on the selectors and their sum is
            // charged. With bets of 3 and 5, 8 points are deducted. If the total is short, a tip
            // is shown and the method returns before the flags are reset.
            int dicTotalCount = 0;
            foreach (var item in _fruitSelectDict)
            {
                _selectCounts.TryGetValue(item.Value.types[0], out int count);
                item.Value.SetCount(count);
                dicTotalCount += count;
            }
            if(_fruitModel.FruitTotalScore.Value >= dicTotalCount)
            {
                _fruitModel.FruitTotalScore.Value -= dicTotalCount;
            }
            else
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8107, null, null, null), true);
                return;
            }

        }
        _clickFruitSelect = false;
        _beforeClickFruitSelect = false;

        // An empty bet set (nothing chosen and nothing to replay) stops here with a tip, before
        // the board is reset or a spin starts.
        if (_selectCounts.Count == 0)
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8106, null, null, null), true);
            return;
        }

        // Resets LastScore to 0 and the count text, so the pending win of the new spin starts from
        // nothing.
        UpdateScore(0);

        // The claim button stays off during the spin; the round reset in CalculateScore checks it
        // again.
        getRewardBtn.interactable = false;

        StartCoroutine(NormalRunMarquee());
    }
    private void OnClickSelectFruit()
    {
        // Callback given to every FruitSelect in Awake. It only marks that the current counts were
        // set by hand.
        _clickFruitSelect = true;
    }

    private void OnClickCancel()
    {
        // A refund happens only while _clickFruitSelect is set. Counts shown for any other reason
        // are just cleared from the board.
        foreach (var item in _fruitSelectDict)
        {
            if (_clickFruitSelect)
            {
                _fruitModel.FruitTotalScore.Value += item.Value.Count;
            }
            item.Value.SetCount(0);
        }
    }

    private void OnBeforeClickSelectFruit()
    {
        // Only the first press since the last start clears the board; later presses in the same
        // round keep adding to the new bets.
        if (!_beforeClickFruitSelect)
        {
            foreach (var item in _fruitSelectDict)
            {
                item.Value.SetCount(0);
            }
        }
        _beforeClickFruitSelect = true;
    }

    /// <summary>
    /// 普通跑马灯
    /// </summary>
    /// <returns></returns>
    private IEnumerator NormalRunMarquee()
    {
        // If the model returns no target, the coroutine ends without scoring and the panel stays
        // interactive.
        var targetItem = GetTargetItem();
        if (targetItem != null)
        {
            // A normal spin may always show skill effects, unless the Small2Big check inside
            // RunMarquee turns this off.
            _canShowSkillEff = true;
            yield return StartCoroutine(RunMarquee(targetItem, FruitSkillType.None));

            // RunMarquee calls TriggerSkill before it returns, so _isRoundSkill is already set
            // here. When a repeat or train run has started, this call does not reset the round,
            // and that run does the reset itself when it ends.
            CalculateScore(targetItem, FruitSkillType.None, !_isRoundSkill);
        }
    }

    private FruitItem GetTargetItem()
    {
        // The choice comes entirely from the model, which gets the current bets and the ring. A
        // null result makes every caller skip its spin.
        var randomFruit = _fruitModel.GetRandomFruit(_selectCounts, _fruitItems);
        if (randomFruit == null)
        {
            Debug.Log("OnClickStart 没有找到目标水果");
            return null;
        }

        Debug.Log($"OnClickStart 随机到类型：{randomFruit.type}  目标水果：{randomFruit.name}", randomFruit);

        return randomFruit;
    }


    /// <summary>
    /// 跑马灯
    /// </summary>
    /// <param name="targetItem">目标水果</param>
    /// <param name="skillType">技能类型</param>
    /// <param name="tailLength">火车长度</param>
    /// <returns></returns>
    private IEnumerator RunMarquee(FruitItem targetItem, FruitSkillType skillType, int tailLength = 0)
    {
        // Guard against overlapping spins: a second RunMarquee started while one is running ends
        // at once, and its caller continues afterward without a spin.
        if (_isRunningMarquee)
        {
            Debug.Log("RunMarquee 不进行 目标水果：" + targetItem.name, targetItem);
            yield break;
        }
        SetInteractable(false);

        Debug.Log($"RunMarquee 目标水果：{targetItem.name}, 火车尾巴长度：{tailLength}", targetItem);

        // 隐藏所有边框
        if (skillType != FruitSkillType.Repeat && skillType != FruitSkillType.Train)
        {
            // Repeat and train spins keep the existing highlights, so earlier stops of the round
            // stay visible.
            foreach (var item in _fruitItems)
            {
                item.ShowHighlight(false);
            }
        }

        // 第一阶段：快速转动（固定间隔）
        int currentIndex = 0;
        // Two full laps at 0.05 s a step. With 24 items that is 48 steps, about 2.4 s. Because the
        // loop takes exactly 2 × Count steps from index 0, it ends back on index 0.
        int fastLoops = 2; // 前2圈快速转动
        for (int i = 0; i < fastLoops * _fruitItems.Count; i++)
        {
            UpdateHighlightWithTail(currentIndex, tailLength, true);

            // 每次只播放一次音效
            if (!AudioManager.Instance.IsPlaying(AudioType.FruitMove) && skillType != FruitSkillType.Train)
            {
                AudioManager.Instance.PlayAudio(AudioType.FruitMove);
            }

            yield return new WaitForSeconds(_initialInterval);

            currentIndex = (currentIndex + 1) % _fruitItems.Count;
        }

        // 第二阶段：慢速转动（渐变间隔）
        int targetIndex = _fruitItems.IndexOf(targetItem);

        // 计算需要到达目标的步数
        int stepsToTarget = 0;
        // Counts forward around the ring. From index 20 to index 3 on a ring of 24 items, that is
        // (24 − 20) + 3 = 7 steps.
        if (currentIndex <= targetIndex)
        {
            stepsToTarget = targetIndex - currentIndex;
        }
        else
        {
            stepsToTarget = (_fruitItems.Count - currentIndex) + targetIndex;
        }

        for (int i = 0; i < stepsToTarget; i++)
        {
            // The light is drawn before the index moves forward, so this loop ends with the item
            // before the target lit; the stop block below lights the target itself.
            UpdateHighlightWithTail(currentIndex, tailLength, false);

            currentIndex = (currentIndex + 1) % _fruitItems.Count;

            float progress = (float)i / stepsToTarget; // 进度从 0 到 1

            // With 10 steps, step 5 has progress 0.5 and an eased value of 0.875, giving 0.05 +
            // 0.15 × 0.875 ≈ 0.181 s. The last step is close to 0.2 s.
            float currentInterval = Mathf.Lerp(_initialInterval, _finalInterval, EaseOutCubic(progress));

            // 每次只播放一次音效
            if (!AudioManager.Instance.IsPlaying(AudioType.FruitMove) && skillType != FruitSkillType.Train)
            {
                AudioManager.Instance.PlayAudio(AudioType.FruitMove);
            }

            yield return new WaitForSeconds(currentInterval);
        }

        // Train stop: all lights are cleared except earlier stops, then the head and the
        // tailLength items behind it (lower indices, wrapping) are lit. On a ring of 24 items with
        // the head at 1 and a tail of 3, indices 1, 0, 23 and 22 light up.
        if (tailLength > 0)
        {
            // 火车模式：显示所有高亮
            foreach (var item in _fruitItems)
            {
                item.ShowHighlight(IsLastTargetItem(item));
            }

            // 设置所有火车车厢高亮
            targetItem.ShowHighlight(true);
            for (int i = 1; i <= tailLength; i++)
            {
                int wrappedIndex = (targetIndex - i + _fruitItems.Count) % _fruitItems.Count;
                _fruitItems[wrappedIndex].ShowHighlight(true);
            }
        }
        else
        {
            // 普通模式：只显示目标高亮
            foreach (var item in _fruitItems)
            {
                item.ShowHighlight(item == targetItem || IsLastTargetItem(item));
            }
        }

        // 停止一会
        yield return new WaitForSeconds(_finalInterval * 3);

        //播放抽中技能特效,停了再播放技能
        if (targetItem.type == FruitType.GoodLuck)
        {
            AudioManager.Instance.PlayAudio(AudioType.FruitLuck);
        }
        else if (targetItem.type == FruitType.BAR)
        {
            AudioManager.Instance.PlayAudio(AudioType.FruitBar);
        }
        else if (targetItem.type == FruitType.MediumBAR || targetItem.type == FruitType.SmallBAR)
        {
            AudioManager.Instance.PlayAudio(AudioType.FruitNormalBar);
        }
        else
        {
            AudioManager.Instance.PlayAudio(AudioType.FruitNormal);
        }

        // The BAR-family light (2 s) and the BAR cat (2.5 s, no coins) start without waiting on
        // them, so the steps below go on at once.
        if (targetItem.type == FruitType.BAR || targetItem.type == FruitType.MediumBAR || targetItem.type == FruitType.SmallBAR)
        {
            if (targetItem.type == FruitType.BAR)
            {
                StartCoroutine(ZhaocaimaoEffectShow(2.5f, false));
            }
            StartCoroutine(LightAnimShow(2f));
        }

        var skillConfig = GetSkillConfig(targetItem);
        if (skillConfig != null)
        {
            // Small2Big shows its effect only when the stop is one of the small fruits.
            if (skillConfig.Type == FruitSkillType.Small2Big)
            {
                _triggerSmall2Big = IsSmallReward(targetItem.type);
                _canShowSkillEff = _triggerSmall2Big;
            }
        }

        if (targetItem.type == FruitType.GoodLuck)
        {
            _canShowSkillEff = true;
        }

        // MultipleShow runs alongside. Only one of light or cat is awaited, and the light wins
        // when both times are positive. _canShowSkillEff is then used up.
        if (skillConfig != null && _canShowSkillEff == true)
        {
            StartCoroutine(MultipleShow(skillConfig));

            if (skillConfig.LightTime > 0)
            {
                yield return StartCoroutine(LightAnimShow(skillConfig.LightTime));
            }
            else if (skillConfig.ZhaocaimaoTime > 0)
            {
                yield return ZhaocaimaoEffectShow(skillConfig.ZhaocaimaoTime, true);
            }

            _canShowSkillEff = false;
        }

        // Input comes back on before TriggerSkill, so a Repeat or Train coroutine started there
        // gets past the running guard at the top of RunMarquee and can spin.
        SetInteractable(true);

        // 触发技能
        if (skillType == FruitSkillType.None || targetItem.type == FruitType.GoodLuck)
        {
            TriggerSkill(targetItem);
        }

        // Train heads and GoodLuck stops are not recorded, so they neither stay lit nor count in
        // the round-reset flag.
        if (skillType == FruitSkillType.None || skillType == FruitSkillType.Repeat)
        {
            if (targetItem.type != FruitType.GoodLuck)
            {
                _lastTargetItems.Add(targetItem);
            }
        }

        if (_repeatCount == 0)
        {
            if (targetItem.type == FruitType.GoodLuck)
            {
                // 隐藏所有边框
                foreach (var item in _fruitItems)
                {
                    item.ShowHighlight(false);
                }
            }
        }
    }

    private IEnumerator LightAnimShow(float time)
    {
        // Swaps the dark overlay for the animated light for the given seconds, then puts the dark
        // overlay back rather than the slow light.
        noLight.SetActive(false);
        lightAnimator.transform.SetActive(true);
        yield return new WaitForSeconds(time);
        noLight.SetActive(true);
        lightAnimator.transform.SetActive(false);
    }


    private IEnumerator ZhaocaimaoEffectShow(float time, bool showCoin)
    {
        if (showCoin)
        {
            // The coin effect is loaded from "Effects/WinFront" and made a child of the panel the
            // first time; after that the same instance is played again.
            if (_coinEffect == null)
            {
                _coinEffect = Instantiate(ResManager.Instance.Load<GameObject>("Effects/WinFront"), transform);
            }
            else
            {
                _coinEffect.GetComponent<ParticleSystem>().Play();
            }
        }
        zhaocaimaoAnimator.enabled = true;
        yield return new WaitForSeconds(time);
        zhaocaimaoAnimator.enabled = false;
    }

    private IEnumerator MultipleShow(FruitSkillConfig config)
    {
        // Only Ratio skills animate here: itemCountTxt cycles 1, 2, 3 every 0.1 s for
        // ZhaocaimaoTime − 0.1 s. A time of 1.0 gives about nine updates. CalculateScore later
        // writes the real multiplier over this text.
        float interval = 0.1f;
        float duration = config.ZhaocaimaoTime - interval;
        if (config.Type == FruitSkillType.Ratio)
        {
            int number = 1;
            while (duration > 0)
            {
                itemCountTxt.text =  _fruitModel.GetColorScoreStr(number,2);

                number += 1;
                if (number > 3)
                {
                    number = 1;
                }
                yield return new WaitForSeconds(interval);
                duration -= interval;
            }
        }
    }

    private void SetInteractable(bool flag)
    {
        // One switch for the running flag and every button and selector. The ratio toggles and the
        // info buttons are not touched.
        _isRunningMarquee = !flag;

        closeBtn.interactable = flag;
        startBtn.interactable = flag;
        cancelBtn.interactable = flag;
        exchangeBtn.interactable = flag;
        backExchangeBtn.interactable = flag;

        foreach (var item in _fruitSelectDict)
        {
            item.Value.SetBtn(flag);
        }
    }

    private bool IsLastTargetItem(FruitItem targetItem)
    {
        // Contains uses reference equality on the FruitItem components, so an item counts only if
        // that exact ring item was recorded.
        return _lastTargetItems.Count > 0 && _lastTargetItems.Contains(targetItem);
    }

    /// <summary>
    /// 更新高亮显示(包含尾巴长度)
    /// </summary>
    private void UpdateHighlightWithTail(int headIndex, int tailLength, bool firstStage)
    {
        // 清除所有高亮
        for (int i = 0; i < _fruitItems.Count; i++)
        {
            // Earlier stops of the round keep their light while the head moves past them.
            if (!IsLastTargetItem(_fruitItems[i]) )
            {
                _fruitItems[i].ShowHighlight(false);
            }
        }

        // 设置车头和车厢高亮
        for (int i = 0; i <= tailLength; i++)
        {
            // Adding Count before the modulo keeps the index non-negative when walking backward
            // from the head.
            int wrappedIndex = (headIndex - i + _fruitItems.Count) % _fruitItems.Count;
            _fruitItems[wrappedIndex].ShowHighlight(true);

            // In the fast phase, each lit item also lights the two items before it, giving a wider
            // streak. With the head at 5 and no tail, items 5, 4 and 3 are lit.
            if (firstStage)
            {
                int y = wrappedIndex - 1 < 0 ? _fruitItems.Count - 1 : wrappedIndex - 1;
                _fruitItems[y].ShowHighlight(true);

                int z = wrappedIndex - 2 < 0 ? _fruitItems.Count - 2 : wrappedIndex - 2;
                _fruitItems[z].ShowHighlight(true);
            }
        }
    }

    // 三次缓出函数 (EaseOutCubic)
    private float EaseOutCubic(float x)
    {
        // Maps 0 → 0, 0.5 → 0.875 and 1 → 1. The value rises early, so the step interval grows
        // quickly and then levels off near its slowest.
        return 1f - Mathf.Pow(1f - x, 3);
    }

    private FruitSkillConfig GetSkillConfig(FruitItem item)
    {
        // GoodLuck uses the luck skill config and every other type uses the general one; either
        // may be null, and the callers check for that.
        if (item.type == FruitType.GoodLuck)
        {
            return _fruitModel.LuckSkillConfig;
        }
        else
        {
            return _fruitModel.FruitSkillConfig;
        }
    }

    /// <summary>
    /// 触发技能
    /// </summary>
    /// <param name="item"></param>
    private void TriggerSkill(FruitItem item)
    {
        var skillConfig = GetSkillConfig(item);
        if (skillConfig == null)
        {
            return;
        }

        Debug.Log($"触发技能：{skillConfig.ID} 类型：{skillConfig.Type}");

        // Repeat reads Value as a spin count. Ratio reads Value as weighted rows and uses the
        // first column of the chosen row as the multiplier. Train hands the config to its own run.
        // Small2Big only works out whether the upgrade applies.
        switch (skillConfig.Type)
        {
            case FruitSkillType.Repeat:
                _repeatCount = int.Parse(skillConfig.Value);
                // When the count is positive, the spin that triggered this does not reset the
                // round; the last repeat spin does.
                _isRoundSkill = _repeatCount > 0;
                StartCoroutine(RepeatMarquee(_repeatCount));
                break;

            case FruitSkillType.Train:
                _isRoundSkill = true;
                StartCoroutine(RunTrainMarquee(skillConfig));
                break;

            case FruitSkillType.Ratio:
                var configList = Util.ParseStringToIntArray(skillConfig.Value);
                var gameModel = this.GetModel<GameModel>();
                int index = gameModel.GetIndexByWeight(configList);
                _scoreMultiplier = configList[index][0];
                Debug.Log($"奖励倍数：{_scoreMultiplier}倍");
                break;

            case FruitSkillType.Small2Big:
                _triggerSmall2Big = IsSmallReward(item.type);
                _canShowSkillEff = _triggerSmall2Big;
                break;
        }
    }

    /// <summary>
    /// 重复跑马灯
    /// </summary>
    /// <param name="repeatCount">重复次数</param>
    /// <returns></returns>
    private IEnumerator RepeatMarquee(int repeatCount)
    {
        // Each repeat picks a fresh target from the same bets, waits 0.5 s, then scores it. Only
        // the final iteration passes reset = true.
        for (int i = 0; i < repeatCount; i++)
        {
            var targetItem = GetTargetItem();
            //目标物体存在 奖励不为0
            if (targetItem != null)
            {
                yield return StartCoroutine(RunMarquee(targetItem, FruitSkillType.Repeat));

                yield return new WaitForSeconds(0.5f);

                CalculateScore(targetItem, FruitSkillType.Repeat, i == repeatCount - 1);
            }
        }

        // Clears the stops that stayed lit during the repeats.
        _lastTargetItems.Clear();
    }

    /// <summary>
    /// 开启火车跑马灯
    /// </summary>
    /// <returns></returns>
    private IEnumerator RunTrainMarquee(FruitSkillConfig config)
    {
        // Starts from an empty car list because the list belongs to a single train run.
        _trainItems.Clear();
        var headItem = GetTargetItem();
        if (headItem == null)
        {
            yield break;
        }

        //火车头配置信息
        List<List<int>> headInfo = new List<List<int>>();
        if (!string.IsNullOrEmpty(config.HeadInfo))
        {
            headInfo = Util.ParseStringToIntArray(config.HeadInfo);
        }
        var gameModel = this.GetModel<GameModel>();

        // headInfo stays empty when HeadInfo is blank; the weighted pick then gives -1 and there is
        // no head number. number is not used further here.
        int index = gameModel.GetIndexByWeight(headInfo);
        var number = index >= 0 ? headInfo[index][0] : 0;

        //火车增加头部水果
        _trainItems.Add(headItem);

        //随机火车车厢数量及倍数
        List<List<int>> configList = Util.ParseStringToIntArray(config.Value);
        index = gameModel.GetIndexByWeight(configList);
        // The chosen row's first column counts the head as a car. A value of 4 gives a tail of 3:
        // the head plus the three items behind it in ring order.
        int tailLen = configList[index][0] - 1; //随机获取数量剔除头部后
        int currentIndex = _fruitItems.IndexOf(headItem);
        for (int i = 1; i <= tailLen; i++)
        {
            int wrappedIndex = (currentIndex - i + _fruitItems.Count) % _fruitItems.Count;
            _trainItems.Add(_fruitItems[wrappedIndex]);
        }

        //车厢缓存
        List<FruitItem> tempTrainItems = new List<FruitItem>(_trainItems);
        AudioManager.Instance.PlayAudio(AudioType.FruitTrain);
        yield return StartCoroutine(RunMarquee(headItem, FruitSkillType.Train, tailLen));

        AudioManager.Instance.StopAudio(AudioType.FruitTrain);

        //计算结果
        CalculateScore(headItem, FruitSkillType.Train, true, tempTrainItems);
    }

    /// <summary>
    /// 计算分数
    /// </summary>
    /// <param name="targetItem"></param>
    private void CalculateScore(FruitItem targetItem, FruitSkillType skillType, bool reset, List<FruitItem> trainItems = null)
    {
        // The base win is the item's count times the bet on its type. A count of 10 with a bet of
        // 3 gives 30, and a type with no bet gives 0.
        _selectCounts.TryGetValue(targetItem.type, out int selectCount);

        var skillConfig = GetSkillConfig(targetItem);
        int curScore = targetItem.count * selectCount;
        int curTextScore = curScore;
        // A normal spin replaces the pending win, a repeat spin adds to it, and a train head adds
        // nothing here because it is counted with its cars below.
        if (skillType == FruitSkillType.None)
        {
            _curScore = curScore;
        }

        // Payout factor shown in itemCountTxt: the item's count when it has a bet, otherwise 0,
        // and always 0 for GoodLuck.
        int curTextTime = targetItem.type == FruitType.GoodLuck ? 0 : selectCount > 0 ? targetItem.count : 0;
        //重复
        if (skillType == FruitSkillType.Repeat)
        {
            _curScore += curScore;
        }

        //小猫变大猫
        if (skillConfig != null)
        {
            if (skillConfig.Type == FruitSkillType.Small2Big && _triggerSmall2Big)
            {
                FruitType bigType = GetBigRewardType(targetItem.type);
                var item = _fruitItems.Find(x => x.type == bigType);
                if (item != null)
                {
                    _selectCounts.TryGetValue(bigType, out int count);
                    // Replaces the pending win with the large item's count times the bet on the
                    // large type, or the small fruit's bet if the large type has none. With a
                    // small-orange bet of 2, a large orange count of 20 and no bet on the large
                    // type, the win is 40.
                    _curScore = item.count * (count > 0 ? count : selectCount);
                    curTextScore = _curScore;
                    Debug.Log($"技能 小猫变大 小奖励升级：{targetItem.type} -> {bigType}");
                    curTextTime = item.count;
                }
            }
        }

        //随机倍数
        if (_scoreMultiplier > 0)
        {
            // Multiplies the whole pending win after rounding. A win of 30 with a multiplier of 3
            // becomes 90.
            _curScore *= Mathf.RoundToInt(_scoreMultiplier);
            curTextScore = _curScore;
        }

        //火车分数
        if (trainItems != null && trainItems.Count > 1 && skillType == FruitSkillType.Train)
        {
            // Sums count × bet over every car including the head, and needs at least two cars.
            // Only cars with a bet add to the payout factor.
            int trainScore = 0;
            curTextTime = 0;
            for (int i = 0; i < trainItems.Count; i++)
            {
                var trainItem = trainItems[i];
                _selectCounts.TryGetValue(trainItem.type, out int count);

                trainScore += trainItem.count * count;
                Debug.Log("技能 火车 火车车厢：" + trainItem.name + " 分数：" + (trainItem.count * count), trainItem);
                if (count > 0)
                {
                    curTextTime += trainItem.count;
                }
            }

            _curScore += trainScore;
            curTextScore = trainScore;
        }

        itemCountTxt.text = _fruitModel.GetColorScoreStr(_scoreMultiplier > 0 ? Mathf.RoundToInt(_scoreMultiplier) : curTextTime,2);
        // Stores the pending win as LastScore and adds only this spin's curTextScore to the tier
        // score. For a train, the tier score therefore grows by the train sum alone.
        UpdateScore(_curScore, true, curTextScore);
        _scoreMultiplier = 0;

        if (reset)
        {
            Debug.Log("tranItems:" + trainItems);
            foreach (var fruitSelect in _fruitSelectDict)
            {
                // Each selector keeps its count. The flag is true only when no recorded stop and
                // no train car has one of the selector's types.
                fruitSelect.Value.SetCount(fruitSelect.Value.Count, _lastTargetItems.Find(x => fruitSelect.Value.types.Contains(x.type)) == null
                    && (trainItems == null || (trainItems != null && trainItems.Find(x => fruitSelect.Value.types.Contains(x.type)) == null)));
            }

            _isRoundSkill = false;
            _lastTargetItems.Clear();
            _trainItems.Clear();
            // The round is over, so the claim button is checked again against the need of the
            // current tier.
            getRewardBtn.interactable = _fruitModel.CurrentFruitScore.Value >= _currentNeedScore;
        }
    }

    private bool IsSmallReward(FruitType type)
    {
        // Exactly seven small types qualify, matching the seven cases handled by GetBigRewardType.
        return type == FruitType.SmallOrange || type == FruitType.SmallPapaya || type == FruitType.SmallBell
            || type == FruitType.SmallObneren || type == FruitType.SmallStar || type == FruitType.SmallDoubleSeven
            || type == FruitType.SmallBAR;
    }

    private FruitType GetBigRewardType(FruitType smallType)
    {
        switch (smallType)
        {
            case FruitType.SmallOrange:
                return FruitType.Orange;
            case FruitType.SmallPapaya:
                return FruitType.Papaya;
            case FruitType.SmallBell:
                return FruitType.Bell;
            case FruitType.SmallObneren:
                return FruitType.Obneren;
            case FruitType.SmallStar:
                return FruitType.Star;
            case FruitType.SmallDoubleSeven:
                return FruitType.DoubleSeven;
            case FruitType.SmallBAR:
                return FruitType.BAR;
            default:
                // Types that are not small map to themselves, so a lookup for them finds the same
                // kind of item.
                return smallType;
        }
    }

    /// <summary>
    /// 更新分数
    /// </summary>
    /// <param name="score"></param>
    private void UpdateScore(int score, bool setLastScore = true, int addScore = 0)
    {
        // A zero score resets the count text to the pending multiplier, or to 0 when there is
        // none.
        if(score == 0)
        {
            itemCountTxt.text = _fruitModel.GetColorScoreStr(_scoreMultiplier > 0 ? Mathf.RoundToInt(_scoreMultiplier) : score, 2);
        }
        if (setLastScore)
        {
            _fruitModel.LastScore.Value = score;

            // A positive addScore raises the tier score, which the registered callback turns into
            // a new target and button state, and reports the new total to the achievement model.
            if(addScore > 0)
            {
                _fruitModel.CurrentFruitScore.Value += addScore;

                this.GetModel<SteamAchievementModel>().GameFruitGetPoint(_fruitModel.CurrentFruitScore.Value);
            }
        }
    }

    /// <summary>
    /// 点击获取奖励
    /// </summary>
    private void OnClickGetRewardBtn()
    {
        if (_rewardCoin != 0)
        {
            var fruitConfig = ConfigLoader.GetConfig<FruitScoreConfig>(1);
            // The rate comes from the ratio-1 config with integer division. Coin 10 and
            // ScoreExchange 1 give 10 coins per point, and a LastScore of 40 with a tier score of
            // 300 pays 3400 on top of the reward coins.
            int multipe = fruitConfig.Coin / fruitConfig.ScoreExchange;

            int finalScore = _fruitModel.LastScore.Value;
            int curScore = _fruitModel.CurrentFruitScore.Value;

            // The claim also cashes out the pending win and the tier score, then zeroes all three
            // scores and the pending win, so the next start does not bank it again.
            int unExchangeScore = finalScore + curScore;
            int exchangeGold = multipe * unExchangeScore;

            int totalExchangeGold = _rewardCoin + exchangeGold;

            // Reward time is multiplied by 60 before it is added to BoostTime.
            this.GetModel<GameModel>().BoostTime.Value += _rewardTime * 60;
            fruitGetReward.Init(_rewardCoin, _rewardTime, unExchangeScore, exchangeGold);
            this.GetModel<GameModel>().Money.Value += totalExchangeGold;
            _fruitModel.LastScore.Value = 0;
            _fruitModel.FruitTotalScore.Value = 0;
            _fruitModel.CurrentFruitScore.Value = 0;
            _curScore = 0;

            foreach (var item in _fruitSelectDict)
            {
                item.Value.SetCount(0);
            }
            _clickFruitSelect = false;

            PlayCoinSound(unExchangeScore, finalScore, curScore);
        }
        else
        {
            Debug.Log("奖励为空");
        }
    }

    /// <summary>
    /// 点击兑换比例按钮
    /// </summary>
    /// <param name="ratio"></param>
    private void OnClickExchangeRatioBtn(int ratio)
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        // A config must exist for each ratio 1, 10, 30, 50 and 100, because the result is used
        // right away without a check.
        _scoreConfig = ConfigLoader.GetConfigsList<FruitScoreConfig>().Find(x => x.Ratio == ratio);
        exchangeGoldTxt.text = _scoreConfig.Coin.ToString();
        exchangeScoreTxt.text = _scoreConfig.ScoreExchange.ToString();
    }

    /// <summary>
    /// 点击退回兑换按钮
    /// </summary>
    private void OnClickBackExchangeBtn()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        float multipe = _scoreConfig.Coin / _scoreConfig.ScoreExchange;
        int unOpenFruit = _fruitModel.FruitTotalScore.Value;

        int dicCount = _curScore;

        // Cashes out both unspent points and the pending win at the selected ratio's rate, then
        // zeroes both. The stored last score goes with the pending win, so a claim does not pay it
        // again.
        int exchangeScore = unOpenFruit + dicCount;
        var gameModel = this.GetModel<GameModel>();
        // With 50 unspent points and a pending 20 at Coin 100 and ScoreExchange 10, the rate is 10
        // per point and 700 coins are added.
        gameModel.Money.Value += (int)(exchangeScore * multipe);
        _fruitModel.FruitTotalScore.Value = 0;

        _curScore = 0;
        UpdateScore(_curScore);
        UpdateCurScoreTxt(_curScore);

        PlayCoinSound(exchangeScore, dicCount, unOpenFruit);
    }

    private void PlayCoinSound(int score, int curScore, int totalScore)
    {
        // A score of zero or less plays nothing and leaves the texts as they are.
        if(score <= 0)
        {
            return;
        }

        float duration = 0;
        // Bands: up to 5 gives 0.8 s, up to 10 gives 2 s, up to 30 gives 4 s, and anything above
        // plays the same clip for 5 s.
        if (score <= 30)
        {
            if (score <= 5)
            {
                duration = 0.8f;
                AudioManager.Instance.PlayAudio(AudioType.Fruit5Coin);
            }
            else if (score <= 10)
            {
                duration = 2f;
                AudioManager.Instance.PlayAudio(AudioType.Fruit10Coin);
            }
            else
            {
                duration = 4f;
                AudioManager.Instance.PlayAudio(AudioType.Fruit30Coin);
            }
        }
        else if(score <= 60)
        {
            duration = 5;
            AudioManager.Instance.PlayAudio(AudioType.Fruit60Coin);
        }
        else
        {
            duration = 5;
            AudioManager.Instance.PlayAudio(AudioType.Fruit60Coin);
        }

        // Both tweens count their text down to 0 and only change the labels, never the models.
        // Only the first tween is stored, so an exchange can stop it.
        _tweener = DOTween.To(() => totalScore, x =>
        {
            totalScore = x;
            totalScoreTxt.text = _fruitModel.GetColorScoreStr(totalScore,6);
        }, 0, duration);

        DOTween.To(() => curScore, x =>
        {
            curScore = x;
            curScoreTxt.text = _fruitModel.GetColorScoreStr(curScore, 6);
        }, 0, duration);
    }

    /// <summary>
    /// 点击兑换按钮
    /// </summary>
    private void OnClickExchangeBtn()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        var gameModel = this.GetModel<GameModel>();
        if (gameModel.Money.Value >= _scoreConfig.Coin)
        {
            // Stops a running count-down first, so it does not write over the total-score text
            // after the model callback has set it.
            if (_tweener != null)
            {
                _tweener.Kill();
            }

            // Buys one batch at the selected ratio: it costs Coin money and gives ScoreExchange
            // points toward betting.
            gameModel.Money.Value -= _scoreConfig.Coin;
            _fruitModel.FruitTotalScore.Value += _scoreConfig.ScoreExchange;
            AudioManager.Instance.PlayAudio(AudioType.FruitExchangeCoin);
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6011, null, null, null), true);
        }
    }
}
