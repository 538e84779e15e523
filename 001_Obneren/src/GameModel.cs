/*
 * Keeps the game's persistent state (money, tips, high scores, audio and window settings) as
 * bindable properties that UI code can watch. OnInit loads each property from the IStorage utility
 * under its string key, using the given default when nothing is stored. Panel positions are loaded
 * separately as a dictionary. GetTip and TakeTip move money between Tip and Money, and two helpers
 * pick items at random by weight.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.Serialization;

public class GameModel : AbstractModel
{
    public BindableProperty<long> Money = new BindableProperty<long>(0);
    
    public BindableProperty<int> Score = new BindableProperty<int>(0);
    public BindableProperty<int> Tip = new BindableProperty<int>(0);
    public BindableProperty<int> BoostTime = new BindableProperty<int>(0);

    public BindableProperty<int> CatCoolDownTime = new BindableProperty<int>(0);
    public BindableProperty<int> CatLuckId = new BindableProperty<int>(0);
    public BindableProperty<long> ADTime = new BindableProperty<long>(0);
    
    public BindableProperty<int> HighestPizzaScore = new BindableProperty<int>(0);

    public BindableProperty<int> DropMoney = new BindableProperty<int>(0);
    
    public BindableProperty<float> BgmVolume = new BindableProperty<float>(0);
    public BindableProperty<float> AudioVolume = new BindableProperty<float>(0);
    public BindableProperty<bool> IsTopmost = new BindableProperty<bool>(false);
    public BindableProperty<int> MonitorToFit = new BindableProperty<int>(0);
    public BindableProperty<int> WindowPos = new BindableProperty<int>(40);
    public BindableProperty<int> nBGMLoopType = new BindableProperty<int>(0);
    public BindableProperty<int> nBGMPlayIndex = new BindableProperty<int>(0);
    
    /// <summary>
    /// Not wrapped in a bindable property, so changes raise no events, and it is loaded through ES3
    /// rather than IStorage.
    /// </summary>
    public Dictionary<string, Vector2> dicPanelPos = new Dictionary<string, Vector2>();
    
    
    public BindableProperty<int> Max21Num = new BindableProperty<int>(0);
    public BindableProperty<int> MaxTetrisScore = new BindableProperty<int>(0);
    
    public BindableProperty<int> MaxPokerStar = new BindableProperty<int>(0);
    public BindableProperty<int> MaxTigerMinesPass = new BindableProperty<int>(0);

    public BindableProperty<Vector2> DragPos = new BindableProperty<Vector2>(default(Vector2));

    public bool CanCalTip = false;
    public bool IsMainDisplayOnLeft = false;

    protected override void OnInit()
    {
        var storage = this.GetUtility<IStorage>();
        storage.InitValue(Money, "Money", 0);
        storage.InitValue(Score, "Score", 0);
        storage.InitValue(Tip, "Tip", 0);
        // The default boost time is read from the constant config table instead of being a
        // literal.
        storage.InitValue(BoostTime, "BoostTime", (int)ConfigLoader.GetConfig<ConstConfig>(199).Value);
        storage.InitValue(CatCoolDownTime, "CatCoolDownTime", 0);
        storage.InitValue(CatLuckId, "CatLuckId", 0);

        storage.InitValue(HighestPizzaScore, "HighestPizzaScore", 0);
        storage.InitValue(DropMoney, "DropMoney", 0);

        storage.InitValue(BgmVolume, "BgmVolume", 1f);
        storage.InitValue(AudioVolume, "AudioVolume", 1f);
        storage.InitValue(IsTopmost, "IsTopmost", true);
        storage.InitValue(MonitorToFit, "MonitorToFit", 0);
        // The default window position is 60 on Windows 11 and 40 on any other system.
        storage.InitValue(WindowPos, "WindowPos", IsWindows11()?60:40);
        storage.InitValue(nBGMLoopType, "nBGMLoopType", 0);

        // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 stores the default as
        // whole seconds.
        storage.InitValue(ADTime, "ADTime", DateTime.Now.Ticks / 10000000);
        storage.InitValue(nBGMPlayIndex, "nBGMPlayIndex", 1);
        
        
        storage.InitValue(Max21Num, "Max21Num", 0);
        storage.InitValue(MaxTetrisScore, "MaxTetrisScore", 0);
        storage.InitValue(MaxPokerStar, "MaxPokerStar", 0);

        storage.InitValue(MaxTigerMinesPass, "MaxTigerMinesPass", 0);
        storage.InitValue(DragPos, "DragPos", Vector2.zero);
        
        
        // If no saved panel positions exist, an empty dictionary is used, so later lookups never
        // work on null.
        dicPanelPos = ES3.Load("dicPanelPos", new Dictionary<string, Vector2>());
        

        // Runs after loading, so a negative stored balance is reset to zero before anything reads
        // it.
        if (Money.Value < 0)
        {
            Money.Value = 0;
        }

        // RegisterWithInitValue also runs the callback once with the current value, so a stored
        // cooldown of 0 clears CatLuckId at startup as well as whenever the cooldown later reaches
        // 0.
        CatCoolDownTime.RegisterWithInitValue((coolDownTime) =>
        {
            if (coolDownTime == 0)
            {
                CatLuckId.Value = 0;
            }
        });
    }

    private bool IsWindows11()
    {
        // 获取操作系统的版本信息
        string osVersion = SystemInfo.operatingSystem;
    
        // 检查版本字符串中是否包含 "Windows 11"
        return osVersion.IndexOf("Windows 11", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    public void GetTip()
    {
        int maxTip = this.GetModel<ItemModel>().CalculateMaxTip();
        
        // The cap is only checked before adding, so the total can exceed it: with a max of 100, a
        // tip of 90 and a calculated tip of 20, Tip becomes 110.
        if (Tip.Value < maxTip)
        {
            int tip = this.GetModel<ItemModel>().CalculateTip();
            Tip.Value += tip;
        }
    }

    public void TakeTip()
    {
        // Moves the whole pending tip into Money and empties it.
        Money.Value += Tip.Value;
        Tip.Value = 0;
        AudioManager.Instance.PlayAudio(AudioType.CustomerPay);
    }
    
    
    public void SetBGMLoopType(int LoopType)
    {
        nBGMLoopType.Value = LoopType;
    }
    
    //  按权重随机
    public T GetRandomConfigByWeight<T>(List<T> configs, Func<T, int> getWeight) where T : class
    {
        // Returns null for a null or empty list.
        if (configs == null || configs.Count == 0)
        {
            return null;
        }
        

        int totalWeight = 0;
        foreach (var config in configs)
        {
            totalWeight += getWeight(config);
        }
            
        // Random.Range on ints excludes the upper bound. With weights 3 and 1 the total is 4,
        // values 0 to 2 pick the first config and 3 picks the second.
        int randomValue = UnityEngine.Random.Range(0, totalWeight);
        int cumulativeWeight = 0;

        foreach (var config in configs)
        {
            cumulativeWeight += getWeight(config);
            if (randomValue < cumulativeWeight)
            {
                return config;
            }
        }

        // Reached when every weight is zero, because no value is below a cumulative weight of 0.
        return null;
    }
    
    
    
    
    
    //  按权重随机1
    public int GetIndexByWeight(List<List<int>> infos)
    {
        // Stays -1 when the list is empty or when no weight is above zero.
        int index = -1;
        if (infos.Count > 0)
        {
            int totalWeight = 0;
            List<int> weightList = new List<int>();
            foreach (var info in infos)
            {
                // Element 1 of each inner list is its weight, and weightList holds running totals:
                // weights 5, 2, 3 give 5, 7, 10, so a random 6 returns index 1.
                totalWeight += info[1];
                weightList.Add(totalWeight);
            }

            int randomNum = UnityEngine.Random.Range(0, totalWeight);
            for (int i = 0; i < weightList.Count; ++i)
            {
                if (randomNum < weightList[i])
                {
                    index = i;
                    break;
                }
            }
        }

        return index;
    }
}
