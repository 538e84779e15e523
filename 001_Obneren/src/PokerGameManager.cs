/*
 * Runs a six-seat Texas hold'em table in which seat 4 is driven by the on-screen buttons and every
 * other seat plays through its own DoAction. A hand flows StartPlayGame or StartNextGame, then
 * InitializeNewGame, then DealPlayerCards, which moves the dealer button, deals two cards per seat
 * and runs GameLoop. GameLoop posts blinds, plays up to four betting streets through ExecuteRound
 * with flop, turn and river dealt in between, then settles the pot in CalcCard and ends in
 * GameOver. The per-street flags on each PokePlayer, together with currentChip, bHasAddChip and
 * curActionIndex, are shared between the async loop and the button handlers. Table money,
 * difficulty and star level are stored in PokeModel, and cashing out moves seat 4's table money
 * into GameModel.Money.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using QFramework;
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// 处理牌局逻辑的类
public class PokerGameManager : UIPanel
{
    /// <summary>
    /// Set in Awake, so it refers to whichever panel woke most recently.
    /// </summary>
    public static PokerGameManager instance;
    private const string iconPath = "Icon/21点/"; // 图标的路径
    private List<Card> cards = new List<Card>();  // 用于保存所有的牌
    public List<PokePlayer> lstPlayers;  // 玩家列表
    private List<Card> PublicCards = new List<Card>(); // 公共牌
    private bool bIsReturnMoneyDone = true;//是否执行完重开
    [HideInInspector] public bool bIsGameOver = false;  // 游戏是否结束
    [SerializeField]
    private Transform CardDeck, PublicDealer;
    [SerializeField]
    private PokeRewardPanel RewardPanel; // 奖励面板
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnDesc;
    [SerializeField]
    private Button btnDescClose;
    [SerializeField]
    private Transform DescPanel;
    [SerializeField]
    private Transform tranPublicCards; // 公共牌区域
    [SerializeField]
    private TextMeshProUGUI txtRewardMoney; // 奖励金额文本
    [SerializeField]
    private TextMeshProUGUI txtRewardTime; // 奖励次数文本
    public TextMeshProUGUI txtTotalOutChip; // 总筹码输出文本
    [SerializeField]
    private TextMeshProUGUI txtCardType; // 牌型文本
    /// <summary>
    /// Seat index of the dealer button. SetBlindPositions derives both blinds from it, and GameOver
    /// moves it one seat on after every hand.
    /// </summary>
    [HideInInspector]
    public int nDealerIndex;
    /// <summary>
    /// Amount each seat must match on the current street. It starts as the configured BigChip and
    /// is raised to the raiser's currentRoundBet by HandleRaise.
    /// </summary>
    [HideInInspector]
    public int currentChip; // 当前筹码
    [HideInInspector] public int curDiff; // 当前难度   
    [HideInInspector] public int curStar = 0;  // 当前星级
    [HideInInspector] public int nRound = 0;       // 当前回合
    [HideInInspector] public bool bHasAddChip = false; // 是否已加注
    [HideInInspector] public int nAddIndex;     // 上一次加注的玩家索引       
    [SerializeField]
    private Button btnStart;       // 开始游戏
    [SerializeField]
    private Button btnPass;        // 过牌按钮
    [SerializeField]
    private Button btnAdd;         // 加注按钮
    [SerializeField]
    private Button btnGiveUp;      // 弃牌按钮
    [SerializeField]
    private Button btnFollow;      // 跟注按钮
    [SerializeField]
    private TextMeshProUGUI txtMoneyLimit; // 金额限制文本
    [SerializeField]
    private Transform StarsPar; // 星星容器   
    [SerializeField]
    private List<Toggle> togDifflst; // 难度选择列表  
    [SerializeField]
    private Button btnRestart;     // 重新开始按钮  
    [SerializeField]
    private TextMeshProUGUI txtAddValue; 
    [SerializeField]
    private TextMeshProUGUI txtFollowValue;

    private int nTotalOutMoney = 0; // 总筹码输出
    private int mSmallChipIndex = 0;    // 小盲注索引
    private int mBigChipIndex = 0;      // 大盲注索引
    /// <summary>
    /// Seat whose turn it is in ExecuteRound, always kept in the range 0 to lstPlayers.Count - 1 by
    /// modulo.
    /// </summary>
    private int curActionIndex; // 当前行动索引
    private int nRewardMoney; // 奖励金额
    private int nRewardTime; // 奖励次数

    /// <summary>
    /// True from InitializeNewGame until the first deal completes, so SetPlayerCard sets up table
    /// money only for the opening hand of a session and not for later hands.
    /// </summary>
    private bool IsFirstGame = false;//是否是第一次游戏

    /// <summary>
    /// When true, PlayerSelect checks for seat 4 without showing buttons, and CalcCard caps seat
    /// 4's winnings at twice its stake and pays them to the wallet instead of the table.
    /// </summary>
    [HideInInspector]
    public bool bIsNoMoney;

    /// <summary>
    /// Picks an opening dealer seat, hides the dealer button and rules panel, binds all button
    /// handlers, and leaves restart disabled until a hand has ended.
    /// </summary>
    void Awake()
    {
        instance = this;

        int[] faceValues = { 0, 1, 2, 3, 5 };

        // 随机选择一个面值
        int randomIndex = UnityEngine.Random.Range(0, faceValues.Length);
        nDealerIndex = faceValues[randomIndex];

        Extensions.SetActive(PublicDealer, false);
        SetupButtonListeners();
        btnRestart.interactable = false;
        Extensions.SetActive(DescPanel, false);
    }

    /// <summary>
    /// Button handlers only change state. Betting buttons feed OnPlayerAction, OnPlayerRaise or
    /// OnPlayerCall, which mark seat 4 as acted so the awaiting ExecuteRound can continue.
    /// </summary>
    private void SetupButtonListeners()
    {
        btnClose.onClick.AddListener(() => { transform.SetActive(false); });

        btnDesc.onClick.AddListener(() => { Extensions.SetActive(DescPanel, true); });

        btnDescClose.onClick.AddListener(() => { Extensions.SetActive(DescPanel, false); });

        btnRestart.onClick.AddListener(OnRestartClick);
        btnPass.onClick.AddListener(() => { OnPlayerAction(EM_PokerAction.Check); });

        btnAdd.onClick.AddListener(OnPlayerRaise);

        btnGiveUp.onClick.AddListener(() => { OnPlayerAction(EM_PokerAction.Fold); });

        btnFollow.onClick.AddListener(OnPlayerCall);

        btnStart.onClick.AddListener(StartPlayGame);

        for (int i = 0; i < togDifflst.Count; i++)
        {
            // Copied per iteration because the lambda would otherwise capture the shared loop
            // variable and every toggle would see the final count.
            int index = i; 
            togDifflst[i].onValueChanged.AddListener((x) =>
            {
                if (x)
                {
                    // Toggle position 0 maps to difficulty 1, which is the id used for the
                    // PokeConfig lookup. RefreshDiff then resets the star to 0 and reloads the
                    // reward for that difficulty.
                    curDiff = index + 1;
                    this.GetModel<PokeModel>().CurDiff.Value = curDiff;

                    RefreshDiff();
                    Extensions.SetActive(togDifflst[index].transform.Find("image"), true);
                    return;
                }
                Extensions.SetActive(togDifflst[index].transform.Find("image"), false);

            });
        }
    }

    /// <summary>
    /// Handles Check and Fold from seat 4. Check falls through to OnPlayerActionCompleted, which
    /// marks the seat as acted.
    /// </summary>
    private void OnPlayerAction(EM_PokerAction action)
    {
        // Ignores further clicks once seat 4 has acted this street, so a double click cannot act
        // twice.
        if (lstPlayers[4].hasActedThisRound)
            return;

        switch (action)
        {
            case EM_PokerAction.Check:
                {
                    lstPlayers[4].Pass();
                    break;
                }
            // Folding ends the hand at once, without waiting for the remaining AI turns: the pot
            // goes to the best remaining hand, and the betting loop waiting on this turn stops.
            case EM_PokerAction.Fold:
                {
                    lstPlayers[4].GiveUp();
                    lstPlayers[4].hasActedThisRound = true;
                    CalcCard();
                    GameOver();
                    return;
                }
        }
     

        OnPlayerActionCompleted(action);
    }

    /// <summary>
    /// Seat 4 always raises by the fixed configured amount from GetAddValue. Nothing changes when
    /// its table money is below that amount, and only a tip is shown.
    /// </summary>
    public void OnPlayerRaise()
    {
        int nAddValue = GetAddValue();
        // Example: with an AddValue of 200 and 150 in table money, the raise is refused and the
        // buttons stay visible.
        if (lstPlayers[4].LocalMoney < nAddValue)
        {
            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8267, transform), transform);
            return;
        }

        HideAllButtons();

        lstPlayers[4].AddChip(nAddValue);
        OnPlayerActionCompleted(EM_PokerAction.Raise);

        // Reopens the street for every seat still in, so each must answer the raise before
        // AllPlayersActed can be true again.
        foreach (var player in lstPlayers.Where(p => !p.isFold && p.index != 4))
        {
            player.hasActedThisRound = false;
        }
    }

    public void OnPlayerRaise(PokePlayer raiser)
    {
        bHasAddChip = true;
        nAddIndex = raiser.index;

        foreach (var player in lstPlayers.Where(p => !p.isFold && !p.hasActedThisRound && p.index != raiser.index))
        {
            player.hasActedThisRound = false;
        }
        curActionIndex = raiser.index % lstPlayers.Count;
    }

    /// <summary>
    /// Follow reports whether the call went through. The buttons are hidden and the turn is
    /// completed only in that case, so a failed call leaves seat 4 to choose again.
    /// </summary>
    private void OnPlayerCall()
    {
        if (lstPlayers[4].Follow())
        {
            HideAllButtons();
            OnPlayerActionCompleted(EM_PokerAction.CallBlind);
        }
    }

    /// <summary>
    /// Restores the saved difficulty and star from PokeModel. When seat 4 still has saved table
    /// money, it resumes straight into a new hand that uses that saved money, which is why
    /// DealPlayerCards is called with false.
    /// </summary>
    public async override void Start()
    {
        base.Start();

        var model = this.GetModel<PokeModel>();

        bool bOpenPokerPanel = false;
        if (model != null)
        {
            // A positive saved balance for seat 4 is treated as an unfinished session. Otherwise
            // the panel starts fresh at difficulty 1 and star 0.
            if (model.lstLocalMoney[4] > 0)
            {
                bOpenPokerPanel = true;

                this.curDiff = model.CurDiff.Value;
                // Setting isOn to false and then true forces onValueChanged to fire even when the
                // toggle was already on, so RefreshDiff always runs. RefreshDiff zeroes the star,
                // so the saved star is read first and put back with its reward.
                int nSavedStar = model.CurStar.Value;
                this.togDifflst[model.CurDiff.Value - 1].isOn = false;
                this.togDifflst[model.CurDiff.Value - 1].isOn = true;

                curStar = nSavedStar;
                model.CurStar.Value = curStar;
                var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);
                SetReward(ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar));
            }
            else
            {
                curDiff = 1;
                model.CurDiff.Value = curDiff;
                this.togDifflst[0].isOn = false;
                this.togDifflst[0].isOn = true;
                curStar = 0;
                model.CurStar.Value = curStar;
            }
        }
        else
        {
            curDiff = 1;
            model.CurDiff.Value = curDiff;
            this.togDifflst[0].isOn = false;
            this.togDifflst[0].isOn = true;
            curStar = 0;
            model.CurStar.Value = curStar;
        }

        RefreshStar();

        ResetGameState();
        if (bOpenPokerPanel)
        {
            bIsReturnMoneyDone = false;
            foreach (var item in togDifflst)
            {
                item.interactable = false;
            }
            foreach (var lstPlayer in lstPlayers)
            {
                lstPlayer.ShowCardType(false);
            }
            btnStart.SetActive(false);
            btnRestart.interactable = false;
            ResetPlayerStates();
            // The dealer can land on any of the six seats here, seat 4 included.
            int[] faceValues = { 0, 1, 2, 3, 4, 5 };

            // 随机选择一个面值
            int randomIndex = UnityEngine.Random.Range(0, faceValues.Length);
            nDealerIndex = faceValues[randomIndex];
            InitializeNewGame();
            curStar = this.GetModel<PokeModel>().CurStar.Value;
            RefreshStar();
            // Passing false makes SetPlayerCard call SetSaveMoney instead of InitMoney, so every
            // seat keeps its stored balance.
            await DealPlayerCards(false);
        }
    }

    private void SetCloseInteractable(bool flag)
    {
    }

    /// <summary>
    /// Puts the table into an idle state with the start button showing. bIsGameOver is set to true
    /// so that no running loop continues.
    /// </summary>
    private void ResetGameState()
    {
        bIsGameOver = true;
        PublicCards.Clear();
        btnStart.SetActive(true);
        RefreshStar();
        HideAllButtons();

        // 重置玩家状态
        foreach (var player in lstPlayers)
        {
            player.HideCard();
            player.HideActionShow();
        }

        // 清空公共牌
        foreach (Transform card in tranPublicCards)
        {
            card.SetActive(false);
        }

        txtTotalOutChip.text = "0";
    }


    /// <summary>
    /// Starts the first hand of a session. It refuses only when both the wallet and seat 4's table
    /// money are below the difficulty's PlayerMaxMoney. It then locks the difficulty toggles until
    /// a restart.
    /// </summary>
    public async void StartPlayGame()
    {
        int nFreeLimit = ConfigLoader.GetConfig<PokeConfig>(curDiff).PlayerMaxMoney;

        // Example: with a limit of 1000, a wallet of 800 and table money of 1200, play is allowed
        // because one of the two is enough.
        if (this.GetModel<GameModel>().Money.Value < nFreeLimit && lstPlayers[4].LocalMoney < nFreeLimit)
        {
            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8267, transform), transform);
            GameOver();
            return;
        }
        bIsNoMoney = false;
        bIsReturnMoneyDone = false;
        foreach (var item in togDifflst)
        {
            item.interactable = false;
        }
        foreach (var lstPlayer in lstPlayers)
        {
            lstPlayer.ShowCardType(false);
        }
        btnStart.SetActive(false);
        btnRestart.interactable = false;
        ResetPlayerStates();
        InitializeNewGame();
        await DealPlayerCards();
    }

    // 重做
    public async void OnOverClick()
    {
        // Cash-out guard. bIsReturnMoneyDone is false while a session holds table money, so a
        // second call does nothing.
        if (bIsReturnMoneyDone) return;
        // Set before the OnRestartClick call at the end, so that call only resets the start button
        // and skips a second cash-out.
        bIsReturnMoneyDone = true;

        curStar = 0;
        this.GetModel<PokeModel>().CurStar.Value = curStar;

        ResetGameState();

        btnStart.onClick.RemoveAllListeners();
        btnStart.onClick.AddListener(StartPlayGame);

        int[] faceValues = { 0, 1, 2, 3, 4, 5 };

        // 随机选择一个面值
        int randomIndex = UnityEngine.Random.Range(0, faceValues.Length);
        nDealerIndex = faceValues[randomIndex];

        await UpdateDealer();

        // Seat 4's table money goes back to the wallet. Then every seat's table and stake money
        // are zeroed and saved to PokeModel.
        this.GetModel<GameModel>().Money.Value += lstPlayers[4].LocalMoney;

        TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(8268, transform), lstPlayers[4].LocalMoney), transform);

        // 保存状态
        foreach (var player in lstPlayers)
        {
            player.LocalMoney = 0;
            player.OutMoney = 0;
            this.GetModel<PokeModel>().lstLocalMoney[player.index] = 0;
            this.GetModel<PokeModel>().SaveLocalMoney();
            player.UpdateMoneyDisplay();

        }

        ResetPlayerStates();

        // Resets the start button's label and listener. Its own cash-out is skipped because the
        // flag is already set.
        OnRestartClick();
    }
    /// <summary>
    /// Always resets the start button to StartPlayGame. The cash-out and the unlocking of the
    /// difficulty toggles run only when money has not yet been returned for this session.
    /// </summary>
    public void OnRestartClick()
    {
        (btnStart.transform.GetChild(0).GetComponent<TextMeshProUGUI>()).text = LocalizationManager.Instance.Get(8265, btnStart);

        bIsGameOver = true;
        btnStart.SetActive(true);
        btnStart.onClick.RemoveAllListeners();
        btnStart.onClick.AddListener(StartPlayGame);

        if (bIsReturnMoneyDone) return;
        bIsReturnMoneyDone = true;

        curStar = 0;
        this.GetModel<PokeModel>().CurStar.Value = curStar;

        ResetGameState();

        int[] faceValues = { 0, 1, 2, 3, 4, 5 };

        // 随机选择一个面值
        int randomIndex = UnityEngine.Random.Range(0, faceValues.Length);
        nDealerIndex = faceValues[randomIndex];
        PublicDealer.SetActive(false);

        // Same cash-out as in OnOverClick: the wallet gains seat 4's table money and all seats are
        // zeroed in PokeModel.
        this.GetModel<GameModel>().Money.Value += lstPlayers[4].LocalMoney;

        TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(8268, transform), lstPlayers[4].LocalMoney), transform);

        // 保存状态
        foreach (var player in lstPlayers)
        {
            player.LocalMoney = 0;
            player.OutMoney = 0;
            this.GetModel<PokeModel>().lstLocalMoney[player.index] = 0;
            this.GetModel<PokeModel>().SaveLocalMoney();
            player.UpdateMoneyDisplay();
            player.HideActionShow();
            player.ShowCardType(false);
        }
        SetCloseInteractable(true);
        ResetPlayerStates();

        // Difficulty can change again only here, after table money has been returned.
        foreach (var item in togDifflst)
        {
            item.interactable = true;
        }
        HideAllButtons();
    }

    /// <summary>
    /// Deals the next hand of a running session. It stops with GameOver when seat 4 cannot cover
    /// the AddValue of the first chip config in the difficulty's reward group, or when CheckMoney
    /// finds too few seats able to pay the big blind.
    /// </summary>
    private async UniTask StartNextGame()
    {
        SetCloseInteractable(false);
        var config = ConfigLoader.GetConfig<PokeConfig>(curDiff);
        // Uses element 0 of the group's chip configs, not the one for the current star.
        int currentChipConfigAddValue = ConfigLoader.GetConfigsList<PokeChipConfig>().FindAll(x => x.HardGroupID == config.RewardID)[0].AddValue;

        if (lstPlayers[4].LocalMoney < currentChipConfigAddValue)
        {
            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8272, transform), transform);
            GameOver();
            SetCloseInteractable(true);
            return;
        }
        if (!CheckMoney())
        {

            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(9106, transform), transform);
            GameOver();
            SetCloseInteractable(true);
            return;
        }
        bIsNoMoney = false;
        bIsReturnMoneyDone = false;
        nAddIndex = -1;
        bHasAddChip = false;
        nRound = 1;
        PublicCards.Clear();
        bIsGameOver = false;
        btnRestart.interactable = false;
        btnStart.SetActive(false);

        
        foreach (Transform card in tranPublicCards)
        {
            card.SetActive(false);
        }
        var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);
        var chipConfig = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar);
        currentChip = chipConfig.BigChip;
        foreach (var lstPlayer in lstPlayers)
        {
            lstPlayer.ShowCardType(false);
            lstPlayer.HideActionShow();
        }

        InitCards();
        ResetPlayerStates();
        InitializeNewGame();

        await UpdateDealer();

        // Cleared after InitializeNewGame has set it, so the deal does not reinitialise money
        // mid-session.
        IsFirstGame = false;

        await DealPlayerCards();

        SetCloseInteractable(true);
    }

    /// <summary>
    /// Resets the per-hand state and rebuilds the 52-card deck. It loads the big blind for the
    /// current difficulty and star and places the blinds relative to nDealerIndex. It must run
    /// before PostBlinds reads currentChip and the blind seats.
    /// </summary>
    private void InitializeNewGame()
    {
        nAddIndex = -1;
        bHasAddChip = false;
        nRound = 1;
        PublicCards.Clear();
        bIsGameOver = false;
        // Marks this as the opening deal, so SetPlayerCard will set up each seat's money.
        IsFirstGame = true;

        foreach (Transform card in tranPublicCards)
        {
            card.SetActive(false);
        }
        var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);
        var chipConfig = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar);
        currentChip = chipConfig.BigChip;
        InitCards();
        SetBlindPositions();
    }

    /// <summary>
    /// Runs one hand after the cards are dealt: blinds, then betting streets. If no early end set
    /// bIsGameOver, it finishes with a showdown.
    /// </summary>
    private async UniTask GameLoop()
    {
        SetCloseInteractable(false);

        await PostBlinds();
        // Trace: nRound 1 is pre-flop betting. Raising it to 2 deals the flop, 3 the turn and 4
        // the river, each followed by a betting round. Going to 5 deals nothing and ends the loop,
        // so there are four betting rounds.
        while (nRound < 5 && !bIsGameOver)
        {
            await ExecuteRound();

            if (nRound < 5 && !bIsGameOver)
            {
                nRound++;
                foreach (var lstPlayer in lstPlayers)
                {
                    lstPlayer.HideActionShow();
                    lstPlayer.ShowCardType(false);
                }
                await PostPublicCard(nRound);
                ResetPlayerStates();
            }
        }

        if (!bIsGameOver)
        {
            CalcCard();
            GameOver();
        }

        SetCloseInteractable(true);
    }

    /// <summary>
    /// Gives turns in seat order until every seat still in has acted. It waits on the button
    /// handlers for seat 4 and calls DoAction directly for the other seats.
    /// </summary>
    private async UniTask ExecuteRound()
    {
        SetCloseInteractable(false);

        // Each street opens at the seat after the big blind, not after the dealer.
        curActionIndex = (mBigChipIndex + 1) % lstPlayers.Count;

        while (!AllPlayersActed() && !bIsGameOver)
        {
            HideAllButtons();

            var currentPlayer = lstPlayers[curActionIndex];

            if (!currentPlayer.isFold)
            {
                // Seat 4 takes its turn through the buttons. The loop polls until a handler sets
                // hasActedThisRound, and a fold ends the hand through GameOver, so the check after
                // the wait exits.
                if (currentPlayer.index == 4)
                {
                    PlayerSelect();
                    await UniTask.WaitUntil(() => currentPlayer.hasActedThisRound);
                    if (bIsGameOver) break;
                    await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
                }
                else
                {
                    var action = currentPlayer.DoAction();

                    // isSmallChip is set by PostBlinds and cleared by ResetPlayerStates before the
                    // next street, so only in the first betting round does the small-blind seat
                    // always call, whatever it chose.
                    if (currentPlayer.isSmallChip)
                    {
                        action = EM_PokerAction.CallBlind;
                    }
                    Debug.Log("AI" + currentPlayer.index + " 执行:" + action);
                    currentPlayer.lastAction = action;

                    switch (action)
                    {
                        case EM_PokerAction.Check:
                            currentPlayer.Pass();
                            break;
                        case EM_PokerAction.Raise:
                            // Other seats raise by the same configured AddValue as seat 4.
                            currentPlayer.AddChip(GetAddValue());
                            // HandleRaise moves curActionIndex to the raiser. The increment at the
                            // bottom of the loop then gives the turn to the seat after the raiser.
                            // A raise the seat cannot pay ends in a fold or a pass and reopens nobody.
                            if (currentPlayer.lastAction == EM_PokerAction.Raise)
                                HandleRaise(currentPlayer);
                            break;
                        case EM_PokerAction.Fold:
                            currentPlayer.GiveUp();
                            break;
                        case EM_PokerAction.CallBlind:
                            currentPlayer.Follow();
                            break;
                    }

                    // The acting seat counts as done even after a raise. HandleRaise has already
                    // reopened every other seat still in.
                    currentPlayer.hasActedThisRound = true;
                    currentPlayer.bNeedAfterAdd = false;

                    if (action == EM_PokerAction.Fold)
                    {
                        int nFoldCnt = 0;
                        foreach (var lstPlayer in lstPlayers)
                        {
                            if (lstPlayer.isFold)
                            {
                                nFoldCnt++;
                            }
                        }
                        // Five folded seats with seat 4 still in means seat 4 is the only one
                        // left, so it wins the pot at once.
                        if (nFoldCnt == 5 && !lstPlayers[4].isFold)
                        {
                            await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
                            CalcCard();
                            GameOver();
                            break;
                        }
                    }
                    await UniTask.Delay(TimeSpan.FromSeconds(1f));
                }
            }

            // Moves to the next seat, wrapping from 5 to 0. After a raise this is the seat just
            // after the raiser.
            curActionIndex = (curActionIndex + 1) % lstPlayers.Count;
        }

        if (AllPlayersActed() && !bIsGameOver)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
            UpdateChipDisplay();
        }

        SetCloseInteractable(true);
    }

    /// <summary>
    /// Folded seats are ignored. When every seat has folded, All over an empty set returns true.
    /// </summary>
    private bool AllPlayersActed()
    {
        return lstPlayers.Where(p => !p.isFold).All(p => p.hasActedThisRound);
    }

    /// <summary>
    /// Applies a raise by any seat. The raiser's street total becomes the amount to match, every
    /// other seat still in must act again, and the turn is pointed at the raiser so that the
    /// caller's increment passes it on.
    /// </summary>
    private void HandleRaise(PokePlayer raiser)
    {
        bHasAddChip = true;
        nAddIndex = raiser.index;
        // Example: if the raiser has now put 300 into this street, currentChip becomes 300 and a
        // seat with 100 in sees 200 to call.
        currentChip = raiser.currentRoundBet;

        foreach (var player in lstPlayers)
        {
            if (player.index != raiser.index && !player.isFold)
            {
                player.hasActedThisRound = false;
                player.bNeedAfterAdd = true;
            }
        }

        // For seat 4 this runs inside a button handler while ExecuteRound waits. When the wait
        // ends, the loop's increment moves the turn to seat 5.
        curActionIndex = nAddIndex % lstPlayers.Count;
        UpdateChipDisplay();
    }

    /// <summary>
    /// The chip config's Reward string parses to a list of integers. Element 0 is the reward money
    /// and element 1 the reward count, so a parse of [500, 3] shows 500 and a count of 3.
    /// </summary>
    private void SetReward(PokeChipConfig chipConfig)
    {
        nRewardMoney = Util.ParseStringToIntList(chipConfig.Reward)[0];
        nRewardTime = Util.ParseStringToIntList(chipConfig.Reward)[1];

        txtRewardMoney.text = nRewardMoney.ToString();
        txtRewardTime.text = string.Format(LocalizationManager.Instance.Get(57, txtRewardTime, default, nRewardTime.ToString()), nRewardTime);
    }


    /// <summary>
    /// Moves the dealer button and hides all hole cards before dealing. The betting loop runs only
    /// when the deal did not end the game.
    /// </summary>
    private async UniTask DealPlayerCards(bool isNewGame = true)
    {
        SetCloseInteractable(false);

        await UpdateDealer();
        foreach (var player in lstPlayers)
        {
            player.Card1.gameObject.SetActive(false);
            player.Card2.gameObject.SetActive(false);
        }

        await DealFirstRoundCards(isNewGame);
        if (!bIsGameOver) await GameLoop();

        SetCloseInteractable(true);
    }

    /// <summary>
    /// Deals one seat at a time. A card tween runs from the deck to the seat, then SetPlayerCard
    /// draws two cards for it. Afterwards the hand ends if CheckMoney finds too few seats able to
    /// pay the big blind.
    /// </summary>
    private async UniTask DealFirstRoundCards(bool isNew)
    {
        SetCloseInteractable(false);
        foreach (var item in lstPlayers)
        {
            Transform transform = item.transform;
            // The deck's first child is the moving card. It is snapped back to the deck before
            // each tween so that every flight starts from the same point.
            CardDeck.GetChild(0).localPosition = Vector2.zero;
            CardDeck.GetChild(0).DOMove(transform.position, 0.18f);
            await UniTask.Delay(TimeSpan.FromSeconds(0.2f));

            await SetPlayerCard(item.index, isNew);

        }
        if(!CheckMoney())
        {
            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(9106, transform), transform);
            GameOver();
            SetCloseInteractable(true);
            return;
        }
        else
        {
            CardDeck.GetChild(0).localPosition = Vector2.zero;
            IsFirstGame = false;

            // Shows seat 4's hand type from its two hole cards alone, because no public cards
            // exist yet.
            txtCardType.text = GetCardTypeName(lstPlayers[4]);
            SetCloseInteractable(true);
        }

    }

    /// <summary>
    /// Draws count cards from the deck and animates each into the public area. The slot for each
    /// card is chosen by how many public cards exist, so on the flop the three cards fill slots 0,
    /// 1 and 2.
    /// </summary>
    private async UniTask PostPublicCards(int count)
    {
        SetCloseInteractable(false);

        for (int i = 0; i < count; i++)
        {
            Card card = DrawCard();
            PublicCards.Add(card);

            CardDeck.GetChild(1).localPosition = Vector2.zero;
            CardDeck.GetChild(1).DOMove(tranPublicCards.position, 0.2f);
            await UniTask.Delay(TimeSpan.FromSeconds(0.2f));

            CardDeck.GetChild(1).localPosition = Vector2.zero;
            // Card number n appears in child n - 1, so the turn goes into slot 3 and the river
            // into slot 4.
            tranPublicCards.GetChild(PublicCards.Count - 1).gameObject.SetActive(true);
            tranPublicCards.GetChild(PublicCards.Count - 1).GetComponent<Image>().sprite = GetCardSprite(card);
        }

        await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
        SetCloseInteractable(true);

    }
    /// <summary>
    /// Seats are numbered 0 to 5, and the blinds are the next two seats after the dealer, wrapping
    /// around. Example: dealer 3 gives small blind 4 and big blind 5, dealer 4 gives 5 and 0, and
    /// dealer 5 gives 0 and 1.
    /// </summary>
    private void SetBlindPositions()
    {
        if (nDealerIndex < 4)
        {
            mSmallChipIndex = nDealerIndex + 1;
            mBigChipIndex = nDealerIndex + 2;
        }
        else if (nDealerIndex == 4)
        {
            mSmallChipIndex = 5;
            mBigChipIndex = 0;
        }
        else
        {
            mSmallChipIndex = 0;
            mBigChipIndex = 1;
        }
    }

    /// <summary>
    /// Posts the small blind, which is half of currentChip rounded down (101 gives 50), and then
    /// the full big blind. Seats that cannot pay are folded, and the blind passes to the next seat
    /// that can.
    /// </summary>
    private async UniTask PostBlinds()
    {
        SetCloseInteractable(false);

        if (mSmallChipIndex == 4)
        {
            // When seat 4 holds the small blind and cannot pay it, the hand ends without folding
            // anyone.
            if (lstPlayers[4].LocalMoney < currentChip / 2)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8267, transform), transform);
                GameOver();
                SetCloseInteractable(true);
                return;
            }

            lstPlayers[4].isSmallChip = true;
            lstPlayers[4].AddChip(currentChip / 2, true);
            lstPlayers[4].currentRoundBet = currentChip / 2;
            await UniTask.Delay(TimeSpan.FromSeconds(1f));
        }
        else
        {
            bool isSmallDone = false;
            int smallIndexl = mSmallChipIndex;

            // Example: small blind at seat 1 with 40 in table money and a half-blind of 50. Seat 1
            // folds and seat 2 becomes the small blind. If the search folds seat 4 instead, the
            // hand ends.
            while (!isSmallDone)
            {
                var playerl = lstPlayers[smallIndexl];

                if (playerl.LocalMoney < currentChip / 2)
                {
                    playerl.GiveUp();
                    if (playerl.index == 4)
                    {
                        GameOver();
                        SetCloseInteractable(true);
                        return;
                    }
                    await UniTask.Delay(TimeSpan.FromSeconds(1f));
                    smallIndexl = (smallIndexl + 1) % 6;
                }
                else
                {
                    mSmallChipIndex = smallIndexl;
                    isSmallDone = true;
                    break;
                }
            }

            lstPlayers[mSmallChipIndex].isSmallChip = true;
            lstPlayers[mSmallChipIndex].AddChip(currentChip / 2, true);
            lstPlayers[mSmallChipIndex].currentRoundBet = currentChip / 2;
            await UniTask.Delay(TimeSpan.FromSeconds(1f));
        }


        if (mBigChipIndex == 4)
        {
            if (lstPlayers[4].LocalMoney < currentChip)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8272, tranPublicCards), transform);
                GameOver();
                SetCloseInteractable(true);
                return;
            }

            lstPlayers[4].AddChip(currentChip, true);
            lstPlayers[4].currentRoundBet = currentChip;
            await UniTask.Delay(TimeSpan.FromSeconds(1f));
        }
        else
        {
            bool isSmallDone = false;
            // The big blind search starts at the seat after the final small blind, which may have
            // moved during the search above.
            int smallIndexl = (mSmallChipIndex + 1) % 6;

            while (!isSmallDone)
            {
                var playerl = lstPlayers[smallIndexl];

                if (playerl.LocalMoney < currentChip)
                {
                    playerl.GiveUp();
                    if (playerl.index == 4)
                    {
                        // The small blind already posted goes to the best remaining hand.
                        CalcCard();
                        GameOver();
                        SetCloseInteractable(true);
                        return;
                    }
                    await UniTask.Delay(TimeSpan.FromSeconds(1f));
                    smallIndexl = (smallIndexl + 1) % 6;
                }
                else
                {
                    mBigChipIndex = smallIndexl;
                    isSmallDone = true;
                    break;
                }
            }

            lstPlayers[mBigChipIndex].AddChip(currentChip, true);
            lstPlayers[mBigChipIndex].currentRoundBet = currentChip;
            await UniTask.Delay(TimeSpan.FromSeconds(1f));
        }

        curActionIndex = mBigChipIndex;

        SetCloseInteractable(true);
    }

    /// <summary>
    /// Deals the cards due at each phase: 3 on the flop at phase 2, then 1 at phase 3 and 1 at
    /// phase 4. The count checks stop a street from being dealt twice. It then gives the public
    /// cards to every seat.
    /// </summary>
    private async UniTask PostPublicCard(int phase)
    {
        SetCloseInteractable(false);

        switch (phase)
        {
            case 2: // 翻牌前
                if (PublicCards.Count == 0)
                {
                    await PostPublicCards(3);
                }
                break;
            case 3: // 翻牌后
                if (PublicCards.Count == 3)
                {
                    await PostPublicCards(1);
                }
                break;
            case 4: // 转牌后
                if (PublicCards.Count == 4)
                {
                    await PostPublicCards(1);
                }
                break;
            case 5: // 河牌后
                break;
        }

        // Each seat gets the same public list, and seat 4's hand type label is refreshed from its
        // updated bestPair.
        foreach (var player in lstPlayers)
        {
            player.SetPublicCard(PublicCards);
        }
        txtCardType.text = GetCardTypeName(lstPlayers[4]);
        SetCloseInteractable(true);
    }

    private async void AddPublicCard(int count)
    {
        await PostPublicCards(count);
    }

    /// <summary>
    /// Draws without replacement: the card is removed from the deck, so no card can be drawn twice
    /// in one hand.
    /// </summary>
    private Card DrawCard()
    {
        int index = UnityEngine.Random.Range(0, cards.Count);
        var card = cards[index];
        cards.RemoveAt(index);
        return card;
    }

    /// <summary>
    /// Shows the buttons for seat 4's turn. Check and raise are offered before any raise on the
    /// street, and call once someone has raised. Fold is always offered.
    /// </summary>
    public void PlayerSelect()
    {
        HideAllButtons();

        if (nRound > 5 || bIsGameOver || lstPlayers[4].isFold)
        {
            btnStart.SetActive(true);
            return;
        }
        // A seat playing without table money checks automatically. OnPlayerAction then marks it as
        // acted, so the waiting loop continues.
        if (bIsNoMoney)
        {
            OnPlayerAction(EM_PokerAction.Check);
            return;
        }

        btnPass.SetActive(!bHasAddChip);
        btnAdd.SetActive(!bHasAddChip);
        btnFollow.SetActive(bHasAddChip);
        btnGiveUp.SetActive(true);

        // Pre-flop there is always a blind to face, so check is hidden. Call appears only when
        // seat 4 has put in less than currentChip. A big blind of 100 facing currentChip 100 gets
        // only raise and fold.
        if (nRound <= 1)
        {
            btnPass.SetActive(false);
            btnFollow.SetActive(lstPlayers[4].currentRoundBet < currentChip);
        }
        SetCloseInteractable(true);

    }

    /// <summary>
    /// Hides only the four betting buttons. Start and restart are left unchanged.
    /// </summary>
    private void HideAllButtons()
    {
        btnPass.SetActive(false);
        Debug.Log("btnPass=false");
        btnAdd.SetActive(false);
        btnFollow.SetActive(false);
        btnGiveUp.SetActive(false);
    }

    /// <summary>
    /// Records seat 4's action and marks it as acted, which releases the wait in ExecuteRound. A
    /// raise reopens the street for the other seats, and the hand ends at once if every other seat
    /// has folded.
    /// </summary>
    public void OnPlayerActionCompleted(EM_PokerAction action)
    {
        var player = lstPlayers[4];
        player.lastAction = action;
        player.hasActedThisRound = true;

        if (action == EM_PokerAction.Raise)
        {
            HandleRaise(player);
        }

        // Five folded seats with seat 4 still in makes seat 4 the winner before the loop moves on.
        if (lstPlayers.Count(p => p.isFold) == 5 && !player.isFold)
        {
            CalcCard();
            GameOver();
        }
        else
        {
            UpdateChipDisplay();
        }
    }

    /// <summary>
    /// Recomputes the pot as the sum of every seat's OutMoney. This is the total that CalcCard
    /// later pays out. It also refreshes the raise and call labels.
    /// </summary>
    public void UpdateChipDisplay()
    {
        nTotalOutMoney = lstPlayers.Sum(p => p.OutMoney);
        txtTotalOutChip.text = nTotalOutMoney.ToString();
        txtAddValue.text = GetAddValue().ToString();
        // The call amount never shows below zero. Example: currentChip 200 with 50 already in
        // shows 150.
        txtFollowValue.text = Math.Max(currentChip - lstPlayers[4].currentRoundBet, 0).ToString();
        // When seat 4 has less than the call amount, the button's first three children are hidden
        // and its AllIn child is shown.
        if (lstPlayers[4].LocalMoney < currentChip - lstPlayers[4].currentRoundBet)
        {
            for (int i = 0; i < 3; i++)
            {
                btnFollow.transform.GetChild(i).SetActive(false);
            }
            btnFollow.transform.Find("AllIn").SetActive(true);
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                btnFollow.transform.GetChild(i).SetActive(true);
            }
            btnFollow.transform.Find("AllIn").SetActive(false);
        }
    }

    /// <summary>
    /// The raise size is the configured AddValue for the current difficulty and star, so it grows
    /// with the star level and not with the pot.
    /// </summary>
    public int GetAddValue()
    {
        var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);
        var currentChipConfigAddValue = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar);
        return currentChipConfigAddValue.AddValue;
    }

    /// <summary>
    /// Ends the current hand. It reveals every seat's cards, rebinds start to StartNextGame and
    /// enables restart. It also moves the dealer one seat on, so the next InitializeNewGame shifts
    /// the blinds with it.
    /// </summary>
    public void GameOver()
    {
        bIsGameOver = true; // 标记游戏结束
        btnStart.SetActive(true);
        (btnStart.transform.GetChild(0).GetComponent<TextMeshProUGUI>()).text = LocalizationManager.Instance.Get(8264, btnStart);
        btnStart.onClick.RemoveAllListeners();
        // Replaces the first-hand handler, so later presses keep the session's table money instead
        // of starting over.
        btnStart.onClick.AddListener(async () => { await StartNextGame(); });
        // Example: dealer 5 wraps to 0.
        nDealerIndex = (nDealerIndex + 1) % lstPlayers.Count;
        HideAllButtons();
        foreach (var lstPlayer in lstPlayers)
        {
            lstPlayer.ShowCard();
            lstPlayer.ShowCardType(true);
            lstPlayer.isSmallChip = false;
        }
        btnRestart.interactable = true;
    }

    /// <summary>
    /// Clears the per-street turn flags and raise tracking. It runs before each new street and each
    /// new hand, which also ends the forced small-blind call after pre-flop.
    /// </summary>
    private void ResetPlayerStates()
    {
        foreach (var player in lstPlayers)
        {
            player.hasActedThisRound = false;
            player.bNeedAfterAdd = false;
            player.isSmallChip = false;
        }

        bHasAddChip = false;
        nAddIndex = -1;
    }

    /// <summary>
    /// Suits come from casting 0 to 3 to EM_CardFlower, and points run from 1 to 13, with 1 as the
    /// ace, giving 52 cards.
    /// </summary>
    public void InitCards()
    {
        cards.Clear(); // 清空卡牌列表

        // 添加52张牌
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j <= 13; j++)
            {
                cards.Add(new Card() { eM_CardFlower = (EM_CardFlower)i, Point = j });
            }
        }
    }

    /// <summary>
    /// Draws two cards without replacement for one seat and hands them to the seat. On the opening
    /// deal it first sets up the seat's money, either fresh or from the saved balance.
    /// </summary>
    private async UniTask SetPlayerCard(int playerIndex, bool isNewGame = true)
    {
        //当前游戏已经结束
        if (bIsGameOver)
        {
            SetCloseInteractable(true);
            return;
        }

        AudioManager.Instance.PlayAudio(AudioType.SmallGameSound);

        //分配牌
        int randomIndex = UnityEngine.Random.Range(0, cards.Count);
        var card1 = cards[randomIndex];
        cards.RemoveAt(randomIndex);

        randomIndex = UnityEngine.Random.Range(0, cards.Count);
        var card2 = cards[randomIndex];
        cards.RemoveAt(randomIndex);

        // InitMoney runs for a fresh session and SetSaveMoney when resuming from saved money, as
        // chosen by Start.
        if (IsFirstGame)
        {
            if (isNewGame)
            {
                lstPlayers[playerIndex].InitMoney();
            }
            else
            {
                lstPlayers[playerIndex].SetSaveMoney();
            }
        }
        await lstPlayers[playerIndex].SetCard(card1, card2);

    }

    /// <summary>
    /// Builds the resource path from iconPath, a suit name and a rank string. Points 1, 11, 12 and
    /// 13 become A, J, Q and K, and other points are used as digits. Example: hearts 12 loads
    /// iconPath + "红心" + "Q".
    /// </summary>
    public Sprite GetCardSprite(Card card, bool isBackCard = false)
    {
        string landStr;
        string numStr;

        switch (card.eM_CardFlower)
        {
            case EM_CardFlower.Tao:
                landStr = "黑桃";
                break;
            case EM_CardFlower.Xin:
                landStr = "红心";
                break;
            case EM_CardFlower.Mei:
                landStr = "梅花";
                break;
            case EM_CardFlower.Fang:
                landStr = "方片";
                break;
            default:
                landStr = "";
                break;
        }

        switch (card.Point)
        {
            case 11:
                numStr = "J";
                break;
            case 12:
                numStr = "Q";
                break;
            case 13:
                numStr = "K";
                break;
            case 1:
                numStr = "A";
                break;
            default:
                numStr = card.Point.ToString();
                break;
        }

        // A card shown face down ignores its suit and point and loads the single back sprite.
        if (isBackCard)
        {
            landStr = "back";
            numStr = "";
        }

        return ResManager.Instance.Load<Sprite>(iconPath + landStr + numStr);
    }

    /// <summary>
    /// Settles the pot among the seats still in. The best hand type wins, ties on type are broken
    /// by bestPair.Value, and any seats still tied split the pot. Winners' table money is saved to
    /// PokeModel. A win or share for seat 4 also raises the star level.
    /// </summary>
    private void CalcCard()
    {
        var ActivePlayers = lstPlayers.Where(p => !p.isFold).ToList();
        if (ActivePlayers.Count == 0)
        {
            return;
        }

        // EM_PokerType is compared by its integer value, so a higher enum value counts as a
        // stronger hand.
        int bestType = ActivePlayers.Max(p => (int)p.bestPair.Key);
        var topPlayers = ActivePlayers.Where(p => (int)p.bestPair.Key == bestType).ToList();

        if (topPlayers.Count > 1)
        {
            int bestValue = topPlayers.Max(p => p.bestPair.Value);
            topPlayers = topPlayers.Where(p => p.bestPair.Value == bestValue).ToList();
        }

        // topPlayers already holds only the best Value, so this picks its first seat.
        var winner = topPlayers.FirstOrDefault(p => p.bestPair.Value == topPlayers.Max(pp => pp.bestPair.Value));
        if (topPlayers.Count > 1)
        {
            string nWinerIndex = "";
            foreach (var item in topPlayers)
            {
                nWinerIndex +=string.Format(LocalizationManager.Instance.Get(8270, transform, default, (item.index + 1).ToString()), (item.index + 1).ToString());
            }
            TipsManager.instance.ShowLittleGameTip(nWinerIndex + LocalizationManager.Instance.Get(8271, transform), transform);
        }
        else if (winner != null && winner != lstPlayers[4])
        {
            TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(8269, transform), (winner.index + 1).ToString()), transform);
        }

        foreach (var player in lstPlayers)
        {
            if (!player.isFold && player.isBackCard)
            {
                player.ShowCard();
            }
        }

        // Integer split, with any remainder left unpaid. Example: a pot of 301 between two seats
        // gives each 150.
        if (topPlayers.Count > 1)
        {
            int share = nTotalOutMoney / topPlayers.Count;
            foreach (var player in topPlayers)
            {
                // Example: a share of 300 and an OutMoney of 100 pays 200 into the wallet, not
                // into table money.
                if (player.index == 4 && bIsNoMoney)
                {
                    int nNoMoneyShare = Math.Min(share, lstPlayers[4].OutMoney * 2);
                    this.GetModel<GameModel>().Money.Value += nNoMoneyShare;
                    TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(6014), nNoMoneyShare), transform);
                }
                else
                {
                    player.LocalMoney += share;
                    this.GetModel<PokeModel>().lstLocalMoney[player.index] = player.LocalMoney;
                    this.GetModel<PokeModel>().SaveLocalMoney();
                    player.UpdateMoneyDisplay();
                }
            }
        }
        else if (winner != null)
        {
            // A single winner takes the whole pot, subject to the same cap for seat 4 when it
            // plays without table money.
            int share = nTotalOutMoney;
            if (winner.index == 4 && bIsNoMoney)
            {
                share = Math.Min(nTotalOutMoney, lstPlayers[4].OutMoney * 2);
            }
            winner.LocalMoney += share;
            this.GetModel<PokeModel>().lstLocalMoney[winner.index] = winner.LocalMoney;
            this.GetModel<PokeModel>().SaveLocalMoney();
            winner.UpdateMoneyDisplay();
        }

        // The pot is cleared here so that the next hand starts from zero.
        nTotalOutMoney = 0;
        txtTotalOutChip.text = 0.ToString();

        nRound = 0;
        // When seat 4 wins or shares the pot, it gets the reward for the star it played at. The
        // star then rises by one, to at most 7, and the next reward is loaded.
        if (winner.index == 4 || topPlayers.Contains(lstPlayers[4]))
        {
            this.RewardPanel.Init(nRewardMoney, nRewardTime);
            curStar = Mathf.Min(curStar + 1, 7);
            this.GetModel<PokeModel>().CurStar.Value = curStar;
            var config = ConfigLoader.GetConfig<PokeConfig>(curDiff);
            var chipConfig = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == config.RewardID && x.Star == curStar);
            SetReward(chipConfig);
        }

        RefreshStar();
        btnStart.SetActive(true);
    }

    /// <summary>
    /// Changing difficulty always restarts progress at star 0, then loads the money limit and the
    /// star-0 reward for the new difficulty.
    /// </summary>
    public void RefreshDiff()
    {
        curStar = 0;
        this.GetModel<PokeModel>().CurStar.Value = curStar;
        RefreshStar();

        var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);

        txtMoneyLimit.text = pokeConfig.PlayerMaxMoney.ToString();

        var chipConfig = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar);
        SetReward(chipConfig);
    }

    /// <summary>
    /// Star child i is lit when i &lt; curStar, so curStar 3 lights the first three stars. The
    /// value is also reported to the achievement model, and the best star ever reached is kept in
    /// GameModel.
    /// </summary>
    public void RefreshStar()
    {
        for (int i = 0; i < StarsPar.childCount; i++)
        {
            StarsPar.GetChild(i).GetChild(0).gameObject.SetActive(i < curStar);
        }
        this.GetModel<SteamAchievementModel>().GamePokerStar(curStar);

        if (curStar > this.GetModel<GameModel>().MaxPokerStar.Value)
        {
            this.GetModel<GameModel>().MaxPokerStar.Value = curStar;
        }
    }

    /// <summary>
    /// Maps seat 4's best hand type to its localised name. An unknown type shows an empty label.
    /// </summary>
    public string GetCardTypeName(PokePlayer player)
    {
        switch (player.bestPair.Key)
        {
            case EM_PokerType.HighCard:
                return LocalizationManager.Instance.Get(8250);
            case EM_PokerType.OnePair:
                return LocalizationManager.Instance.Get(8251);
            case EM_PokerType.TwoPairs:
                return LocalizationManager.Instance.Get(8252);
            case EM_PokerType.ThreeOfaKind:
                return LocalizationManager.Instance.Get(8253);
            case EM_PokerType.Straight:
                return LocalizationManager.Instance.Get(8254);
            case EM_PokerType.Flush:
                return LocalizationManager.Instance.Get(8255);
            case EM_PokerType.FullHouse:
                return LocalizationManager.Instance.Get(8256);
            case EM_PokerType.FourofaKind:
                return LocalizationManager.Instance.Get(8257);
            case EM_PokerType.StraightFlush:
                return LocalizationManager.Instance.Get(8258);
            case EM_PokerType.RoyarFlush:
                return LocalizationManager.Instance.Get(8259);
            default:
                return "";
        }
    }

    /// <summary>
    /// Shows the dealer button and waits for it to move onto the current nDealerIndex seat.
    /// </summary>
    public async UniTask UpdateDealer()
    {
        SetCloseInteractable(false);

        PublicDealer.SetActive(true);

        await MoveDealerButton(lstPlayers[nDealerIndex]);
        SetCloseInteractable(true);

    }

    /// <summary>
    /// Returns false when five or more of the six seats hold less than the big blind for the
    /// current difficulty and star, so that at most one seat could afford to play.
    /// </summary>
    private bool CheckMoney()
    {
        var pokeConfig = ConfigLoader.GetConfig<PokeConfig>(curDiff);
        var chipConfig = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == pokeConfig.RewardID && x.Star == curStar);

        int nCurChip = chipConfig.BigChip;

        int nFoldNum = 0;
        foreach (var item in lstPlayers)
        {
            if (item.LocalMoney < nCurChip)
                nFoldNum++;
        }
        if (nFoldNum >= 5)// 是否这轮所有玩家都大于 下注下线
        {
            //强制重置游戏
            return false;
        }
        return true;
    }

    /// <summary>
    /// Waits a fixed delay equal to the tween length rather than the tween itself, so callers
    /// continue once the button has arrived.
    /// </summary>
    private async UniTask MoveDealerButton(PokePlayer player)
    {
        SetCloseInteractable(false);

        PublicDealer.DOMove(player.Dealer.position, 0.5f).SetEase(Ease.OutQuad);
        await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
        SetCloseInteractable(true);
    }

    /// <summary>
    /// True when four or more seats have folded, meaning at most two seats are still in the hand.
    /// </summary>
    public bool isLastAIOnTable()
    {
        int count = 0;
        foreach (var item in lstPlayers)
        {
            if (item.isFold)
            {
                count++;
            }
        }
        if (count >= 4)
        {
            return true;
        }
        return false;
    }
}
