/*
 * Runs a single-player 21 card game against a computer dealer, with a win streak that pays gold
 * and boost time. Awake builds a 52-entry card pool and wires the buttons. Start or Again calls
 * Init to clear the table, then CO_StartPost deals to the dealer, player, dealer and player. The
 * player draws through Follow until they stop or reach 21. EnemyTurn then reveals the face-down
 * card and keeps dealing to the dealer until it passes 17. CalcScore settles each round once,
 * growing nWinNum up to 5 or resetting it through WhenLose.
 */
using DG.Tweening;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Kirurobo;
using System.Collections;
using QFramework;
using UnityEngine.EventSystems;
public class LittleGamePanel : UIPanel
{
    /// <summary>
    /// Sprite folder prefix. PostCard and ShowBackCard append a suit name and a rank, e.g.
    /// "Icon/21点/" + "红心" + "A".
    /// </summary>
    string iconPath = "Icon/21点/";
    public Button Close;
    public Transform bg; //背景
    /// <summary>
    /// Filled once in Awake with 4 suits × ranks 1..13 = 52 entries. Drawing picks an entry by
    /// index and leaves the list unchanged, so the same card can come up more than once in a round.
    /// </summary>
    private List<Card> cards = new List<Card>(); // Cards
    public Transform CardPos; //初始位置

    public Transform UCardPos; // 玩家调整位置
    public Transform ECardPos; // 电脑调整位置
    public Transform DescFrame; // 规则说明
    /// <summary>
    /// A hand's n-th card, counting from 1, sits MoveOffset*(n-1) to the right of its anchor, so
    /// the third card is at 100.
    /// </summary>
    int MoveOffset = 50; // 偏移大小

    /// <summary>
    /// One star per win in the current streak. RefreshStars indexes it up to nWinNum, so it needs
    /// at least 5 entries.
    /// </summary>
    public List<Transform> lstStars;

    public Button btnFollow, btnGiveUp, btnAgain,btnDesc,btnStart,btnGetFiveReward,btnGetReward;
    List<Card> lstUCards = new List<Card>(); // 玩家已有牌
    List<Card> lstEnemyCards = new List<Card>(); //电脑已有牌
    private GameObject BackCard; // 电脑背面牌

    /// <summary>
    /// Read only by the debug key in Update to alternate who gets a card. PostCard's parameter of
    /// the same name hides it inside that method.
    /// </summary>
    bool isU = true;
    int UCurPoint = 0; // 玩家当前点数
    int EnemyCurPoint = 0; // 电脑当前点数
    public TextMeshProUGUI txtUPoint,txtEPoint;

    /// <summary>
    /// Set by CalcScore so each round is settled once. While it is true, PostCard deals nothing.
    /// Init clears it.
    /// </summary>
    bool isOver = false; // 对局是否结束


    /// <summary>
    /// Cleared when the player gives up or reaches 21 or more. From then on, each dealer card that
    /// finishes its tween calls EnemyTurn again, and that keeps the dealer drawing.
    /// </summary>
    bool isYourTurn = true; // 是否是你的回合

    /// <summary>
    /// Guards ShowBackCard so the hole card flips only once per round. Init clears it.
    /// </summary>
    bool isBackShow = false;

    /// <summary>
    /// Not touched by Init, so it carries across rounds. AddWinNum caps it at 5, and OnEnable,
    /// WhenLose and OnRewardClick reset it.
    /// </summary>
    int nWinNum = 0; // 连胜次数
    int nRewardGold = 0; // 奖励金币

