/*
 * Drives the Tetris panel around a score-tiered reward: score thresholds come from the config's
 * NeedScore and gold/time pairs per tier from its Reward. MainController runs the game itself.
 * SetScore stores the score and recomputes the tier, and reaching the last threshold ends the run
 * with the highest reward. Play and restart reset the score and speed text and restart the
 * controller. Claiming early or reaching the top both go through ShowGameOver, which adds gold to
 * Money and time to BoostTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using TMPro;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using DG.Tweening;

public class Tetris : UIPanel
{
    /// <summary>
    /// Set in Awake, so it points to the last panel that woke.
    /// </summary>
    public static Tetris instance;
    [SerializeField] private Button close;
    [SerializeField] private Button btnDesc;
    [SerializeField] private Button DescClose;
    public TetrisGameOver GameOver;
    public Transform DescPanel;
    [SerializeField] private Button btnRestart;
    [SerializeField] private Button btnStart;
    [SerializeField] private Button btnGetReward;
    [SerializeField] private TextMeshProUGUI txtTargetScore;
    [SerializeField] private TextMeshProUGUI txtTargetGold;
    [SerializeField] private TextMeshProUGUI txtTargetTime;
    [SerializeField] private TextMeshProUGUI txtSpeedLevel;

    private int RewardGold;
    private int RewardTime;
    private int curScore;
    /// <summary>
    /// Thresholds from NeedScore. SetReward reads index 1 and beyond as reward tiers, and SetScore
    /// treats the last entry as the top score.
    /// </summary>
    private List<int> lstScores;

    private TetrisConfig tetrisConfig;

    [SerializeField] private MainController mainController;
    
    private bool isLevel0;

    private void Awake()
    {
        instance = this;
        tetrisConfig = ConfigLoader.GetConfig<TetrisConfig>(1);
        lstScores = Util.ParseStringToIntList(tetrisConfig.NeedScore, '|');
        btnRestart.onClick.AddListener(OnRestartClick);
        btnGetReward.onClick.AddListener(OnGetClick);
        btnStart.onClick.AddListener(OnPlayClick);
        close.onClick.AddListener(() =>
        {
            transform.SetActive(false);
        });
        DescClose.onClick.AddListener(() =>
        {
            DescPanel.SetActive(false);
        });
        btnDesc.onClick.AddListener(() =>
        {
            DescPanel.SetActive(true);
        });
        GameOver.transform.SetActive(false);
        
        btnStart.gameObject.SetActive(true);
        btnRestart.gameObject.SetActive(false);
        
        DescPanel.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
        SetReward();
    }

    private void OnEnable()
    {
        
    }

    /// <summary>
    /// Finds the highest threshold the current score has reached. Example with thresholds 0|100|300
    /// and score 150: indexes 0 and 1 are reached and 300 is not, so curIndex is 1. A score below
    /// index 1 leaves curIndex at 0, which marks level 0.
    /// </summary>
    public void SetReward()
    {
        //拿到当前奖励段
        var curIndex = 0;
        for (int i = 0; i < lstScores.Count; i++)
        {
            if (curScore < lstScores[i])
            {
                break;
            }
            curIndex = i;
        }

        //处理level0
        isLevel0 = true;
        if (curIndex == 0)
        {
            // Level 0 still reads the tier-1 reward so the labels show what the first tier pays;
            // the claim button stays disabled and ShowGameOver pays nothing.
            curIndex = 1;
        }
        else
        {
            isLevel0 = false;
        }
        
        var rewardStrigns = Util.ParseStringToStringList(tetrisConfig.Reward, '|');
        var rewardStr = rewardStrigns[curIndex];
        // Each reward entry is split again with the default separator: the first number is gold
        // and the second is time.
        RewardGold = Util.ParseStringToIntList(rewardStr)[0];
        RewardTime = Util.ParseStringToIntList(rewardStr)[1];

        if (isLevel0)
        {
            btnGetReward.interactable = false;
        }
        else
        {
            btnGetReward.interactable = true;
        }
        txtTargetGold.text = RewardGold.ToString();
        txtTargetTime.text = string.Format(LocalizationManager.Instance.Get(57, txtTargetTime, null, RewardTime.ToString()), RewardTime);

        //next
        var nexIndex = curIndex + 1;
        // The shown target is the next tier's threshold, held at the last entry once the top is
        // reached; in the example, score 150 targets 300.
        if (nexIndex > lstScores.Count - 1)
        {
            nexIndex = lstScores.Count - 1;
        }

        if (isLevel0)
        {
            nexIndex = 1;
        }
        
        txtTargetScore.text = LocalizationManager.Instance.Get(8004, txtTargetScore, lstScores[nexIndex].ToString()) + lstScores[nexIndex].ToString();
        
    }

    public void SetSpeedLevel(int value)
    {
        txtSpeedLevel.text = LocalizationManager.Instance.Get(8117, txtSpeedLevel, value.ToString()) + value.ToString();
    }

    public void SetScore(int value)
    {
        curScore = value;
        SetReward();
        // Reaching the last threshold ends the run at once with the highest-tier reward.
        if (value >= lstScores[lstScores.Count - 1])
        {
            ShowHighestGet();
        }
    }

    private void OnRestartClick()
    {
        mainController.OnReplayClick();
        curScore = 0;
        SetReward();
        txtSpeedLevel.text = LocalizationManager.Instance.Get(8117, txtSpeedLevel, 1.ToString()) + 1.ToString();
        mainController.Restart();
        GameOver.transform.SetActive(false);
    }

    public void OnGetClick()
    {
        ShowGameOver(false);
    }

    public void ShowHighestGet()
    {
        Sound.instance.Play(Sound.Others.EndGame);
        ShowGameOver(true);
    }

    private void ShowGameOver(bool isHighest)
    {
        // Stops the game before paying out. Gold goes to Money only when it is positive; otherwise
        // tip 8116 is shown.
        mainController.SetOver();
        if (isLevel0)
        {
            RewardGold = 0;
            RewardTime = 0;
        }
        
        if (RewardGold > 0)
        {
            GameOver.transform.SetActive(true);
            GameOver.Init(RewardGold, RewardTime, isHighest);
            this.GetModel<GameModel>().Money.Value += RewardGold;
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8116), true);
        }

        if (RewardTime > 0)
        {
            // RewardTime is multiplied by 60 before it is added to BoostTime, so 2 becomes 120.
            int bonusTime = RewardTime * 60;
            this.GetModel<GameModel>().BoostTime.Value += bonusTime;
        }
        
        // Blocks a second claim until SetReward enables the button again.
        btnGetReward.interactable = false;
    }

    /// <summary>
    /// Does the same reset as OnRestartClick and also swaps the start button for the restart
    /// button.
    /// </summary>
    private void OnPlayClick()
    {
        mainController.OnReplayClick();
        curScore = 0;
        SetReward();
        txtSpeedLevel.text = LocalizationManager.Instance.Get(8117, txtSpeedLevel, 1.ToString()) + 1.ToString();
        mainController.Restart();
        btnStart.SetActive(false);
        btnRestart.SetActive(true);
        GameOver.transform.SetActive(false);
    }
}
