using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// Texas hold'em through PokerGameManager and its six PokePlayer seats (seat 4 is the human),
    /// on the shipped PokeConfig and PokeChipConfig tables.
    /// </summary>
    public class PokerTests
    {
        PokerGameManager game;
        GameModel gameModel;

        // Difficulty 1 (the first toggle) at star 0, as a new save opens the table.
        static int BuyIn => ConfigLoader.GetConfig<PokeConfig>(1).PlayerMaxMoney;
        static PokeChipConfig Chips => ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == ConfigLoader.GetConfig<PokeConfig>(1).RewardID && x.Star == 0);

        static Transform Child(Transform parent, string name)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent);
            return t;
        }

        /// <summary>
        /// Builds the table as the scene holds it (the parts its code reaches into), opens it, and
        /// gives the wallet twice the difficulty-1 buy-in.
        /// </summary>
        void OpenTable(int seed)
        {
            TestEnv.Reset();
            UnityEngine.Random.InitState(seed);
            TestEnv.CreateManagers();
            gameModel = GameArchitecture.Interface.GetModel<GameModel>();
            gameModel.Money.Value = 2 * BuyIn;

            var go = new GameObject("LittleGamePoker");
            go.SetActive(false);
            game = go.AddComponent<PokerGameManager>();
            game.lstPlayers = new List<PokePlayer>();
            for (int i = 0; i < 6; i++)
            {
                var pgo = new GameObject("Player" + i);
                pgo.SetActive(false);
                var p = pgo.AddComponent<PokePlayer>();
                p.index = i;
                p.isBackCard = i != 4;
                Get<TextMeshProUGUI>(p, "txtCardType").transform.SetParent(Child(pgo.transform, "CardType"));
                Child(Get<Transform>(p, "ActionShow"), "Text").gameObject.AddComponent<TextMeshProUGUI>();
                var piles = Get<List<Sprite>>(p, "lstMoneyPileSprites");
                for (int k = 0; k < 5; k++)
                {
                    piles.Add(Resources.Load<Sprite>("Pile" + k));
                }
                pgo.SetActive(true);
                game.lstPlayers.Add(p);
            }
            var toggles = Get<List<Toggle>>(game, "togDifflst");
            for (int i = 0; i < 3; i++)
            {
                var tog = new GameObject("Diff" + i).AddComponent<Toggle>();
                Child(tog.transform, "image");
                toggles.Add(tog);
            }
            Child(Get<Transform>(game, "CardDeck"), "Card0");
            Child(Get<Transform>(game, "CardDeck"), "Card1");
            for (int i = 0; i < 5; i++)
            {
                Child(Get<Transform>(game, "tranPublicCards"), "Public" + i).gameObject.AddComponent<Image>();
            }
            Child(Get<Button>(game, "btnStart").transform, "Text").gameObject.AddComponent<TextMeshProUGUI>();
            var follow = Get<Button>(game, "btnFollow").transform;
            for (int i = 0; i < 3; i++)
            {
                Child(follow, "Part" + i);
            }
            Child(follow, "AllIn");
            go.SetActive(true);
            EngineLoop.Step();
        }

        Button Btn(string name)
        {
            return Get<Button>(game, name);
        }

        /// <summary>Steps frames until the condition holds (at most 60 s of game time).</summary>
        static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 3600 && !done(); i++)
            {
                EngineLoop.Step();
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// Plays the human's turns as a player who stays in (call, check or raise, whichever is
        /// offered; fold when nothing else is) until the hand is over.
        /// </summary>
        void PlayHandToEnd()
        {
            for (int turn = 0; turn < 20; turn++)
            {
                RunUntil(() => HumanTurn() || game.bIsGameOver);
                if (game.bIsGameOver)
                {
                    return;
                }
                var button = new[] { "btnFollow", "btnPass", "btnAdd", "btnGiveUp" }.Select(Btn).First(b => b.gameObject.activeSelf);
                Click(button);
                // The buttons stay up until the loop moves on, half a second after the turn.
                RunUntil(() => !Btn("btnGiveUp").gameObject.activeSelf || game.bIsGameOver);
            }
            Assert.True(game.bIsGameOver);
        }

        bool HumanTurn()
        {
            return !game.bIsGameOver && Btn("btnGiveUp").gameObject.activeSelf;
        }

        int TableMoney()
        {
            return game.lstPlayers.Sum(p => p.LocalMoney + p.OutMoney);
        }

        static Card C(int point, EM_CardFlower flower)
        {
            return new Card { Point = point, eM_CardFlower = flower };
        }

        [Fact]
        public void StartDealsTwoCardsEachAndPostsTheBlinds()
        {
            OpenTable(1);
            Click(Btn("btnStart"));
            int bigBlind = Chips.BigChip;
            RunUntil(() => game.txtTotalOutChip.text == (bigBlind / 2 + bigBlind).ToString());

            var dealt = game.lstPlayers.SelectMany(p => new[] { p.card1, p.card2 }).ToList();
            Assert.Equal(12, dealt.Select(c => (c.Point, c.eM_CardFlower)).Distinct().Count());
            // The small and big blinds sit on the two seats after the dealer.
            Assert.Equal(bigBlind / 2, game.lstPlayers[(game.nDealerIndex + 1) % 6].OutMoney);
            Assert.Equal(bigBlind, game.lstPlayers[(game.nDealerIndex + 2) % 6].OutMoney);
            Assert.Equal(bigBlind / 2 + bigBlind, game.lstPlayers.Sum(p => p.OutMoney));
            // Every seat bought in; the human's buy-in came from the wallet.
            Assert.Equal(6 * BuyIn, TableMoney());
            Assert.Equal(BuyIn, gameModel.Money.Value);
        }

        [Fact]
        public void HumanFoldEndsTheHandAndPaysThePotToARemainingSeat()
        {
            OpenTable(2);
            Click(Btn("btnStart"));
            RunUntil(HumanTurn);
            var human = game.lstPlayers[4];
            int humanMoney = human.LocalMoney;

            Click(Btn("btnGiveUp"));
            EngineLoop.Run(5f);

            Assert.True(game.bIsGameOver);
            Assert.Equal("0", game.txtTotalOutChip.text);
            // No chip leaves the table: the pot went to a seat still in the hand.
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
            Assert.Contains(game.lstPlayers, p => !p.isFold && p.LocalMoney > BuyIn - p.OutMoney);
            Assert.Equal(humanMoney, human.LocalMoney);

            // The next hand, played to its end by one betting loop, pays its pot too.
            Click(Btn("btnStart"));
            PlayHandToEnd();
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
        }

        /// <summary>
        /// Gives two seats the hands, folds the other AI seats, and lets the human fold, which
        /// settles the pot between the two by their hands (hole cards plus the board).
        /// </summary>
        PokePlayer Settle(Card[] handA, Card[] handB, List<Card> board)
        {
            OpenTable(3);
            Click(Btn("btnStart"));
            RunUntil(HumanTurn);
            var a = game.lstPlayers[0];
            var b = game.lstPlayers[1];
            a.SetCard(handA[0], handA[1]).Forget();
            b.SetCard(handB[0], handB[1]).Forget();
            a.SetPublicCard(board);
            b.SetPublicCard(board);
            foreach (var p in game.lstPlayers.Where(p => p != a && p != b && p.index != 4))
            {
                p.isFold = true;
            }
            int moneyA = a.LocalMoney;
            int moneyB = b.LocalMoney;
            Click(Btn("btnGiveUp"));
            EngineLoop.Run(3f);
            Assert.True(a.LocalMoney == moneyA || b.LocalMoney == moneyB);
            return a.LocalMoney > moneyA ? a : b.LocalMoney > moneyB ? b : null;
        }

        [Fact]
        public void AtShowdownAPairBeatsAHighCard()
        {
            var board = new List<Card> { C(2, EM_CardFlower.Tao), C(7, EM_CardFlower.Xin), C(9, EM_CardFlower.Mei), C(12, EM_CardFlower.Fang), C(4, EM_CardFlower.Xin) };
            var winner = Settle(new[] { C(1, EM_CardFlower.Tao), C(13, EM_CardFlower.Xin) },
                                new[] { C(9, EM_CardFlower.Xin), C(3, EM_CardFlower.Mei) }, board);
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void AtShowdownAnAceHighBeatsAKingHigh()
        {
            var board = new List<Card> { C(2, EM_CardFlower.Tao), C(7, EM_CardFlower.Xin), C(9, EM_CardFlower.Mei), C(11, EM_CardFlower.Fang), C(4, EM_CardFlower.Xin) };
            var winner = Settle(new[] { C(13, EM_CardFlower.Tao), C(12, EM_CardFlower.Xin) },
                                new[] { C(1, EM_CardFlower.Mei), C(3, EM_CardFlower.Fang) }, board);
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void AWinRaisesTheStarAndPaysTheReward()
        {
            OpenTable(4);
            Click(Btn("btnStart"));
            RunUntil(HumanTurn);
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            foreach (var p in game.lstPlayers.Where(p => p.index != 4))
            {
                p.isFold = true;
            }
            var human = game.lstPlayers[4];
            int stack = human.LocalMoney;

            Click(Btn("btnFollow").gameObject.activeSelf ? Btn("btnFollow") : Btn("btnAdd"));
            EngineLoop.Run(3f);

            Assert.True(game.bIsGameOver);
            // The whole pot went to the human, the only seat left in the hand.
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
            Assert.True(human.LocalMoney > stack);
            // Star 0's reward ("coins,minutes") is paid and the star rises to 1.
            var reward = Util.ParseStringToIntList(Chips.Reward);
            Assert.Equal(money + reward[0], gameModel.Money.Value);
            Assert.Equal(boost + reward[1] * 60, gameModel.BoostTime.Value);
            Assert.Equal(1, game.curStar);
            Assert.Equal(1, GameArchitecture.Interface.GetModel<PokeModel>().CurStar.Value);
        }
    }
}
