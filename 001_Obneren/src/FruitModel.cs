/*
 * Runs a weighted fruit draw whose odds depend on the last saved score. InitConfig finds the
 * FruitConfig whose score range contains that score and loads its ratio group and two skill
 * configs. GetRandomFruit then weights each item by how often its type has already been picked.
 * Scores are saved, and MaxFruitScore tracks the highest FruitTotalScore seen; GetColorScoreStr
 * splits a zero-padded score into two color tags.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;

public class FruitModel : AbstractModel
{
    public BindableProperty<int> LastScore = new BindableProperty<int>(0);
    public BindableProperty<int> FruitTotalScore = new BindableProperty<int>(0);
    public BindableProperty<int> CurrentFruitScore = new BindableProperty<int>(0);
    /// <summary>
    /// Not loaded from storage; it starts at 0 and is raised by the FruitTotalScore listener.
    /// </summary>
    public BindableProperty<int> MaxFruitScore = new BindableProperty<int>(0);
    public readonly int MaxScore = 999999;


    private IStorage _storage;
    private List<FruitRatioConfig> _fruitRatioConfigs;
    public FruitSkillConfig FruitSkillConfig;
    public FruitSkillConfig LuckSkillConfig;

    protected override void OnInit()
    {
        _storage = this.GetUtility<IStorage>();
        _storage.InitValue(LastScore, "LastScore", 0);
        _storage.InitValue(FruitTotalScore, "FruitTotalScore", 0);
        _storage.InitValue(CurrentFruitScore, "CurrentFruitScore", 0);
        InitConfig(LastScore.Value);
        // RegisterWithInitValue invokes the callback at once with the loaded total, so
        // MaxFruitScore starts at the saved value.
        FruitTotalScore.RegisterWithInitValue(score =>
        {
            if (score > MaxFruitScore.Value)
            {
                MaxFruitScore.Value = score;
            }
        });
    }

    /// <summary>
    /// Both ends of each range are inclusive, and the first match wins. With ranges [0,100] and
    /// [101,500], a last score of 150 selects the second. If no range matches, fruitConfig stays
    /// null.
    /// </summary>
    public void InitConfig(int lastScore)
    {
        var configs = ConfigLoader.GetConfigsList<FruitConfig>();
        FruitConfig fruitConfig = null;
        foreach (var config in configs)
        {
            var scoreRange = Util.ParseStringToIntList(config.LatScoreRange);
            if (lastScore >= scoreRange[0] && lastScore <= scoreRange[1])
            {
                fruitConfig = config;
                break;
            }
        }

        _fruitRatioConfigs = ConfigLoader.GetConfigsList<FruitRatioConfig>().FindAll(x => x.GroupId == fruitConfig.RatioGroupId);
        InitSkillConfig(fruitConfig);
    }

    /// <summary>
    /// 得到一次随机结果
    /// </summary>
    /// <param name="selectCounts">已选择项目的次数</param>
    public FruitItem GetRandomFruit(Dictionary<FruitType, int> selectCounts, List<FruitItem> items)
    {
        FruitItem randomItem = null;
        var sumWeight = 0;
        var sumWeightArray = new List<int>();

        // The weight bands below are built in this shuffled order, and randomItem is taken from
        // the shuffled list.
        items = Util.RandomListNoRepeat2(items, items.Count);
        foreach (var item in items)
        {
            var config = _fruitRatioConfigs.Find(x => x.Type == item.type);
            int weight = config.InitWeight;
            selectCounts.TryGetValue(config.Type, out var selectCount);

            // Weight starts at InitWeight. For a type already picked, the first of the three count
            // ranges that contains selectCount sets Ratio1, Ratio2 or Ratio3; outside all three,
            // InitWeight stays. With Counts1 [1,2] and Ratio1 5, a type picked twice weighs 5.
            if (selectCount > 0)
            {
                var counts1 = Util.ParseStringToIntList(config.Counts1);
                if (selectCount >= counts1[0] && selectCount <= counts1[1])
                {
                    weight = config.Ratio1;
                }
                else
                {
                    var counts2 = Util.ParseStringToIntList(config.Counts2);
                    if (selectCount >= counts2[0] && selectCount <= counts2[1])
                    {
                        weight = config.Ratio2;
                    }
                    else
                    {
                        var counts3 = Util.ParseStringToIntList(config.Counts3);
                        if (selectCount >= counts3[0] && selectCount <= counts3[1])
                        {
                            weight = config.Ratio3;
                        }
                    }
                }
            }

            sumWeight += weight;
            sumWeightArray.Add(sumWeight);
        }

        // Cumulative walk: weights 10, 5, 5 give bounds 10, 15, 20, and a roll of 12 picks the
        // second item. If every weight is zero, no bound exceeds the roll and null is returned.
        var randomNumber = Random.Range(0, sumWeight);
        for (int j = 0; j < sumWeightArray.Count; j++)
        {
            if (randomNumber < sumWeightArray[j])
            {
                randomItem = items[j];
                break;
            }
        }

        return randomItem;
    }

    /// <summary>
    /// SkillGroupId parses into rows; GetIndexByWeight picks a row, and that row's first element is
    /// the group ID. The luck skill uses LuckGroupId directly. A group ID of zero or less gives a
    /// null skill.
    /// </summary>
    private void InitSkillConfig(FruitConfig config)
    {
        var configs = Util.ParseStringToIntArray(config.SkillGroupId);
        var index = this.GetModel<GameModel>().GetIndexByWeight(configs);
        var groupId = configs[index][0];
        FruitSkillConfig = GetRandomSkillConfig(groupId);
        LuckSkillConfig = GetRandomSkillConfig(config.LuckGroupId);
    }

    private FruitSkillConfig GetRandomSkillConfig(int groupId)
    {
        if (groupId > 0)
        {
            var configs = ConfigLoader.GetConfigsList<FruitSkillConfig>().FindAll(x => x.GroupId == groupId);
            configs = Util.RandomListNoRepeat2(configs, configs.Count);
            return this.GetModel<GameModel>().GetRandomConfigByWeight(configs, c => c.Weight);
        }

        return null;
    }

    /// <summary>
    /// 得到拼接过后的颜色字符串
    /// </summary>
    public string GetColorScoreStr(int score, int num, bool allGray = false)
    {
        var scoreStr = score.ToString($"D{num}");
        var str = string.Empty;
        if (allGray)
        {
            str = "<color=#585858>" + scoreStr + "</color>";
        }
        else
        {
            int i;
            for (i = 0; i < scoreStr.Length; i++)
            {
                if (scoreStr[i] != '0')
                {
                    break;
                }
            }

            if (i == scoreStr.Length)
            {
                i = scoreStr.Length - 1;
            }

            str = "<color=#585858>" + scoreStr.Substring(0, i) + "</color><color=#FF5D46>" + scoreStr.Substring(i) + "</color>";
        }

        return str;
    }
}
