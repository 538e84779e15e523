/*
 * Runs one seat at a Texas hold'em table: it holds two hole cards and up to five board cards,
 * scores the best hand, and moves chips between the seat's stack and its bets. SetCard starts a
 * hand by resetting per-hand state and scoring the two hole cards. Each call to SetPublicCard then
 * rescores every five-card combination of hole plus board cards into bestPair. DoAction uses
 * bestPair's type to pick a weight row from the difficulty's AI tables, and Follow, AddChip and
 * GiveUp apply the chosen move, saving the stack into PokeModel and refreshing the UI. Seats with
 * isBackCard set take the robot paths, and index 4 takes the human-player paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PokePlayer: NormalQController
{
    /// <summary>
    /// UI images for the two hole cards; the lowercase card1 and card2 fields hold the card data
    /// they show.
    /// </summary>
    public Image Card1;
    public Image Card2;

    [SerializeField]
    private TextMeshProUGUI txtPrincipal;

    [SerializeField]
    private TextMeshProUGUI txtOutValue;

    [SerializeField]
    private TextMeshProUGUI txtCardType;

    [SerializeField]
    private TextMeshProUGUI txtName;

    [SerializeField]
    private Transform ActionShow;

    [SerializeField]
    private Image MoneyPile;

    /// <summary>
    /// RefreshMoneyPile reads indices 0 to 4, so this list needs at least five sprites in ascending
    /// pile size.
    /// </summary>
    [SerializeField]
    private List<Sprite> lstMoneyPileSprites;

    [SerializeField]
    private Image OutBG;

    //缺省值为发牌者
    public Transform Dealer;

    //玩家序号，机器人取1~4,测试玩家用5
    public int index;

    /// <summary>
    /// When true, hole cards are drawn face down, DoAction makes weighted random choices, and
    /// action and card-type labels are shown.
    /// </summary>
    public bool isBackCard;

    [HideInInspector]
    public Card card1;

    [HideInInspector]
    public Card card2;



    //底牌 
    private Card publicCard1;
    /// <summary>
    /// Board cards stay null until their street is dealt, and GetAllAvailableCards skips nulls.
    /// </summary>
    private Card publicCard2;
    private Card publicCard3;
    private Card publicCard4;
    private Card publicCard5;

    //本地筹码
    [HideInInspector]
    public int LocalMoney = 0;

    /// <summary>
    /// Chips this seat has put in during the hand, shown in txtOutValue; Follow and AddChip add to
    /// it and SetCard resets it to 0.
    /// </summary>
    [HideInInspector]
    public int OutMoney = 0;

    /// <summary>
    /// Best score per hand type from the latest evaluation, cleared at the start of each
    /// evaluation.
    /// </summary>
    [HideInInspector]
    public Dictionary<EM_PokerType, int> dicTypeScore = new Dictionary<EM_PokerType, int>();
    
    //最大牌型值
    [HideInInspector]
    public KeyValuePair<EM_PokerType, int> bestPair;

    //是否放弃
    [HideInInspector]
    public bool isFold;

    //是否扔了小筹码
    public bool isSmallChip;

    /// <summary>
    /// Cleared by SetCard; when true, DoAction draws from the respond-to-a-raise weights (fold or
    /// call) instead of the opening ones.
    /// </summary>
    [HideInInspector]
    public bool bNeedAfterAdd;

    /// <summary>
    /// Set by Follow whenever chips are actually put in.
    /// </summary>
    [HideInInspector]
    public bool hasActedThisRound = false; // 本轮是否已行动

    [HideInInspector]
    public bool hasReactedToRaise = false; // 是否已对本轮加注作出反应


    /// <summary>
    /// Written by Follow and AddChip when they end in a pass or a fold.
    /// </summary>
    [HideInInspector]
    public EM_PokerAction lastAction = EM_PokerAction.Check; // 上次行动类型


    /// <summary>
    /// Chips put in this betting round; Follow subtracts it from the table's currentChip to get the
    /// amount still owed.
    /// </summary>
    [HideInInspector]
    public int currentRoundBet = 0;            //当前轮下注
    /// <summary>
    /// Sets the initial stack and bet labels, hides the card-type panel on robot seats, and formats
    /// the name with the 1-based seat number.
    /// </summary>
    private void Awake()
    {
        UpdateTxtPrincipal();

        txtOutValue.text = OutMoney.ToString();
        OutBG.SetActive(OutMoney > 0);
        txtOutValue.SetActive(OutMoney > 0);
        if (isBackCard)
        {
            txtCardType.transform.parent.SetActive(false);
        }
        
        if(txtName != null)
        {
            txtName.text = string.Format(LocalizationManager.Instance.Get(8270,txtName,null,(index + 1).ToString()),(index + 1));
        }
    }

    /// <summary>
    /// Loads the starting stack from the config row for the current difficulty. On seat 4 it is
    /// taken out of GameModel's money, so a PlayerMaxMoney of 10000 lowers that money by 10000. It
    /// then writes the stack to this seat's PokeModel slot and saves it.
    /// </summary>
    public void InitMoney()
    {
        PokeConfig config = ConfigLoader.GetConfig<PokeConfig>((int)PokerGameManager.instance.curDiff);
        LocalMoney = config.PlayerMaxMoney;

        if (index == 4) //玩家
        {
            GetModel<GameModel>().Money.Value -= LocalMoney;
        }

        GetModel<PokeModel>().lstLocalMoney[index] = LocalMoney;


        GetModel<PokeModel>().SaveLocalMoney();

        UpdateMoneyDisplay();
    }

    /// <summary>
    /// Restores the stack from the saved PokeModel slot instead of the config, then saves and
    /// redraws.
    /// </summary>
    public void SetSaveMoney()
    {
        LocalMoney = GetModel<PokeModel>().lstLocalMoney[index];

        GetModel<PokeModel>().SaveLocalMoney();

        UpdateMoneyDisplay();
    }

    /// <summary>
    /// The thresholds run in ascending order and each later match overwrites the sprite, so the
    /// highest one reached wins. A bet of 3000 passes 0, 500 and 2000 and ends on sprite 2. A
    /// negative bet matches none and leaves the sprite unchanged.
    /// </summary>
    private void RefreshMoneyPile()
    {
        if (currentRoundBet >= 0) MoneyPile.sprite = lstMoneyPileSprites[0];
        if (currentRoundBet >= 500) MoneyPile.sprite = lstMoneyPileSprites[1];
        if (currentRoundBet >= 2000) MoneyPile.sprite = lstMoneyPileSprites[2];
        if (currentRoundBet >= 5000) MoneyPile.sprite = lstMoneyPileSprites[3];
        if (currentRoundBet >= 10000) MoneyPile.sprite = lstMoneyPileSprites[4];
    }

    /// <summary>
    /// Starts a new hand for this seat. It must run before SetPublicCard, because board evaluation
    /// combines card1 and card2 with the board cards.
    /// </summary>
    public async UniTask SetCard(Card card1, Card card2, bool isBigMang = false)
    {
        this.card1 = card1;
        this.card2 = card2;

        Card1.SetActive(true);
        Card2.SetActive(true);

      

        Card1.sprite = PokerGameManager.instance.GetCardSprite(card1, isBackCard);
        Card2.sprite = PokerGameManager.instance.GetCardSprite(card2, isBackCard);

        // Clears the gray material that GiveUp puts on a folded hand.
        Card1.GetComponent<Image>().material = null;
        Card2.GetComponent<Image>().material = null;

        isFold = false;
        bNeedAfterAdd = false;
        OutMoney = 0;
        UpdateTxtPrincipal();
        txtOutValue.text = OutMoney.ToString();
        OutBG.SetActive(OutMoney > 0);
        txtOutValue.SetActive(OutMoney > 0);

        // Both branches of EvaluateTwoCardsHand overwrite this, so the two-card score replaces
        // anything left from the previous hand.
        bestPair = new();
        currentRoundBet = 0;
        
        //评估
        EvaluateTwoCardsHand();

        // Yields one frame so callers awaiting the deal resume after the sprites are set.
        await UniTask.Yield();
    }

    public void HideCard()
    {
        Card1.SetActive(false);
        Card2.SetActive(false);
    }

    /// <summary>
    /// 设置公共牌
    /// </summary>
    /// <param name="publicCards"></param>
    public void SetPublicCard(List<Card> publicCards)
    {
        // Clears the previous street first, so a shorter list cannot leave stale board cards
        // behind.
        publicCard1 = null;
        publicCard2 = null;
        publicCard3 = null;
        publicCard4 = null;
        publicCard5 = null;

        // With fewer than three cards nothing is assigned. Only the two hole cards are then
        // evaluated, no five-card combination exists, dicTypeScore ends empty and bestPair keeps
        // its pre-flop value.
        Util.Check(publicCards.Count >= 3, "检查公共卡池卡数");
        if (publicCards.Count >= 3)
        {
            publicCard1 = publicCards[0];
            publicCard2 = publicCards[1];
            publicCard3 = publicCards[2];
        }

        if (publicCards.Count >= 4)
        {
            publicCard4 = publicCards[3];
        }

        // Only the first five entries are read, so extra cards in the list are ignored.
        if (publicCards.Count == 5)
        {
            publicCard5 = publicCards[4];
        }

        //评估现有卡池
        EvaluateHand();
    }

    /// <summary>
    /// 评估现有卡池
    /// </summary>
    private void EvaluateHand()
    {
        // Hole cards come first, then board cards in dealing order.
        List<Card> availableCards = GetAllAvailableCards();

        // 评估最佳五卡组合
        EvaluateBestFiveCardHand(availableCards);
    }

    // 获取所有可用卡池(2张手牌 + 公共牌)
    private List<Card> GetAllAvailableCards()
    {
        // The hole cards are always included, so they must have been set by SetCard.
        List<Card> cards = new() { card1, card2 };
        {
            if (publicCard1 != null) cards.Add(publicCard1);
            if (publicCard2 != null) cards.Add(publicCard2);
            if (publicCard3 != null) cards.Add(publicCard3);
            if (publicCard4 != null) cards.Add(publicCard4);
            if (publicCard5 != null) cards.Add(publicCard5);
        }

        return cards;
    }

    //两张牌评估
    private void EvaluateTwoCardsHand()
    {
        // Cleared so that a pre-flop pair leaves no HighCard entry behind.
        dicTypeScore.Clear();

        //同点为对子
        if ((card1.Point == card2.Point))
        {
            //对子得分为点数*100
            dicTypeScore[EM_PokerType.OnePair] = card1.GetTexasHoldemPoint() * 100;
            // dicTypeScore and bestPair are both reset before the flop. A pre-flop pair scores
            // Point*100 with the ace as 14, e.g. pair of 9s gives 900 and pair of aces 1400.
            bestPair = new(EM_PokerType.OnePair, card1.GetTexasHoldemPoint() * 100);
            return;
        }

        //高牌：得分 = 最大点数×100 + 次大点数 + 同花加分
        int maxPoint = Math.Max(card1.GetTexasHoldemPoint(), card2.GetTexasHoldemPoint());
        // The ace counts as 14 here too, so the pair branch and this branch use the same point
        // scale.
        int lessPoint = Math.Min(card1.GetTexasHoldemPoint(), card2.GetTexasHoldemPoint());
        bool isColorSame = card1.eM_CardFlower == card2.eM_CardFlower;
        // The ace counts as 14 here, as in the five-card path. A suited bonus of 15 exceeds any
        // kicker difference. K-Q suited gives 13*100+12+15=1327.
        int highPointScore = (maxPoint * 100) + lessPoint + (isColorSame ? 15 : 0);

        dicTypeScore[EM_PokerType.HighCard] = highPointScore;
        bestPair = new(EM_PokerType.HighCard, highPointScore);
    }

    /// <summary>
    /// 评估最大5张卡牌组合 (核心逻辑)
    /// </summary>
    /// <param name="availableCards"></param>
    private void EvaluateBestFiveCardHand(List<Card> availableCards)
    {
        // bestPair is not reset here, only in SetCard. So across flop, turn and river it keeps the
        // best seen, and each call can only raise it. A two-card score lies below every five-card
        // score of its type, so the flop always replaces it.
        dicTypeScore.Clear();

        // 获取所有可能的五张牌组合
        var combinations = GetCombinations(availableCards, 5);
        // Five, six or seven available cards give 1, 6 or 21 combinations.
        foreach (var combo in combinations)
        {
            var (type, score) = EvaluateFiveCardHand(combo);

            // 记录该牌型的最高分
            if (!dicTypeScore.ContainsKey(type) || score > dicTypeScore[type])
            {
                // Keeps only the highest score seen for each type across all combinations.
                dicTypeScore[type] = score;
            }

            // 更新最佳牌型
            if (type > bestPair.Key || (type == bestPair.Key && score > bestPair.Value))
            {
                // Types are ranked by their enum value, so a higher type beats any score of a
                // lower type, and scores only break ties within a type.
                bestPair = new KeyValuePair<EM_PokerType, int>(type, score);
                Debug.Log($"玩家{index + 1}牌型{bestPair.Key}");
            }
        }
    }

    /// <summary>
    /// 评估五张牌的牌型和分数
    /// </summary>
    /// <param name="fiveCards"></param>
    /// <returns></returns>
    private KeyValuePair<EM_PokerType, int> EvaluateFiveCardHand(List<Card> fiveCards)
    {
        // 转换A为14用于计算
        var cardsWithValues = fiveCards.Select(c => (card: c, value: c.Point == 1 ? 14 : c.Point)).OrderByDescending(c => c.value).ToList(); //倒序排列，A(1)用14表示

        // 按点数分组 从最大倒序排列
        var pointGroups = cardsWithValues.GroupBy(c => c.value).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();

        // 判断同花
        bool isFlush = cardsWithValues.GroupBy(c => c.card.eM_CardFlower).OrderByDescending(g => g.Count()).First().Count() >= 5;

        // 判断顺子
        bool isStraight = CheckTexasStraight(cardsWithValues.Select(x => x.value).Distinct().ToList());

        // Checks run from strongest to weakest, so the first match decides the type. In the
        // descending order, ace first and a 10 fifth in a straight flush can only be 10-J-Q-K-A;
        // the wheel 14-5-4-3-2 has 2 fifth and falls to the straight flush branch. Flush and
        // high-card scores pack the five values two decimal digits each, so A-J-9-6-3 gives
        // 1411090603, and even 14-13-12-11-9 stays below int.MaxValue.
        if (isFlush && isStraight && cardsWithValues.FirstOrDefault().value == 14 && cardsWithValues[4].value == 10)
        {
            //皇家同花顺
            return new(EM_PokerType.RoyarFlush, 0);
        }
        else if (isFlush && isStraight) //此时不可能有同一张牌，故有高值
        {
            //同花顺，A-2-3-4-5 的同花顺最大值按5计算
            return new(EM_PokerType.StraightFlush, cardsWithValues.Any(c => c.value == 14) && cardsWithValues.Any(c => c.value == 2) ? 5 : cardsWithValues[0].value);
        }
        else if (pointGroups[0].Count() == 4) //4条
        {
            // pointGroups is sorted by group size and then by point, so [0] is the quad and [1]
            // the kicker. Four 9s with a king give 9*100+13=913.
            return new(EM_PokerType.FourofaKind, (pointGroups[0].Key * 100) + pointGroups[1].Key);
        }
        else if (pointGroups[0].Count() == 3 && pointGroups[1].Count() >= 2) //葫芦
        {
            // With five cards the second group here is exactly a pair. Three queens over two 4s
            // give 1204.
            return new(EM_PokerType.FullHouse, (pointGroups[0].Key * 100) + pointGroups[1].Key);
        }
        else if (isFlush) //同花
        {
            //取最大5张牌转换后的数字依次*100000000、*1000000、*10000、*100、*1为该牌的分数

            return new(EM_PokerType.Flush, cardsWithValues.Take(5).Aggregate(0, (score, c) => score * 100 + c.value));
        }
        else if (isStraight) //顺子
        {
            //A-2-3-4-5 的顺子最大值按5计算
            int maxPoint = cardsWithValues.Any(c => c.value == 14) && cardsWithValues.Any(c => c.value == 2) ? 5 : cardsWithValues[0].value;
            // Only the top card scores. 9-8-7-6-5 gives 9, and A-2-3-4-5 gives 5, which ranks it
            // below 6-high.
            return new(EM_PokerType.Straight, maxPoint);
        }
        else if (pointGroups[0].Count() == 3) //三条
        {
            //算分策略： 三条点数*10000 + 两张单牌依次*100、*1
            int threereDiffScore = pointGroups[0].Key * 10000;
            // The two remaining groups are single cards, already in descending point order.
            var diffPointScore = pointGroups.Skip(1).Take(2).Select(g => g.Key).ToList();
            // Three 7s with K and 2 give 70000+1300+2=71302.
            return new(EM_PokerType.ThreeOfaKind, threereDiffScore + diffPointScore[0] * 100 + diffPointScore[1]);
        }
        else if (pointGroups[0].Count() == 2 && pointGroups[1].Count() == 2)//两对
        {
            //算分策略： Max*10000 + Min*100 + 单个
            int maxPoint = Math.Max(pointGroups[0].Key, pointGroups[1].Key);
            int minPoint = Math.Min(pointGroups[0].Key, pointGroups[1].Key);
            // The fifth card is the only single group left.
            int singleOne = pointGroups[2].Key;
            // K-K-4-4-9 gives 130000+400+9=130409.
            return new(EM_PokerType.TwoPairs, maxPoint * 10000 + minPoint * 100 + singleOne);
        }
        else if (pointGroups[0].Count() == 2) //一对
        {
            //算分策略： 对子*1000000 + 三张单牌依次*10000、*100、*1
            int onePair = pointGroups[0].Key * 1000000;
            // The three kickers come out highest first, so they take the 10000, 100 and 1 places
            // in that order.
            var diffPoint = pointGroups.Skip(1).Take(3).Select(g => g.Key).ToList();
            // J-J with A, 8, 3 gives 11000000+140000+800+3=11140803.
            return new(EM_PokerType.OnePair, onePair + diffPoint[0] * 10000 + diffPoint[1] * 100 + diffPoint[2]);
        }
        else //高牌
        {
            //高牌 为5张最大牌的点数依次*100000000、*1000000、*10000、*100、*1
            return new(EM_PokerType.HighCard, cardsWithValues.Take(5).Aggregate(0, (score, c) => score * 100 + c.value));
        }
    }

    /// <summary>
    /// 判断德州扑克五张牌顺子逻辑
    /// </summary>
    /// <param name="texasPoints"></param>
    /// <returns></returns>
    private bool CheckTexasStraight(List<int> texasPoints)
    {
        // The wheel is checked separately because the ace sits at 14, far from the 2.
        if (texasPoints.Contains(14) && new[] { 2, 3, 4, 5 }.All(p => texasPoints.Contains(p))) return true;

        // The caller passes distinct values in descending order, so any five in a row whose ends
        // differ by 4 are consecutive. With fewer than five distinct values the loop never runs
        // and the result is false.
        for (int i = 0; i <= texasPoints.Count - 5; i++)
        {
            if (texasPoints[i] - texasPoints[i + 4] == 4) return true;
        }
        return false;
    }

    /// <summary>
    /// 获取组合
    /// </summary>
    /// <param name="cards"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private List<List<Card>> GetCombinations(List<Card> cards, int count)
    {
        // Fills result by backtracking; choosing 5 from 7 gives 21 lists.
        var result = new List<List<Card>>();
        GenerateCombinations(cards, count, 0, new List<Card>(), result);
        return result;
    }

    private void GenerateCombinations(List<Card> cards, int count, int start, List<Card> current, List<List<Card>> result)
    {
        if (current.Count == count)
        {
            // Copies the list because current is the same list, mutated throughout the recursion.
            result.Add(new List<Card>(current));
            return;
        }

        // Starting each level at start keeps picks in index order, so every subset appears exactly
        // once.
        for (int i = start; i < cards.Count; i++)
        {
            current.Add(cards[i]);
            GenerateCombinations(cards, count, i + 1, current, result);
            // Removes the last pick so the next loop step tries the following card in its place.
            current.RemoveAt(current.Count - 1);
        }
    }

    public EM_PokerAction DoAction()
    {
        // A folded seat keeps folding on every later turn.
        if (isFold)
        {
            return EM_PokerAction.Fold;
        }

        if (isBackCard)
        {
            //读表获取信息
            var PokeConfigList = ConfigLoader.GetConfigsList<PokeConfig>();
            // Finds the config row whose HardLevel matches the current difficulty; its RoundNID
            // fields name the AI weight group for each betting round.
            var tempConfig = PokeConfigList.Find(x => x.HardLevel == (int)PokerGameManager.instance.curDiff);
            int nGroupID = -1;

            // Betting rounds 1 to 4 map to groups; any other round leaves -1 and fails the check
            // below.
            switch (PokerGameManager.instance.nRound)
            {
                case 1: nGroupID = tempConfig.Round1ID; break;
                case 2: nGroupID = tempConfig.Round2ID; break;
                case 3: nGroupID = tempConfig.Round3ID; break;
                case 4: nGroupID = tempConfig.Round4ID; break;
            }

            Util.Check(nGroupID > 0, "CHECK");

            var PokeAIConfigList = ConfigLoader.GetConfigsList<PokeAIConfig>().FindAll(x => x.GroupID == nGroupID);
            // Picks the weight row whose Type equals the current best hand type.
            var tempPokeAIConfig = PokeAIConfigList.Find(x => x.Type == (int)bestPair.Key);


            EM_PokerAction action = EM_PokerAction.Check;

            //第一轮-未加注
            //1）未加注，无加注可加放弃，还剩机器人还可以操作
            //2）未加注，无加注可加放弃，只剩玩家可操作
            //第一轮-加注
            //3）已加注，无加注可加，还剩机器人还可以操作
            //4）已加注，无加注可加，只剩玩家可操作

            //第二轮-未加注
            //1）未加注，无加注可加放弃，还剩机器人还可以操作
            //2) 未加注，无加注可加放弃，只剩玩家可操作
            //第二轮-加注
            //3）已加注，无加注可加，还剩机器人还可以操作
            //4）已加注，无加注可加，只剩玩家可操作

            //第二轮(加注）提高概率跟注
            if (PokerGameManager.instance.nRound == 1)
            {
                // In round 1 a robot never checks: it either opens with a raise or fold, or
                // answers a raise with a call or fold.
                if (bNeedAfterAdd)
                {
                    // When this is the last robot still on the table, the fold weight is zero, so
                    // it must call or raise.
                    if (PokerGameManager.instance.isLastAIOnTable()) //只有玩家剩下的话，一定跟注
                        action = SelectAction(0, 0, 0, tempPokeAIConfig.FollowWeight);
                    else
                        action = SelectAction(0, 0, tempPokeAIConfig.GiveUpWeight, tempPokeAIConfig.FollowWeight);
                }
                else
                {
                    if (PokerGameManager.instance.isLastAIOnTable())
                        action = SelectAction(0, tempPokeAIConfig.AddWeight, 0, 0);
                    else
                        action = SelectAction(0, tempPokeAIConfig.AddWeight, tempPokeAIConfig.GiveUpWeight, 0);
                }
            }
            else
            {
                // Later rounds use AfterRoundFollowWeight for calls, and PassWeight lets an
                // unraised robot check.
                if (bNeedAfterAdd)
                {
                    if (PokerGameManager.instance.isLastAIOnTable())
                        action = SelectAction(0, 0, 0, tempPokeAIConfig.AfterRoundFollowWeight);
                    else
                        action = SelectAction(0, 0, tempPokeAIConfig.GiveUpWeight, tempPokeAIConfig.AfterRoundFollowWeight);
                }
                else
                {
                    if (PokerGameManager.instance.isLastAIOnTable())
                        action = SelectAction(tempPokeAIConfig.PassWeight, tempPokeAIConfig.AddWeight, 0, 0);
                    else
                        action = SelectAction(tempPokeAIConfig.PassWeight, tempPokeAIConfig.AddWeight, tempPokeAIConfig.GiveUpWeight, 0);
                }
            }

            return action;
        }


        // Seats without isBackCard get no automatic choice and always report Check.
        return EM_PokerAction.Check;
    }

    /// <summary>
    /// 实现根据权重随机选择操作
    /// </summary>
    /// <param name="checkWeight">Check的权重</param>
    /// <param name="raiseWeight">加注的权重</param>
    /// <param name="foldWeight">弃牌的权重</param>
    /// <param name="callBlindWeight">跟注的权重</param>
    /// <returns>被选正的操作</returns>
    public EM_PokerAction SelectAction(int checkWeight, int raiseWeight, int foldWeight, int callBlindWeight)
    {
        // 检查权重总和是否大于0
        int totalWeight = checkWeight + raiseWeight + foldWeight + callBlindWeight;
        // All-zero weights give Fold.
        if (totalWeight <= 0)
        {
            Debug.LogWarning("所有权重都为0，将默认返回弃牌");
            return EM_PokerAction.Fold;
        }

        //钱不够跟注就弃牌
        if (LocalMoney < PokerGameManager.instance.currentChip)
        {
            // A stack smaller than the table's current bet folds before any roll.
            return EM_PokerAction.Fold;
        }

        // 生成0到总权重之间的随机数
        int randomValue = UnityEngine.Random.Range(0, totalWeight);

        // 检查是否选中Check
        int currentWeight = 0;
        // Weights form consecutive ranges. With 30, 20, 10 and 40, the roll from 0 to 99 gives
        // Check for 0-29, Raise for 30-49, Fold for 50-59 and CallBlind for 60-99.
        currentWeight += checkWeight;
        if (randomValue < currentWeight)
        {
            return EM_PokerAction.Check;
        }

        // 检查是否选中Raise
        currentWeight += raiseWeight;
        if (randomValue < currentWeight)
        {
            return EM_PokerAction.Raise;
        }

        // 检查是否选中Fold
        currentWeight += foldWeight;
        if (randomValue < currentWeight)
        {
            return EM_PokerAction.Fold;
        }

        // 默认返回跟注
        return EM_PokerAction.CallBlind;
    }

    public void Pass()
    {
        // Moves no chips; it only shows the pass label on robot seats.
        if (isBackCard)
        {
            ActionShow.SetActive(true);
            ActionShow.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationManager.Instance.Get(8263, ActionShow.GetChild(0));
        }
    }

    public bool Follow()
    {
        // Returns true when the seat stays in the hand and false when it folds.
        if (isFold) return false;

        //玩家跟注就是和当前轮的筹码数
        int toCall = 0;

        // 计算跟注金额
        toCall = PokerGameManager.instance.currentChip - currentRoundBet;

        //玩家尝试All In
        if (LocalMoney <= toCall)
        {
            // A robot folds when its stack is at or below the amount owed, even when exactly
            // equal.
            if (isBackCard) //放弃
            {
                GiveUp();
                lastAction = EM_PokerAction.Fold;
                return false;
            }
            else if (index == 4) //玩家
            {
                // Seat 4 goes all in with its whole stack and flags the table as out of money.
                toCall = LocalMoney;
                PokerGameManager.instance.bIsNoMoney = true;
                lastAction = EM_PokerAction.Check;
            }
        }

        // 如果有跟注金额
        if (toCall > 0)
        {
            // With currentChip 200 and 50 already bet this round, 150 moves from the stack to both
            // bet counters and is saved.
            LocalMoney -= toCall;
            currentRoundBet += toCall; // 累加本轮下注
            OutMoney += toCall;
            GetModel<PokeModel>().lstLocalMoney[index] = LocalMoney;
            GetModel<PokeModel>().SaveLocalMoney();

            hasActedThisRound = true; // 标记本轮已行动

            if (isBackCard)
            {
                ActionShow.SetActive(true);
                ActionShow.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationManager.Instance.Get(8260, ActionShow.GetChild(0));
            }

            UpdateMoneyDisplay();
            return true;
        }
        else if (toCall == 0)
        {
            //不加注就是pass，有人加注就是跟注
            if (index == 4) //玩家跟注0-PASS
            {
                // With nothing owed, seat 4 passes.
                Pass();
                lastAction = EM_PokerAction.Check;
                return true;
            }
            else
            {
                // Any other seat with nothing owed gives up on this path.
                GiveUp();
                lastAction = EM_PokerAction.Fold;
                return false;
            }
        }
        else
        {
            //不跟注-放弃
            GiveUp();
            // A negative amount owed means this round's bet exceeds currentChip, and the seat
            // gives up.
            lastAction = EM_PokerAction.Fold;
            return false;
        }
    }

    public void GiveUp()
    {
        isFold = true;

        if (isBackCard)
        {
            ActionShow.SetActive(true);
            ActionShow.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationManager.Instance.Get(8261, ActionShow.GetChild(0));
        }

        // Grays out both cards; SetCard clears the material at the next deal.
        Card1.GetComponent<Image>().material = Util.GrayMat;
        Card2.GetComponent<Image>().material = Util.GrayMat;
    }

    public void ShowCard()
    {
        // Draws both cards face up using the sprite call's default flag, and hides the action
        // label.
        if (card1 != null && card2 != null)
        {
            Card1.sprite = PokerGameManager.instance.GetCardSprite(card1);
            Card2.sprite = PokerGameManager.instance.GetCardSprite(card2);

            HideActionShow();
        }
    }

    public void AddChip(int value, bool bIsDefaultAdd = false)
    {
        //机器人或者玩家加注
        //如果加注金额 > 玩家资金或者机器人资金，玩家全押

        if (PokerGameManager.instance.currentChip <= value && LocalMoney >= value)
        {
            // The table's bet is raised only when the value is at least the current bet and this
            // seat can afford it.
            PokerGameManager.instance.currentChip = value;
        }

        if (LocalMoney >= value)
        {
            // 增加当前玩家加注筹码
            LocalMoney -= value;
            OutMoney += value;
            currentRoundBet += value;
            GetModel<PokeModel>().lstLocalMoney[index] = LocalMoney;
            GetModel<PokeModel>().SaveLocalMoney();

            // A voluntary raise tells the manager so others respond; a default add only clears
            // bHasAddChip.
            if (!bIsDefaultAdd)
            {
                // 主动加注，需要触发其他玩家响应
                PokerGameManager.instance.OnPlayerRaise(this);
            }
            else
            {
                PokerGameManager.instance.bHasAddChip = false;
            }

            UpdateMoneyDisplay();

            if (isBackCard && !bIsDefaultAdd)
            {
                ActionShow.SetActive(true);
                ActionShow.GetChild(0).GetComponent<TextMeshProUGUI>().text = LocalizationManager.Instance.Get(8262, ActionShow.GetChild(0));
            }
        }
        else
        {
            //all in
            
            if (index == 4) // 玩家
            { 
                // Only seat 4 goes all in, and only when the add is not a default one; the stack
                // is zeroed and its slot saved as 0.
                if (LocalMoney > 0)
                {
                    //非自动下注时全押
                    if (!bIsDefaultAdd)
                    {
                        value = LocalMoney;
                        LocalMoney = LocalMoney - value;
                        OutMoney += value;
                        currentRoundBet += value;
                        GetModel<PokeModel>().lstLocalMoney[index] = 0;
                        GetModel<PokeModel>().SaveLocalMoney();
                    }
                }
                else
                {
                    //pass
                    Pass();
                    lastAction = EM_PokerAction.Check;
                }
            }

            // On a short stack, round 1 ends in a robot's fold and later rounds show a pass. Seat 4
            // after its all-in stays in the hand with the chips it put in.
            if (PokerGameManager.instance.nRound == 1 && index != 4)
            {
                GiveUp();
                lastAction = EM_PokerAction.Fold;
            }
            else
            {
                //pass
                Pass();
                lastAction = EM_PokerAction.Check;
            }

        }


    }

    private void UpdateTxtPrincipal()
    {
        // Shows the localized stack label followed by the current stack amount.
        txtPrincipal.text = LocalizationManager.Instance.Get(8266,txtPrincipal,LocalMoney.ToString()) + LocalMoney.ToString();
    }

    /// <summary>
    /// Redraws stack, pile sprite and bet labels, then has the manager refresh its own chip
    /// display.
    /// </summary>
    public void UpdateMoneyDisplay()
    {
        UpdateTxtPrincipal();
        RefreshMoneyPile();
        txtOutValue.text = OutMoney.ToString();
        OutBG.SetActive(OutMoney > 0);
        txtOutValue.SetActive(OutMoney > 0);

        PokerGameManager.instance.UpdateChipDisplay();
    }

    public void HideActionShow()
    {
        // Only robot seats show action labels.
        if (isBackCard)
            ActionShow.SetActive(false);
    }

    public void ShowCardType(bool isShow)
    {
        // The card-type label is shown only on robot seats; its text comes from the manager using
        // this player's evaluated hand.
        if (!isBackCard) return;

        if (isShow)
        {
            txtCardType.transform.parent.SetActive(true);
            txtCardType.text = PokerGameManager.instance.GetCardTypeName(this);
        }
        else
        {
            txtCardType.transform.parent.SetActive(false);
        }
    }

    private void Update()
    {
       
    }
}
