/*
 * Keeps each employee's unlock state and star level, saved under one storage key, and charges
 * GameModel money for unlocks and upgrades. OnInit merges the saved dictionary with the employee
 * configs, so each config gets a save entry and an EmployeeInfo built from it. Every change is
 * written to both the EmployeeInfo and its save entry, then stored. EmployeeInfo derives its
 * current and next star configs, upgrade cost, score requirement and effect from its star.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QFramework;

public class EmployeeModel : AbstractModel
{
    private Dictionary<int, SaveEmployeeInfo> _savedEmployeeInfos = new Dictionary<int, SaveEmployeeInfo>();
    public Dictionary<int, EmployeeInfo> EmployeeInfos = new Dictionary<int, EmployeeInfo>();
    private IStorage _storage;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        // Save entries are keyed by config ID; a missing key yields a fresh empty dictionary.
        _savedEmployeeInfos = _storage.Load<Dictionary<int, SaveEmployeeInfo>>("_savedEmployeeInfos", new Dictionary<int, SaveEmployeeInfo>());

        var configs = ConfigLoader.GetConfigsList<EmployeeConfig>();
        var anyAdd = false;
        foreach (var config in configs)
        {
            // TryAdd only adds entries for configs absent from the save, so existing progress is
            // kept. anyAdd records whether any new entry must be written back.
            anyAdd |= _savedEmployeeInfos.TryAdd(config.ID, new SaveEmployeeInfo(config.ID));
            var employeeInfo = new EmployeeInfo(config, _savedEmployeeInfos[config.ID]);
            EmployeeInfos.Add(config.ID, employeeInfo);
        }

        if (anyAdd)
            SaveEmployeeInfo();
    }

    private void SaveEmployeeInfo()
    {
        _storage.Save("_savedEmployeeInfos", _savedEmployeeInfos);
    }


    /// <summary>
    /// Unlocked employees add their base score plus the UpRating of every star config at or below
    /// their star. For example, base 10 at star 2 with star configs 1, 2, 3 rated 5 each gives 10 +
    /// 5 + 5 = 20. Locked employees add nothing.
    /// </summary>
    public int GetTotalScore()
    {
        int total = 0;
        foreach (var pair in EmployeeInfos)
        {
            if (pair.Value.IsUnlocked)
            {
                total += pair.Value.Config.Score;
                foreach (var config in pair.Value.StarEffectConfigs)
                {
                    if (pair.Value.Star >= config.Star)
                        total += config.UpRating;
                }
            }
        }

        return total;
    }

    /// <summary>
    /// With test true, both checks pass and no money is taken, but the unlock, save, score gain and
    /// spawn still happen. Money is checked before the condition, so a player lacking both gets
    /// MoneyNotEnough.
    /// </summary>
    public bool TryUnlockEmployee(EmployeeInfo info, bool test, out FailTip failTip)
    {
        var reVal = false;
        failTip = FailTip.None;
        var gameModel = this.GetModel<GameModel>();
        var isMoneyEnough = gameModel.Money.Value >= info.Config.UnlockMoney || test;
        var isConditionComplete = IsConditionComplete(info) || test;
        if (!isMoneyEnough)
        {
            failTip = FailTip.MoneyNotEnough;
        }
        else if (!isConditionComplete)
        {
            failTip = FailTip.ConditionNotComplete;
        }
        else
        {
            reVal = true;
            info.IsUnlocked = true;
            _savedEmployeeInfos[info.ID].IsUnlocked = true;
            SaveEmployeeInfo();
            if (!test)
                gameModel.Money.Value -= info.Config.UnlockMoney;
            gameModel.Score.Value += info.Config.Score;
            GameManager.Instance.SpawnEmployee((EmployeeType)info.Config.Type);
        }

        return reVal;
    }

    /// <summary>
    /// Maps the config's Condition number to an item-unlock query on ItemModel; unknown values
    /// return false. Table passes the config's ConditionValue, while the other cases pass 0.
    /// </summary>
    private bool IsConditionComplete(EmployeeInfo info)
    {
        var itemModel = this.GetModel<ItemModel>();
        switch ((EmployeeCondition)info.Config.Condition)
        {
            case EmployeeCondition.None:
                return true;
            case EmployeeCondition.ReceptionDesk:
                return itemModel.IsItemUnlockByType(ItemType.Operation, 0);
            case EmployeeCondition.Operation:
                return itemModel.IsItemUnlockByType(ItemType.Operation, 0);
            case EmployeeCondition.CashRegister:
                return itemModel.IsItemUnlockByType(ItemType.CashRegister, 0);
            case EmployeeCondition.Table:
                return itemModel.IsItemUnlockByType(ItemType.Table, info.Config.ConditionValue);
        }

        return false;
    }

    public bool TryUpgradeEmployee(EmployeeInfo employeeInfo, out FailTip failTip)
    {
        bool reVal = false;
        failTip = FailTip.None;
        // At max level it returns false with failTip still None.
        if (employeeInfo.IsMaxLevel)
            return false;
        int cost = employeeInfo.UpgradeCost;

        var gameModel = this.GetModel<GameModel>();
        // Money is checked first, then score. Score is only a threshold and is not spent.
        if (gameModel.Money.Value < cost)
        {
            failTip = FailTip.MoneyNotEnough;
        }
        else if (gameModel.Score.Value < employeeInfo.ScoreAsked)
        {
            failTip = FailTip.ScoreNotEnough;
        }
        else
        {
            gameModel.Money.Value -= cost;
            employeeInfo.Upgrade();
            // Upgrade has already advanced Star and recomputed CurStarEffectConfig, so the score
            // gain below is the UpRating of the star just reached.
            _savedEmployeeInfos[employeeInfo.ID].Star = employeeInfo.Star;
            SaveEmployeeInfo();
            if (employeeInfo.CurStarEffectConfig != null)
            {
                gameModel.Score.Value += employeeInfo.CurStarEffectConfig.UpRating;
            }
            reVal = true;
        }

        return reVal;
    }

    /// <summary>
    /// Unlocks Cleaner and Porter employees for free through test mode, which still adds their
    /// score and spawns them.
    /// </summary>
    public void InitEmptySave()
    {
        //解锁
        foreach (var info in EmployeeInfos.Values)
        {
            if (info.Config.Type == (int)EmployeeType.Cleaner || info.Config.Type == (int)EmployeeType.Porter)
            {
                FailTip failTip;
                TryUnlockEmployee(info, true, out failTip);
            }
        }
    }
}

/// <summary>
/// Runtime view of one employee. IsMaxLevel treats star 5 as the cap.
/// </summary>
public class EmployeeInfo
{
    public int ID;
    public EmployeeConfig Config;
    public float MoveSpeed;
    public CharacterEffectConfig EffectConfig;
    public bool IsUnlocked;
    public int Star;
    public StarEffectConfig CurStarEffectConfig;
    public List<StarEffectConfig> StarEffectConfigs;

    public int UpgradeCost;
    public int ScoreAsked;

    public bool IsMaxLevel
    {
        get { return Star >= 5; }
    }

    public EmployeeInfo(EmployeeConfig config, SaveEmployeeInfo saveEmployeeInfo)
    {
        ID = config.ID;
        Config = config;
        SetProperties();
        // When saveEmployeeInfo is null, StarEffectConfigs stays null, and cost, score asked and
        // effect keep their defaults.
        if (saveEmployeeInfo != null)
        {
            IsUnlocked = saveEmployeeInfo.IsUnlocked;

            Star = saveEmployeeInfo.Star;
            StarEffectConfigs = ConfigLoader.GetConfigsList<StarEffectConfig>().FindAll(a => a.GroupID == Config.StarEffectGroupID);
            SetStarEffectConfig();
        }
    }

    private void SetProperties()
    {
        MoveSpeed = Config.MoveSpeed;
    }

    private void SetStarEffectConfig()
    {
        // At Star 2, CurStarEffectConfig is the star-2 config, and the star-3 config supplies
        // UpgradeCost and ScoreAsked.
        CurStarEffectConfig = StarEffectConfigs.Find(config => config.Star == Star);

        if (!IsMaxLevel && StarEffectConfigs != null && StarEffectConfigs.Count > 0)
        {
            var nextStarConfig = StarEffectConfigs.Find(config => config.Star == Star + 1);
            UpgradeCost = nextStarConfig.Cost;
            ScoreAsked = nextStarConfig.Score;

        }
        // SetProperties first resets MoveSpeed from the config. The loop then keeps the effect of
        // the last star config whose Star is at or below the current star, so with configs in
        // ascending star order the highest reached star wins.
        if (Star >= 0)
        {
            SetProperties();
            foreach (var config in StarEffectConfigs)
            {
                if (Star >= config.Star)
                    EffectConfig = ConfigLoader.GetConfig<CharacterEffectConfig>(config.EmployeeEffectID);
            }
        }

    }

    /// <summary>
    /// Upgrade does not check IsMaxLevel itself; TryUpgradeEmployee does that before calling it.
    /// </summary>
    public void Upgrade()
    {
        Star++;
        SetStarEffectConfig();
    }
}