    public TextMeshProUGUI txtRewardGold,txtRewardTime;
    private void Awake()
    {
        // 关闭
        Close.onClick.AddListener(() => 
        {
            // Leaving with a streak pays its reward first. Streak n reads ConstConfig n+50 (n = 3
            // reads 53), whose string parses to [gold, time], and time is multiplied by 60 before
            // it is added to BoostTime. The streak itself is zeroed by OnEnable the next time the
            // panel is shown.
            if (nWinNum > 0)
            {
                var temp = Util.ParseStringToIntList(ConfigLoader.GetConfig<ConstConfig>(nWinNum+50).StringValue);
                var gold = temp[0];
                var time = temp[1];
                this.GetModel<GameModel>().Money.Value += gold;
                this.GetModel<GameModel>().BoostTime.Value += time*60;
                TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(6014),gold),bg);
                AudioManager.Instance.PlayAudio(AudioType.CustomerPay);
            }
            UIManager.Instance.LittleGame21Point.SetActive(false);
        });

        btnGetReward.onClick.AddListener(() => 
        {
            // Pays the same reward as Close, but the tip also shows the time. OnEnable is then
            // called directly to zero the streak and return to the start buttons while the panel
            // stays open.
            if (nWinNum > 0)
            {
                var temp = Util.ParseStringToIntList(ConfigLoader.GetConfig<ConstConfig>(nWinNum+50).StringValue);
                var gold = temp[0];
                var time = temp[1];
                this.GetModel<GameModel>().Money.Value += gold;
                this.GetModel<GameModel>().BoostTime.Value += time*60;
                TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(6014),gold)+string.Format(LocalizationManager.Instance.Get(57),time), bg);
                AudioManager.Instance.PlayAudio(AudioType.CustomerPay);
                OnEnable();
            }
        });

        btnDesc.onClick.AddListener(()=>{
            DescFrame.gameObject.SetActive(true);
        });

        // 初始化牌池
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j <= 13; j++)
            {
                Card card = new Card();
                // Casts 0..3 to the suit enum. PostCard and ShowBackCard turn its four values Tao,
                // Xin, Mei and Fang into sprite names.
                card.eM_CardFlower = (EM_CardFlower)i;
                card.Point = j;
                cards.Add(card);
            }
        }

        // 继续
        btnFollow.onClick.AddListener(() =>
        {
            // At 21 or more the player may not draw. Reaching that total already passes the turn
            // to the dealer in PostCard's tween callback.
            if (UCurPoint >= 21)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8011), bg);
                return;
            }
            if (!isYourTurn)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8012), bg);
                return;
            }
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            PostCard(true);
        });

        // 放弃
        btnGiveUp.onClick.AddListener(() =>
        {
            if (!isYourTurn)
            {
                return;
            }
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            // Stopping hands play to the dealer. The round is still settled by comparing totals in
            // CalcScore, not counted as an automatic loss.
            isYourTurn = false;
            EnemyTurn();
        });

        //开始游戏
        btnStart.onClick.AddListener(() =>
        {
            // Init must run before dealing. It empties both hands, totals and flags, so the first
            // dealer card of the new deal is the face-down one.
            Init();
            StartCoroutine(CO_StartPost());
        });

        //再来一局
        btnAgain.onClick.AddListener(() =>
        {
            Init();
            StartCoroutine(CO_StartPost());
        });

        btnGetFiveReward.onClick.AddListener(OnRewardClick);
    }
    /// <summary>
    /// Each time the panel is shown, the streak restarts at 0 and only Start is offered. Init turns
    /// Follow and GiveUp on, so the lines after it switch them back off.
    /// </summary>
    private void OnEnable()
    {
        nWinNum = 0;
        RefreshStars();
        Init();
        btnStart.gameObject.SetActive(true);
        btnAgain.gameObject.SetActive(false);
        btnGiveUp.gameObject.SetActive(false);
        btnFollow.gameObject.SetActive(false);
        DescFrame.gameObject.SetActive(false);
        btnGetReward.gameObject.SetActive(false);
    }
    private void OnDisable()
    {
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    private void Init()
    {
        isBackShow = false;
        isYourTurn = true;
        isOver = false;
        UCurPoint = 0;
        EnemyCurPoint = 0;
        lstUCards.Clear();
        lstEnemyCards.Clear();
        // Resets one round but keeps nWinNum. Card objects under both hand anchors are gathered
        // into a list first and then destroyed.
        List<GameObject> lstGO = new List<GameObject>();
        foreach (Transform card in ECardPos)
        {
            lstGO.Add(card.gameObject);
        }
        foreach (Transform card in UCardPos)
        {
            lstGO.Add(card.gameObject);
        }
        foreach (var go in lstGO)
        {
            Destroy(go.gameObject);
        }
        RefreshScore();
        RefreshStars();
        btnAgain.gameObject.SetActive(false);
        btnGetReward.gameObject.SetActive(false);
        btnFollow.gameObject.SetActive(true);
        btnGiveUp.gameObject.SetActive(true);
        btnStart.gameObject.SetActive(false);
        btnGetFiveReward.gameObject.SetActive(false);
    }
    /// <summary>
    /// Handle of the running dealer step. A new EnemyTurn stops the previous step rather than
    /// letting two run at once.
    /// </summary>
    Coroutine co_EnemyTurn;
    void EnemyTurn()
    {
        // ShowBackCard is called on every dealer step but flips only the first time. This makes
        // the dealer's full total visible as soon as its turn begins.
        ShowBackCard();
        if(co_EnemyTurn != null) StopCoroutine(co_EnemyTurn);
        co_EnemyTurn = StartCoroutine(CO_EnemyTurn());
    }
    IEnumerator CO_EnemyTurn()
    {
        // The dealer stands at 18 or more and the round is settled. Otherwise it draws after half
        // a second, and that card's tween callback calls EnemyTurn again. A dealer bust is settled
        // directly inside PostCard.
        if (EnemyCurPoint > 17)
        {
            CalcScore();
        }
        else
        {
            yield return new WaitForSeconds(.5f);
            PostCard(false);
        }
    }
    IEnumerator CO_StartPost()
    {
        // Follow and GiveUp are disabled and grayed during the deal so the player cannot act
        // between the half-second steps. The dealer receives cards 1 and 3, and card 1 is dealt
        // face down.
        btnFollow.interactable = false;
        Util.GrayImg(btnFollow.transform, true);
        btnGiveUp.interactable = false;
        Util.GrayImg(btnGiveUp.transform, true);
        PostCard(false);
        yield return new WaitForSeconds(.5f);
        PostCard(true);
        yield return new WaitForSeconds(.5f);
        PostCard(false);
        yield return new WaitForSeconds(.5f);
        PostCard(true);
        isYourTurn = true;
        btnFollow.interactable = true;
        btnGiveUp.interactable = true;
        Util.GrayImg(btnFollow.transform, false);
        Util.GrayImg(btnGiveUp.transform, false);
    }
    void PostCard(bool isU)
    {
        if (isOver)
        {
            Debug.Log("对局已结束.");
            return;
        }
        AudioManager.Instance.PlayAudio(AudioType.SmallGameSound);
        // The integer Random.Range excludes its upper bound, so index runs from 0 to Count-1.
        int index = UnityEngine.Random.Range(0, cards.Count); // 随机抽取一张牌
        Card card = cards[index];
        string cFlower = "";
        if (card.eM_CardFlower == EM_CardFlower.Tao)
        {
            cFlower = "黑桃";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Xin)
        {
            cFlower = "红心";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Mei)
        {
            cFlower = "梅花";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Fang)
        {
            cFlower = "方片";
        }
        string cPoint = "";
        if (card.Point == 11)
        {
            cPoint = "J";
        }
        else if (card.Point == 12)
        {
            cPoint = "Q";
        }
        else if (card.Point == 13)
        {
            cPoint = "K";
        }
        else if (card.Point == 1)
        {
            cPoint = "A";
        }
        else
        {
            cPoint = card.Point.ToString();
        }
        // 克隆出一张卡片
        if (!isU && lstEnemyCards.Count == 0)
        {
            cFlower = "back";
            cPoint = "";
        }

        GameObject goCard = Instantiate(ResManager.Instance.Load<GameObject>("Prefabs/Card/Card"));
        goCard.GetComponent<Image>().sprite = ResManager.Instance.Load<Sprite>(iconPath + cFlower + cPoint);
        goCard.transform.SetParent(CardPos); // 先放在初始位置下, 然后移动
        goCard.transform.localPosition = Vector3.zero;
        goCard.transform.localScale = Vector3.one * .35f;
        if (cFlower == "back")
        {
            BackCard = goCard;
        }
        if (isU)
        {
            // The total is recomputed from the whole hand on each card. 2..9 count their value,
            // and 10, J, Q and K count 10. Every ace first counts 1, then aces are raised by 10
            // one at a time while the total stays at or below 21. Example A, A, 9: 9 + 2 = 11, the
            // first ace adds 10 to reach 21, and the second would give 31, so the total is 21.
            UCurPoint = 0;
            lstUCards.Add(card);
            int aceCount = 0;
            for (int i = 0; i < lstUCards.Count; i++)
            {
                if (lstUCards[i].Point != 1)
                {
                    if (lstUCards[i].Point >= 10)
                    {
                        UCurPoint += 10;
                    }
                    else
                    {
                        UCurPoint += lstUCards[i].Point;
                    }
                }
                else
                {
                    aceCount++;
                }
            }
            if (aceCount > 0)
            {
                UCurPoint += aceCount;
                for (int i = 0; i < aceCount; i++)
                {
                    if (UCurPoint + 10 <= 21) UCurPoint += 10;
                    else break;
                }
            }
            // The card flies in world space to its slot beside the player anchor over 0.2 s. It is
            // then reparented and laid out locally with an integer vertical jitter of -15..14 and
            // a tilt of -30..29 degrees. Reaching 21 or more ends the player's turn only once this
            // animation completes.
            goCard.transform.DOMove(UCardPos.transform.position + Vector3.right * MoveOffset * (lstUCards.Count - 1),0.2f).OnComplete(()=>{
                goCard.transform.SetParent(UCardPos);
                float fOffset = UnityEngine.Random.Range(-15, 15);
                goCard.transform.localPosition = Vector3.zero + Vector3.right * MoveOffset * (lstUCards.Count - 1) + Vector3.up * fOffset;
                float fAngel = UnityEngine.Random.Range(-30, 30);
                goCard.transform.eulerAngles = new Vector3(0, 0, fAngel);
                if (UCurPoint >= 21)
                {
                    isYourTurn = false;
                    EnemyTurn();
                }
            }).SetEase(Ease.Linear);
        }
        else
        {
            // Applies the same total rule as the player's hand to the dealer's cards.
            EnemyCurPoint = 0;
            lstEnemyCards.Add(card);
            int aceCount = 0;
            for (int i = 0; i < lstEnemyCards.Count; i++)
            {
                if (lstEnemyCards[i].Point != 1)
                {
                    if (lstEnemyCards[i].Point >= 10)
                    {
                        EnemyCurPoint += 10;
                    }
                    else
                    {
                        EnemyCurPoint += lstEnemyCards[i].Point;
                    }
                }
                else
                {
                    aceCount++;
                }
            }
            if (aceCount > 0)
            {
                EnemyCurPoint += aceCount;
                for (int i = 0; i < aceCount; i++)
                {
                    if (EnemyCurPoint + 10 <= 21) EnemyCurPoint += 10;
                    else break;
                }
            }
            // 移动出来
            goCard.transform.DOMove(ECardPos.transform.position + Vector3.right * MoveOffset * (lstEnemyCards.Count - 1),0.3f).OnComplete(()=>{
                // The dealer's tween takes 0.3 s. Both checks below can fire for the same card,
                // and the second EnemyTurn stops the coroutine the first one started, so only one
                // dealer step runs.
                goCard.transform.SetParent(ECardPos);
                float fOffset = UnityEngine.Random.Range(-15, 15);
                goCard.transform.localPosition = Vector3.zero + Vector3.right * MoveOffset * (lstEnemyCards.Count - 1) + Vector3.up * fOffset;
                float fAngel = UnityEngine.Random.Range(-30, 30);
                goCard.transform.eulerAngles = new Vector3(0, 0, fAngel);
                if (UCurPoint >= 21)
                {
                    isYourTurn = false;
                    EnemyTurn();
                }
                // While isYourTurn is false, this callback continues the dealer's drawing loop
                // through EnemyTurn.
                if (!isYourTurn)
                {
                    EnemyTurn();
                }
            }).SetEase(Ease.Linear);
        }
        // The score text updates at once, while the card is still moving. A dealer bust ends the
        // round here without waiting for the tween. The callback's later EnemyTurn then finds
        // isOver set, and CalcScore returns early.
        RefreshScore();
        if (EnemyCurPoint > 21)
        {
            CalcScore();
        }
    }
    /// <summary>
    /// 显示背面的牌
    /// </summary>
    void ShowBackCard()
    {
        // Needs at least one dealer card and BackCard set, which the opening deal provides. The
        // flip squashes the card's x scale to 0 in 0.2 s, swaps in the face sprite, then restores
        // the earlier x scale (0.35 from PostCard) in 0.2 s.
        if (isBackShow) return;
        isBackShow = true;
        float scaleRatio = BackCard.transform.localScale.x;
        string objName = "";
        var card = lstEnemyCards[0];
        if (card.eM_CardFlower == EM_CardFlower.Tao)
        {
            objName = "黑桃";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Xin)
        {
            objName = "红心";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Mei)
        {
            objName = "梅花";
        }
        else if (card.eM_CardFlower == EM_CardFlower.Fang)
        {
            objName = "方片";
        }
        // Ranks 2..10 use their number, 1 becomes A, and 11..13 become J, Q and K, matching the
        // sprite names PostCard builds.
        string temp = card.Point.ToString();
        if (card.Point == 1)
        {
            temp = "A";
        }
        if (card.Point == 11)
        {
            temp = "J";
        }
        else if (card.Point == 12)
        {
            temp = "Q";
        }
        else if (card.Point == 13)
        {
            temp = "K";
        }
        BackCard.transform.DOScaleX(0, 0.2f).OnComplete(() => 
        {
            BackCard.GetComponent<Image>().sprite = ResManager.Instance.Load<Sprite>(iconPath + objName + temp);
            BackCard.transform.DOScaleX(scaleRatio, 0.2f).SetEase(Ease.Linear);
        }).SetEase(Ease.Linear);
        // Passing true makes the dealer label show its full total instead of only the visible
        // card.
        RefreshScore(true);

    }
    private void RefreshScore(bool isShow=false)
    {
        // While the hole card is hidden and the dealer holds exactly 2 cards, only the second
        // card's value is shown. J, Q and K show as 10 and an ace as 1, so a hidden card plus K
        // reads 10/21. With fewer than 2 dealer cards the label reads 0/21; otherwise it shows the
        // real total.
        int size = 0;
        if (!isShow)
        {
            if (lstEnemyCards.Count == 2)
            {
                if (lstEnemyCards[1].Point > 10)
                {
                    size = 10;
                }
                else
                {
                    size = lstEnemyCards[1].Point;
                }
            }
            else
            {
                size = EnemyCurPoint;
            }
        }
        else
        {
            size = EnemyCurPoint;
        }
        if (lstEnemyCards.Count < 2)
        {
            txtEPoint.text = 0.ToString() + "/21";
        }
        else
        {
            txtEPoint.text = size.ToString() + "/21";
        }
        txtUPoint.text = UCurPoint.ToString() + "/21";
    }
    private void AddWinNum()
    {
        // Wins beyond 5 don't raise the streak, but the stars, the five-win check and the
        // achievement report still run. Max21Num keeps the highest streak reached.
        if (nWinNum < 5)
        {
            nWinNum += 1;
            var model = this.GetModel<GameModel>();
            if (nWinNum > model.Max21Num.Value)
            {
                model.Max21Num.Value = nWinNum;
            }
        }
        RefreshStars();
        WhenAllWin();
        //--Steam 21点连胜成就
        this.GetModel<SteamAchievementModel>().LittleGame21SeriesWins(nWinNum);
    }

    /// <summary>
    /// 刷新星星状态
    /// </summary>
    private void RefreshStars()
    {
        foreach (var item in lstStars)
        {
            item.SetActive(false);
        }
        // Hides all stars, then lights the first nWinNum of them.
        for (int i = 0; i < nWinNum; i++)
        {
            lstStars[i].SetActive(true);
        }

        // Previews the reward the current streak would pay from config nWinNum+50, or +0 with no
        // streak.
        int gold_tmp = 0;
        int time_tmp = 0;
        if(nWinNum > 0) {
            var temp = Util.ParseStringToIntList(ConfigLoader.GetConfig<ConstConfig>(nWinNum+50).StringValue);
            gold_tmp = temp[0] ;
            time_tmp = temp[1];
        }

        //连胜奖励
        txtRewardGold.text = "+"+gold_tmp.ToString();;
        txtRewardTime.text = string.Format(LocalizationManager.Instance.Get(57,txtRewardTime,null,time_tmp.ToString()),time_tmp);
    }
    /// <summary>
    /// 计算得分
    /// </summary>
    private void CalcScore()
    {
        // Runs once per round because of isOver. Branch order matters: a dealer bust while the
        // player is at 21 or under wins first. After that, a player bust loses unless both bust,
        // and a double bust leaves the streak unchanged.
        if (isOver) return;
        isOver = true;
        btnFollow.gameObject.SetActive(false);
        btnGiveUp.gameObject.SetActive(false);

        btnAgain.gameObject.SetActive(true);
        btnGetReward.gameObject.SetActive(true);
        if (EnemyCurPoint > 21 && UCurPoint <= 21)
        {
            AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
            TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8013), bg);
            AddWinNum();
            Debug.Log("胜利");
            // btnGetReward stays visible after a round, but it is disabled and grayed while there
            // is no streak.
            btnGetReward.interactable = nWinNum > 0;
            Util.GrayImg(btnGetReward.transform, nWinNum<=0);
        }
        else if (UCurPoint > 21)
        {
            if (EnemyCurPoint > 21)
            {
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8014), bg);
                Debug.Log("双方都爆了.");
                btnGetReward.interactable = nWinNum > 0;
                Util.GrayImg(btnGetReward.transform, nWinNum<=0);
            }
            else
            {
                AudioManager.Instance.PlayAudio(AudioType.SmallGameLose);
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8015), bg);
                WhenLose();
                Debug.Log("失败");
            }
        }
        else
        {
            // With neither side bust, 7 or more cards decides first. The dealer is checked before
            // the player, so if both hold 7 the player loses. Two 21s then go to the hand with
            // fewer cards, and equal counts are a tie.
            if (lstEnemyCards.Count >= 7)
            {
                AudioManager.Instance.PlayAudio(AudioType.SmallGameLose);
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8016), bg);
                WhenLose();
            }
            else if (lstUCards.Count >= 7)
            {
                AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
                TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8017), bg);
                AddWinNum();
                btnGetReward.interactable = nWinNum > 0;
                Util.GrayImg(btnGetReward.transform, nWinNum<=0);
            }
            else if (EnemyCurPoint == 21 && UCurPoint == 21)
            {
                if (lstUCards.Count < lstEnemyCards.Count)
                {
                    AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8018), bg);
                    AddWinNum();
                    btnGetReward.interactable = nWinNum > 0;
                    Util.GrayImg(btnGetReward.transform, nWinNum<=0);
                }
                else if (lstUCards.Count > lstEnemyCards.Count)
                {
                    AudioManager.Instance.PlayAudio(AudioType.SmallGameLose);
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8019), bg);
                    WhenLose();
                }
                else
                {
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8020), bg);
                    btnGetReward.interactable = nWinNum > 0;
                    Util.GrayImg(btnGetReward.transform, nWinNum<=0);
                }
            }
            else
            {
                // Otherwise the smaller distance to 21 wins. Dealer 18 and player 20 give e = 3
                // and p = 1, so e > p and the player wins. Equal distances are a tie that keeps
                // the streak.
                int e = 21 - EnemyCurPoint;
                int p = 21 - UCurPoint;
                if (e > p)
                {
                    AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8021), bg);
                    AddWinNum();
                }
                else if (e < p)
                {
                    AudioManager.Instance.PlayAudio(AudioType.SmallGameLose);
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8022), bg);
                    WhenLose();
                }
                else
                {
                    TipsManager.instance.ShowLittleGameTip(LocalizationManager.Instance.Get(8020), bg);
                }
                btnGetReward.interactable = nWinNum > 0;
                Util.GrayImg(btnGetReward.transform, nWinNum<=0);
            }
        }
    }

    /// <summary>
    /// 点击领取奖励
    /// </summary>
    void OnRewardClick()
    {
        // Pays the five-win reward from ConstConfig 55, the same entry a 5-win streak reads. It
        // then clears the streak and offers Start again; the old hands are cleared later by Init
        // when Start is pressed.
        var temp = Util.ParseStringToIntList(ConfigLoader.GetConfig<ConstConfig>(55).StringValue);
        var gold_tmp = temp[0] ;
        var time_tmp = temp[1];
        this.GetModel<GameModel>().Money.Value += gold_tmp;
        this.GetModel<GameModel>().BoostTime.Value += time_tmp*60;
        TipsManager.instance.ShowLittleGameTip(string.Format(LocalizationManager.Instance.Get(6014),gold_tmp),bg);
        nWinNum = 0;
        RefreshStars();
        btnStart.SetActive(true);
        btnGetFiveReward.SetActive(false);
    }

    void WhenAllWin()
    {
        // At 5 wins the five-win reward button replaces Again and GetReward. Play cannot continue
        // until that reward is claimed or the panel is closed.
        if (nWinNum < 5)
        {
            return;
        }
        btnAgain.SetActive(false);
        btnGetReward.SetActive(false);
        btnGetFiveReward.SetActive(true);
    }

    void WhenLose()
    {
        // Returns to the start state like OnEnable but without calling Init, so the finished hands
        // stay on the table until Start is pressed.
        nWinNum = 0;
        RefreshStars();
        btnStart.gameObject.SetActive(true);
        btnAgain.gameObject.SetActive(false);
        btnGiveUp.gameObject.SetActive(false);
        btnFollow.gameObject.SetActive(false);
        DescFrame.gameObject.SetActive(false);
        btnGetReward.gameObject.SetActive(false);
    }


	private void Update()
	{
        // K deals a card alternately to each side and L resets the table, outside the normal turn
        // checks; development builds only.
        if (!Debug.isDebugBuild)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            isU = !isU;
            PostCard(isU);
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            Init();
        }
	}
}
/// <summary>
/// Plain data for one card: Point runs 1..13, with 1 for the ace and 11..13 for J, Q and K, plus
/// its suit.
/// </summary>
public class Card
{
    public int Point;
    public EM_CardFlower eM_CardFlower;

    public int GetTexasHoldemPoint()
    {
        // Ranks the ace above the king as 14; every other card keeps its Point.
        if (Point == 1) 
        {
            return 14;
        }
        return Point;
    }
}
