/*
 * Keeps sheep match session state: score and best score, escalating skill costs, a reward table
 * and a Difficulty read from the first SheepConfig row. UpdateReward runs on every SheepScore
 * change; it shows the lowest tier not yet reached and sets SheepCanGetScore to the threshold the
 * player may claim. GotReward pays out a tier's gold and time and zeroes SheepCanGetScore until a
 * later score change sets it again.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;

public class SheepMatchModel : AbstractModel
{
    private Dictionary<int, List<int>> _skillCosts = new Dictionary<int, List<int>>();

    private Dictionary<int, int> _usedSkillDic = new Dictionary<int, int>();

    private IStorage _storage;
    public BindableProperty<int> SheepScore = new BindableProperty<int>(0);
    public BindableProperty<int> MaxSheepScore = new BindableProperty<int>(0);
    private int _addScore;
    public int Difficulty { get; private set; }

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        _storage.InitValue(SheepScore, nameof(SheepScore), 0);
        _storage.InitValue(MaxSheepScore, nameof(MaxSheepScore), 0);

        List<SheepSkillConfig> screwSkillConfigs = ConfigLoader.GetConfigsList<SheepSkillConfig>();
        _skillCosts = new Dictionary<int, List<int>>();
        foreach (var configInfo in screwSkillConfigs)
        {
            _skillCosts.Add(configInfo.Type, Util.ParseStringToIntList(configInfo.Cost));
        }

        _addScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.SheepPlusScore).Value;
        InitReward();
        SheepScore.RegisterWithInitValue(score =>
        {
            UpdateReward();
            if (score > MaxSheepScore.Value)
            {
                MaxSheepScore.Value = score;
            }
        });
    }

    public int GetSkillUseCount(int type)
    {
        _usedSkillDic.TryGetValue(type, out int c);
        return c;
    }

    public void Clear()
    {
        SheepScore.Value = 0;
        _usedSkillDic.Clear();
        // UpdateReward only ever assigns SheepCanGetScore when a tier is reached, so after the
        // score reset it is zeroed here explicitly.
        SheepCanGetScore.Value = 0;
    }

    public int GetSkillCost(int type)
    {
        int useCount = GetSkillUseCount(type);
        _skillCosts.TryGetValue(type, out List<int> costs);
        int result = 0;
        // Past the end of the cost list the last cost keeps applying.
        if (useCount < costs.Count)
        {
            result = costs[useCount];
        }
        else
        {
            result = costs[^1];
        }
        return result;
    }
    
    public void UseSkill(int type)
    {
        _usedSkillDic.TryAdd(type, 0);
        _usedSkillDic[type]++;
    }

    public void AddScore()
    {
        SheepScore.Value = SheepScore.Value + _addScore;
    }
    
    #region 未获得奖励相关逻辑
    private Dictionary<int, List<int>> _rewardDic = new Dictionary<int, List<int>>();
    public BindableProperty<int> GoldReward = new BindableProperty<int>(0);
    public BindableProperty<int> TimeReward = new BindableProperty<int>(0);
    public BindableProperty<int> RewardNeedScore = new BindableProperty<int>(0);
    public BindableProperty<int> SheepCanGetScore = new BindableProperty<int>(0);
    private List<int> _needScores;
    
    private void InitReward()
    {
        SheepConfig config = ConfigLoader.GetConfig<SheepConfig>(1);
        // Read once at init from the same row as the reward table.
        Difficulty = config.Difficulty;
        
        // Kept as a list as well, since UpdateReward needs tier positions to find the previous
        // tier.
        _needScores = Util.ParseStringToIntList(config.NeedScore, Util.splitStrs[1]);
        List<List<int>> rewards = Util.ParseStringToIntArray(config.Reward);
        for (int i = 0; i < _needScores.Count; i++)
        {
            _rewardDic.Add( _needScores[i], rewards[i]);
        }
    }
    
    private void UpdateReward()
    {
        GoldReward.Value = 0;
        // Stops at the first unreached tier in config order: with tiers 100,200,300 and score 150,
        // tier 200's need score and rewards are shown.
        foreach (var (needScore, reward) in _rewardDic)
        {
            if (SheepScore.Value < needScore)  //弹出需要分数最低的并且没有获得的奖励
            {
                RewardNeedScore.Value = needScore;
                GoldReward.Value = reward[0];
                TimeReward.Value = reward[1];
                break;
            }
        }
        // All tiers reached, or the found tier pays 0 gold: the last tier is shown instead, so at
        // score 350 tier 300 is displayed.
        if (GoldReward.Value == 0)
        {
            var last = _rewardDic.Last();
            RewardNeedScore.Value = last.Key;
            GoldReward.Value = last.Value[0];
            TimeReward.Value = last.Value[1];
        }

        // Claimable is the tier before the shown one, or the last tier once it is reached. With
        // tiers 100,200,300 and score 150: showing 200, claimable 100.
        var needIndex = _needScores.IndexOf(RewardNeedScore.Value);
        var canGetScore = _needScores[needIndex > 0 ? needIndex - 1 : 0];
        if (SheepScore.Value >= _needScores[^1])
        {
            canGetScore=_needScores[^1];
        }
        // Below the first threshold nothing is assigned: score 50 gives canGetScore 100, and
        // SheepCanGetScore keeps its previous value.
        if (SheepScore.Value >= canGetScore)
        {
            SheepCanGetScore.Value = canGetScore;
        }
    }

    /// <summary>
    /// Zeroes SheepCanGetScore, then returns the gold and time of the tier keyed by score; a score
    /// that is not a configured threshold throws KeyNotFoundException.
    /// </summary>
    public void GotReward(int score,out int gold,out int time)
    {
        SheepCanGetScore.Value = 0;
        gold = _rewardDic[score][0];
        time = _rewardDic[score][1];
    }
    #endregion
}
