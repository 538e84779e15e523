/*
 * Tracks a screw puzzle session: current and best score, per-skill use counts and the reward tier
 * shown for the current score. OnInit loads skill cost lists and the per-action score from config,
 * builds the reward table, then registers a listener that refreshes the reward fields and raises
 * MaxScrewScore whenever ScrewScore changes. AddScore and Clear drive that listener, and skill
 * costs climb with each UseSkill until the cost list runs out.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;

public class ScrewPuzzleModel : AbstractModel
{
    /// <summary>
    /// Skill type to its cost list; the index into the list is how many times that skill was used
    /// this session.
    /// </summary>
    private Dictionary<int, List<int>> _skillCosts = new Dictionary<int, List<int>>();

    private Dictionary<int, int> _usedSkillDic = new Dictionary<int, int>();

    private IStorage _storage;
    public BindableProperty<int> ScrewScore = new BindableProperty<int>(0);
    public BindableProperty<int> MaxScrewScore = new BindableProperty<int>(0);
    private int _addScore;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        _storage.InitValue(ScrewScore, nameof(ScrewScore), 0);
        _storage.InitValue(MaxScrewScore, nameof(MaxScrewScore), 0);

        List<ScrewSkillConfig> screwSkillConfigs = ConfigLoader.GetConfigsList<ScrewSkillConfig>();
        _skillCosts = new Dictionary<int, List<int>>();
        foreach (var configInfo in screwSkillConfigs)
        {
            _skillCosts.Add(configInfo.Type, Util.ParseStringToIntList(configInfo.Cost));
        }
        // Fixed amount each AddScore call adds.
        _addScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.ScrewPlusScore).Value;
        // Built before the listener registers, because RegisterWithInitValue runs UpdateReward at
        // once and needs the table filled.
        InitReward();
        ScrewScore.RegisterWithInitValue(score =>
        {
            UpdateReward();
            if (score > MaxScrewScore.Value)
            {
                MaxScrewScore.Value = score;
            }
        });
    }

    public int GetSkillUseCount(int type)
    {
        // A skill never used reports 0.
        _usedSkillDic.TryGetValue(type, out int c);
        return c;
    }

    public void Clear()
    {
        ScrewScore.Value = 0;
        _usedSkillDic.Clear();
    }

    public int GetSkillCost(int type)
    {
        int useCount = GetSkillUseCount(type);
        _skillCosts.TryGetValue(type, out List<int> costs);
        int result = 0;
        // Past the end of the list the last cost repeats: with costs 10,20,30, the fourth and
        // later uses all cost 30.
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
        // TryAdd seeds the count at 0 so the increment also works on first use.
        _usedSkillDic.TryAdd(type, 0);
        _usedSkillDic[type]++;
    }

    public void AddScore()
    {
        ScrewScore.Value = ScrewScore.Value + _addScore;
    }
    
    #region 未获得奖励相关逻辑
    private Dictionary<int, List<int>> _rewardDic = new Dictionary<int, List<int>>();
    public BindableProperty<int> GoldReward = new BindableProperty<int>(0);
    public BindableProperty<int> TimeReward = new BindableProperty<int>(0);
    public BindableProperty<int> RewardNeedScore = new BindableProperty<int>(0);

    private void InitReward()
    {
        ScrewRewardConfig config = ConfigLoader.GetConfig<ScrewRewardConfig>(1);
        // The i-th threshold is paired with the i-th reward entry, read as [gold, time];
        // LowestNeedScore returns the first threshold added, which is the lowest only if config
        // lists them ascending.
        List<int> needScores = Util.ParseStringToIntList(config.NeedScore, Util.splitStrs[1]);
        List<List<int>> rewards = Util.ParseStringToIntArray(config.Reward);
        for (int i = 0; i < needScores.Count; i++)
        {
            // Dictionary.Add throws on a repeated threshold.
            _rewardDic.Add(needScores[i], rewards[i]);
        }
    }

    public int LowestNeedScore()
    {
        return _rewardDic.First().Key;
    }

    private void UpdateReward()
    {
        GoldReward.Value = 0;
        RewardNeedScore.Value = 0;
        // With tiers 100,200,300 and score 150, RewardNeedScore becomes 200, the first unreached
        // tier, while gold and time come from 100, the last reached tier; at 350 every tier is
        // reached, so tier 300 pays and RewardNeedScore stays 0.
        foreach (var (needScore, reward) in _rewardDic)
        {
            if (ScrewScore.Value < needScore)  //弹出需要分数最低的并且没有获得的奖励
            {
                if (RewardNeedScore.Value == 0)
                {
                    RewardNeedScore.Value = needScore;
                }
            }
            else
            {
                GoldReward.Value = reward[0];
                TimeReward.Value = reward[1];
            }
        }
        // Taken when no tier is reached or the reached tier pays 0 gold: below the first threshold
        // the first tier is shown in full, otherwise the last.
        if (GoldReward.Value == 0)
        {
            if (ScrewScore.Value < _rewardDic.First().Key)
            {
                RewardNeedScore.Value = _rewardDic.First().Key;
                GoldReward.Value = _rewardDic.First().Value[0];
                TimeReward.Value = _rewardDic.First().Value[1];
            }
            else
            {
                RewardNeedScore.Value = _rewardDic.Last().Key;
                GoldReward.Value = _rewardDic.Last().Value[0];
                TimeReward.Value = _rewardDic.Last().Value[1];
            }
        }
        
    }
    #endregion
}
