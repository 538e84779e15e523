/*
 * Tracks fishing progress: level, experience, boost tickets and a count of pending super
 * customers. All of these except the pending count are saved. Fishing is a coroutine that spawns
 * customers through the fisherman, may grant a ticket, and adds experience; LevelUp then turns
 * experience into levels until the current level limit. The limits come from effect configs
 * ordered by LevelLimit. BreakLevel pays the current tier's cost to pass a limit and records it in
 * _breakedLevels, which changes how the current and next tiers are chosen. Boost dish IDs are
 * stored here and pushed to CustomerModel on every change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using UnityEngine.Events;

public class FishingModel : AbstractModel
{
    public BindableProperty<int> FishingLevel = new BindableProperty<int>(1);
    /// <summary>
    /// Maps a level config's UnlockIndex to the level at which it unlocks; Init fills it from
    /// configs with a positive UnlockIndex.
    /// </summary>
    public Dictionary<int, int> UnlockIndexDic { get; private set; } = new Dictionary<int, int>();
    public FishingEffectConfig CurrentEffectConfig { get; private set; }
    public FishingEffectConfig NextEffectConfig { get; private set; }
    public BindableProperty<int> FishingCurExp = new BindableProperty<int>(0);
    public BindableProperty<int> BoostTicket = new BindableProperty<int>(0);
    /// <summary>
    /// Customers owed by SuperFishing, drawn down in batches by Fishing. This count is not saved.
    /// </summary>
    public int SuperCount { get; private set; }
    public int NeedExp { get; private set; }

    private IStorage _storage;
    private int _superFishingPerCount;
    private List<FishingLevelConfig> _levelConfigs;
    private List<FishingEffectConfig> _effectConfigs;
    private List<int> _onBoostDishIds = new List<int>();
    private List<int> _breakedLevels = new List<int>();
    private int fishingExp;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();

        _storage.InitValue(FishingLevel, "FishingLevel", 1);
        _storage.InitValue(BoostTicket, "BoostTicket", 0);
        _storage.InitValue(FishingCurExp, "FishingCurExp", 0);

        _onBoostDishIds = _storage.Load<List<int>>("_onBoostDishIds", new List<int>());
        // CustomerModel receives the saved list at startup, so boosted dishes apply before any
        // change is made.
        this.GetModel<CustomerModel>().SetBoostDishId(_onBoostDishIds);

        _breakedLevels = _storage.Load<List<int>>("_breakedLevels", new List<int>());
        _effectConfigs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        _superFishingPerCount = (int)ConfigLoader.GetConfig<ConstConfig>(203).Value;
        _levelConfigs = ConfigLoader.GetConfigsList<FishingLevelConfig>();

        // In demo builds, level configs above 50 and effect tiers with a limit above 50 are
        // dropped, and a saved higher level is clamped. Later lookups such as MaxLevel and
        // _effectConfigs[^1] therefore reflect the cap.
        if (GameManager.Instance.IsDemo)
        {
            var levelLimit=50;
            _levelConfigs.RemoveAll(x=>x.Level>levelLimit);
            _effectConfigs.RemoveAll(x=>x.LevelLimit>levelLimit);
            FishingLevel.Value=Mathf.Min(FishingLevel.Value,levelLimit);
        }

        Init();
    }

    /// <summary>
    /// Rebuilds the derived state. It runs at startup and after every successful LevelUp.
    /// </summary>
    private void Init()
    {
        UnlockIndexDic.Clear();
        foreach (var config in _levelConfigs)
        {
            if (config.UnlockIndex > 0)
            {
                UnlockIndexDic.Add(config.UnlockIndex, config.Level);
            }
        }

        // With no break recorded, the current tier is the last one whose LevelLimit is at or below
        // the level, and the next tier is the first one above it. For example, limits 1, 20, 40 at
        // level 25 give current 20 and next 40.
        if (_breakedLevels.Count == 0)
        {
            foreach (var config in _effectConfigs)
            {
                if (config.LevelLimit <= FishingLevel.Value)
                {
                    CurrentEffectConfig = config;
                }

                if (config.LevelLimit > FishingLevel.Value)
                {
                    NextEffectConfig = config;
                    break;
                }
            }
        }
        else
        {
            SetEffectConfig();
        }

        NeedExp = _levelConfigs.Find(x => x.Level == FishingLevel.Value).Exp;
        fishingExp = (int)ConfigLoader.GetConfig<ConstConfig>(202).Value;
    }

    /// <summary>
    /// Picks the first tier whose LevelLimit is at or above the level. With limits 1, 20, 40 at
    /// level 25, this makes 40 current and the tier after it next; if there is no later tier,
    /// NextEffectConfig is left unchanged. At the final tier's limit, both current and next point
    /// to the last tier.
    /// </summary>
    private void SetEffectConfig()
    {
        var maxLevel = _effectConfigs[^1].LevelLimit;

        for (int i = 0; i < _effectConfigs.Count; i++)
        {
            var config = _effectConfigs[i];
            if (config.LevelLimit >= FishingLevel.Value)
            {
                CurrentEffectConfig = config;
                if (i + 1 >= _effectConfigs.Count)
                {
                    break;
                }

                NextEffectConfig = _effectConfigs[i + 1];
                break;
            }
        }

        if (maxLevel == FishingLevel.Value)
        {
            CurrentEffectConfig = _effectConfigs[^1];
            NextEffectConfig = _effectConfigs[^1];
        }
    }

    public IEnumerator Fishing(UnityAction onComplete)
    {
        var fishingTime = 1.3f;
        var fishingCustomer = 0.5f;
        // Waits 0.5 s, then spawns. With count 3, each spawn is followed by a 0.1 s wait, and the
        // closing wait is 1.3 - 0.5 - 0.2 = 0.6 s.
        yield return new WaitForSeconds(fishingCustomer);

        // A ticket is only rolled when no super customers are pending.
        if (SuperCount == 0)
        {
            GetBoostTicket();
        }

        var count = 1;

        // Super customers come out in batches of the configured size. With a batch size of 5 and
        // SuperCount 12, three runs spawn 5, 5 and 2, and SuperCount ends at 0.
        if (SuperCount > 0)
        {
            count = _superFishingPerCount;
            if (_superFishingPerCount >= SuperCount)
            {
                count = SuperCount;
                SuperCount = 0;
            }
            else
            {
                SuperCount -= count;
            }
        }

        var waitTime = 0.1f;
        for (int i = 0; i < count; i++)
        {
            var gameObj = CustomerManager.Instance.SpawnCustomer(CustomerType.Normal, 0);
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SpawnAndMoveCustomer(gameObj, count);
            yield return new WaitForSeconds(count <= 1 ? 0 : waitTime);
        }

        yield return new WaitForSeconds(fishingTime - fishingCustomer - waitTime * (count - 1));

        // Experience is added while the level is below the limit (or the limit is 1), or while
        // experience is under NeedExp. At the limit, experience still builds up until it reaches
        // NeedExp and then stops.
        var levelLimit = GetCurLevelLimit();
        var isLevelLimitOk = FishingLevel.Value < levelLimit || levelLimit == 1;
        NeedExp = _levelConfigs.Find(x => x.Level == FishingLevel.Value).Exp;
        if (FishingCurExp.Value < NeedExp || isLevelLimitOk)
        {
            FishingCurExp.Value += fishingExp;
            LevelUp(false, false, false);
        }

        onComplete?.Invoke();
    }

    /// <summary>
    /// Spends tickets only when there are enough, and adds the reached level's boost count plus the
    /// theme bonus to SuperCount.
    /// </summary>
    public IEnumerator SuperFishing()
    {
        var cost = GetBoostTicketCost();
        if (BoostTicket.Value < cost)
        {
            yield break;
        }

        BoostTicket.Value -= cost;
        // Uses the last tier whose LevelLimit is at or below the level, plus the ThemeModel bonus.
        var boostCount = _effectConfigs.FindLast(x => x.LevelLimit <= FishingLevel.Value).BoostCustomerCount + this.GetModel<ThemeModel>().GetBoostCustomerCount();
        SuperCount += boostCount;
        // Task progress is reported only after tickets are spent; the early exit above reports
        // nothing.
        this.GetModel<TaskModel>().TaskProgress(TaskType.UseSuperFishing, 1);
    }


    public int GetBoostTicketLimit()
    {
        // The ticket cap is the current tier's ticket cost plus a theme bonus. GetBoostTicket
        // stops rolling once the cap is reached.
        return GetBoostTicketCost() + this.GetModel<ThemeModel>().GetBoostTicketLimit();
    }

    public int GetBoostTicketCost()
    {
        return _effectConfigs.FindLast(x => x.LevelLimit <= FishingLevel.Value).BoostTicketLimit;
    }

    /// <summary>
    /// Normally returns the current tier's limit. At or below the second config's limit, the next
    /// tier's limit is used instead if that second limit has already been broken.
    /// </summary>
    public int GetCurLevelLimit()
    {
        var configs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        var curLevelLimit = CurrentEffectConfig.LevelLimit;
        if (FishingLevel.Value <= configs[1].LevelLimit)
        {
            curLevelLimit = _breakedLevels.Contains(configs[1].LevelLimit) ? NextEffectConfig.LevelLimit : CurrentEffectConfig.LevelLimit;
        }

        return curLevelLimit;
    }

    public int MaxLevel => _levelConfigs[^1].Level;

    /// <summary>
    /// Runs only when IsLevelExpOk passes, then spends NeedExp for each level gained; test mode
    /// gains levels without spending experience. Tiers and the limit are refreshed once, after the
    /// first level. The loop stops when the level reaches the limit (unless the limit is 1 on a
    /// normal level-up), and the level never goes past MaxLevel.
    /// </summary>
    private bool LevelUp(bool isBreakLevel, bool test, bool showTips)
    {
        var reVal = false;
        if (IsLevelExpOk(isBreakLevel, test))
        {
            var levelLimit = GetCurLevelLimit();
            while (FishingCurExp.Value >= NeedExp || test)
            {
                if (!test)
                {
                    FishingCurExp.Value -= NeedExp;
                }

                FishingLevel.Value++;
                if (FishingLevel.Value > MaxLevel)
                {
                    FishingLevel.Value = MaxLevel;
                }

                NeedExp = _levelConfigs.Find(x => x.Level == FishingLevel.Value).Exp;
                if (!reVal)
                {
                    SetEffectConfig();
                    levelLimit = GetCurLevelLimit();
                }

                reVal = true;
                var isLevelLimitOk = isBreakLevel ? FishingLevel.Value < levelLimit : FishingLevel.Value < levelLimit || levelLimit == 1;
                if (isLevelLimitOk == false)
                {
                    break;
                }
            }

            // After a break, the reached tier's limit is recorded once, saved, and reported to the
            // task model.
            if (isBreakLevel && !_breakedLevels.Contains(this.CurrentEffectConfig.LevelLimit))
            {
                _breakedLevels.Add(this.CurrentEffectConfig.LevelLimit);
                _storage.Save("_breakedLevels", _breakedLevels);
                this.GetModel<TaskModel>().TaskProgress(TaskType.AdvanceFishingLevel, this.CurrentEffectConfig.LevelLimit);
            }

            // Init recomputes the tiers using the updated _breakedLevels and resets NeedExp.
            Init();
        }
        else
        {
            if (showTips)
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6016), true);
            return false;
        }

        return reVal;
    }

    /// <summary>
    /// Whatever the flags, true requires FishingCurExp to be at least NeedExp. A break allows the
    /// level to equal the limit, and test only skips the limit check. This call also refreshes
    /// NeedExp.
    /// </summary>
    public bool IsLevelExpOk(bool isBreakLevel, bool test)
    {
        var levelLimit = GetCurLevelLimit();
        var isLevelLimitOk = isBreakLevel ? FishingLevel.Value <= levelLimit : FishingLevel.Value < levelLimit || levelLimit == 1;
        NeedExp = _levelConfigs.Find(x => x.Level == FishingLevel.Value).Exp;
        if ((isBreakLevel || FishingCurExp.Value >= NeedExp) && isLevelLimitOk || test)
        {
            if (FishingCurExp.Value < NeedExp)
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    public bool IsMoneyEnough(bool test)
    {
        var cost = CurrentEffectConfig.Cost;
        // test skips the money check.
        return this.GetModel<GameModel>().Money.Value >= cost || test;
    }

    public bool BreakLevel(bool test)
    {
        var reVal = false;
        // The cost is read from the current tier before LevelUp changes the tier. It is deducted
        // only after a successful level-up outside test mode.
        var cost = CurrentEffectConfig.Cost;
        if (IsMoneyEnough(test))
        {
            reVal = LevelUp(true, test, true);
            if (reVal && !test)
                this.GetModel<GameModel>().Money.Value -= cost;
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6011), true);
        }

        return reVal;
    }

    /// <summary>
    /// Rolls a percent chance equal to the tier ratio plus the theme ratio. The integer
    /// Random.Range(0, 100) yields 0 to 99, so a ratio of 25 succeeds on 25 of the 100 values. A
    /// won ticket also triggers SpawnAndMoveTicket on the fisherman.
    /// </summary>
    private void GetBoostTicket()
    {
        var boostTicketLimit = GetBoostTicketLimit();
        if (BoostTicket.Value >= boostTicketLimit)
        {
            return;
        }

        var ratio = _effectConfigs.FindLast(x => x.LevelLimit <= FishingLevel.Value).BoostTicketRatio + this.GetModel<ThemeModel>().GetBoostTicketRatio();
        var random = Random.Range(0, 100);
        if (random < ratio)
        {
            BoostTicket.Value++;
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SpawnAndMoveTicket();
        }
    }

    public int GetBoostLimitUnlockLevel(out bool isUnlock)
    {
        isUnlock = false;
        var configs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        // Finds the first config, ignoring LevelLimit 1, whose ticket cap exceeds the first
        // config's, which is the tier where that stat first improves. isUnlock reports whether the
        // current level has reached it; the two methods below do the same for the other ratios.
        var findConfig = configs.Find(x => x.BoostTicketLimit > configs[0].BoostTicketLimit && x.LevelLimit > 1);
        isUnlock = findConfig.LevelLimit <= FishingLevel.Value;
        return findConfig.LevelLimit;
    }

    public int GetBoostRatioUnlockLevel(out bool isUnlock)
    {
        isUnlock = false;
        var configs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        var findConfig = configs.Find(x => x.BoostTicketRatio > configs[0].BoostTicketRatio && x.LevelLimit > 1);
        isUnlock = findConfig.LevelLimit <= FishingLevel.Value;

        return findConfig.LevelLimit;
    }

    public int GetBoostBoardRatioUnlockLevel(out bool isUnlock)
    {
        isUnlock = false;
        var configs = ConfigLoader.GetConfigsList<FishingEffectConfig>();
        var findConfig = configs.Find(x => x.BoostBoardRatio > configs[0].BoostBoardRatio && x.LevelLimit > 1);
        isUnlock = findConfig.LevelLimit <= FishingLevel.Value;
        return findConfig.LevelLimit;
    }

    public List<int> GetOnBoostDishIds()
    {
        // Returns the stored list itself rather than a copy.
        return _onBoostDishIds;
    }

    public void AddBoostDishId(int addId)
    {
        // Duplicates are ignored. CustomerModel is still updated and the list saved even when
        // nothing was added.
        if (!_onBoostDishIds.Contains(addId))
        {
            _onBoostDishIds.Add(addId);
        }

        this.GetModel<CustomerModel>().SetBoostDishId(_onBoostDishIds);
        _storage.Save("_onBoostDishIds", _onBoostDishIds);
    }

    public void RemoveBoostDishId(int id)
    {
        _onBoostDishIds.Remove(id);
        this.GetModel<CustomerModel>().SetBoostDishId(_onBoostDishIds);
        _storage.Save("_onBoostDishIds", _onBoostDishIds);
    }

    /// <summary>
    /// Counts the unlock indices whose level has been reached, caps that count at the number of
    /// boost dishes, and multiplies by the per-dish ratio. For example, 3 unlocked, 2 dishes and
    /// ratio 5 give 2 × 5 = 10.
    /// </summary>
    public int GetAllBoostBoardRatio()
    {
        var unlockCount = 0;
        foreach (var pair in UnlockIndexDic)
        {
            if (FishingLevel.Value >= pair.Value)
            {
                unlockCount++;
            }
        }

        unlockCount = Mathf.Min(unlockCount, _onBoostDishIds.Count);
        var ratio = GetBoostBoardRatio();
        return unlockCount * ratio;
    }

    public int GetBoostBoardRatio()
    {
        return _effectConfigs.FindLast(x => x.LevelLimit <= FishingLevel.Value).BoostBoardRatio + this.GetModel<ThemeModel>().GetBoostBoardRatio();
    }

    /// <summary>
    /// Weighted draw over ten bands. With one 50, double 30, triple 20 and the rest 0, the total is
    /// 100, and a roll of 60 falls past 50 but under 80, so it returns 2. If every ratio is zero,
    /// the roll is 0, no band matches, and the default 1 is returned.
    /// </summary>
    public int GetRandomDishCount()
    {
        var reVal = 1;
        var oneRatio = CurrentEffectConfig.OneRatio;
        var doubleRatio = CurrentEffectConfig.DoubleRatio;
        var tripleRatio = CurrentEffectConfig.TripleRatio;
        var quadrupleRatio = CurrentEffectConfig.QuadrupleRatio;
        var pentaRatio = CurrentEffectConfig.PentaRatio;
        var hexaRatio = CurrentEffectConfig.HexaRatio;
        var heptaRatio = CurrentEffectConfig.HeptaRatio;
        var octaRatio = CurrentEffectConfig.OctaRatio;
        var nonaRatio = CurrentEffectConfig.NonaRatio;
        var decaRatio = CurrentEffectConfig.DecaRatio;
        var allRatio = oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio + heptaRatio + octaRatio +
                       nonaRatio + decaRatio;
        var ratio = Random.Range(0, allRatio);
        if (ratio < oneRatio)
        {
            reVal = 1;
        }
        else if (ratio < oneRatio + doubleRatio)
        {
            reVal = 2;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio)
        {
            reVal = 3;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio)
        {
            reVal = 4;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio)
        {
            reVal = 5;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio)
        {
            reVal = 6;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio + heptaRatio)
        {
            reVal = 7;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio + heptaRatio
                 + octaRatio)
        {
            reVal = 8;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio + heptaRatio
                 + octaRatio + nonaRatio)
        {
            reVal = 9;
        }
        else if (ratio < oneRatio + doubleRatio + tripleRatio + quadrupleRatio + pentaRatio + hexaRatio + heptaRatio
                 + octaRatio
                 + nonaRatio + decaRatio)
        {
            reVal = 10;
        }

        return reVal;
    }
}
