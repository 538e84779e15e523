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
    /// Texas hold'em, opened from its back-yard object in the booted scene: PokerGameManager with
    /// its six PokePlayer seats (seat 4 is the human), on the shipped PokeConfig and PokeChipConfig
    /// tables.
    /// </summary>
    public class PokerTests : RestaurantScene
    {
        PokerGameManager game;

        // Difficulty 1 (the first toggle) at star 0, as a new save opens the table.
        static int BuyIn => ConfigLoader.GetConfig<PokeConfig>(1).PlayerMaxMoney;
        static PokeChipConfig Chips => ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == ConfigLoader.GetConfig<PokeConfig>(1).RewardID && x.Star == 0);

        /// <summary>Opens the table with twice the difficulty-1 buy-in in the wallet and presses Start.</summary>
        void OpenAndStart(int seed)
        {
            Boot();
            M<GameModel>().Money.Value = 2 * BuyIn;
            UnityEngine.Random.InitState(seed);
            EngineLoop.SendMessage(Find<ParkPoker>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            game = Find<PokerGameManager>();
            Click(game, "btnStart");
        }

        bool Shown(string button)
        {
            return Get<Button>(game, button).gameObject.activeSelf;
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

        bool HumanTurn()
        {
            return !game.bIsGameOver && Shown("btnGiveUp");
        }

        /// <summary>
        /// Plays the human's turns as a player who stays in (call, check or raise, whichever is
        /// offered; fold when nothing else is) until the hand is over.
        /// </summary>
        void PlayHandToEnd()
        {
            for (int turn = 0; turn < 20 && !game.bIsGameOver; turn++)
            {
                RunUntil(() => HumanTurn() || game.bIsGameOver);
                if (!game.bIsGameOver)
                {
                    Click(game, new[] { "btnFollow", "btnPass", "btnAdd", "btnGiveUp" }.First(Shown));
                    // The buttons stay up until the loop moves on, half a second after the turn.
                    RunUntil(() => !Shown("btnGiveUp") || game.bIsGameOver);
                }
            }
            Assert.True(game.bIsGameOver);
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
            OpenAndStart(1);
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
            Assert.Equal(BuyIn, M<GameModel>().Money.Value);
            NoErrors();
        }

        [Fact]
        public void HumanFoldEndsTheHandAndPaysThePotToARemainingSeat()
        {
            OpenAndStart(2);
            RunUntil(HumanTurn);
            var human = game.lstPlayers[4];
            int humanMoney = human.LocalMoney;

            Click(game, "btnGiveUp");
            Assert.True(game.bIsGameOver);
            Assert.Equal("0", game.txtTotalOutChip.text);
            // No chip leaves the table: the pot went to a seat still in the hand.
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
            Assert.Contains(game.lstPlayers, p => !p.isFold && p.LocalMoney > BuyIn - p.OutMoney);
            Assert.Equal(humanMoney, human.LocalMoney);

            // The next hand, started a frame later, is played by its own betting loop alone and pays its pot too.
            EngineLoop.Step();
            Click(game, "btnStart");
            PlayHandToEnd();
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
            NoErrors();
        }

        /// <summary>
        /// Gives two seats the hands, folds the other AI seats, and lets the human fold, which
        /// settles the pot between the two by their hands (hole cards plus the board).
        /// </summary>
        PokePlayer Settle(Card[] handA, Card[] handB, params Card[] board)
        {
            OpenAndStart(3);
            RunUntil(HumanTurn);
            var a = game.lstPlayers[0];
            var b = game.lstPlayers[1];
            a.SetCard(handA[0], handA[1]).Forget();
            b.SetCard(handB[0], handB[1]).Forget();
            a.SetPublicCard(board.ToList());
            b.SetPublicCard(board.ToList());
            foreach (var p in game.lstPlayers.Where(p => p != a && p != b && p.index != 4))
            {
                p.isFold = true;
            }
            int moneyA = a.LocalMoney;
            int moneyB = b.LocalMoney;
            Click(game, "btnGiveUp");
            EngineLoop.Run(3f);
            Assert.True(a.LocalMoney == moneyA || b.LocalMoney == moneyB);
            return a.LocalMoney > moneyA ? a : b.LocalMoney > moneyB ? b : null;
        }

        [Fact]
        public void AtShowdownAPairBeatsAHighCard()
        {
            var winner = Settle(new[] { C(1, EM_CardFlower.Tao), C(13, EM_CardFlower.Xin) }, new[] { C(9, EM_CardFlower.Xin), C(3, EM_CardFlower.Mei) },
                C(2, EM_CardFlower.Tao), C(7, EM_CardFlower.Xin), C(9, EM_CardFlower.Mei), C(12, EM_CardFlower.Fang), C(4, EM_CardFlower.Xin));
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void AtShowdownAnAceHighBeatsAKingHigh()
        {
            var winner = Settle(new[] { C(13, EM_CardFlower.Tao), C(12, EM_CardFlower.Xin) }, new[] { C(1, EM_CardFlower.Mei), C(3, EM_CardFlower.Fang) },
                C(2, EM_CardFlower.Tao), C(7, EM_CardFlower.Xin), C(9, EM_CardFlower.Mei), C(11, EM_CardFlower.Fang), C(4, EM_CardFlower.Xin));
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void AtShowdownTheBoardDecidesBetweenHighCards()
        {
            // Both play the board's A, K and 10 with their 7; the 6 beats the 5 of the board.
            var winner = Settle(new[] { C(7, EM_CardFlower.Xin), C(2, EM_CardFlower.Xin) }, new[] { C(7, EM_CardFlower.Mei), C(6, EM_CardFlower.Fang) },
                C(1, EM_CardFlower.Tao), C(13, EM_CardFlower.Fang), C(10, EM_CardFlower.Mei), C(5, EM_CardFlower.Xin), C(4, EM_CardFlower.Tao));
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void AtShowdownAnAceHighFlushBeatsAKingHighFlush()
        {
            var winner = Settle(new[] { C(1, EM_CardFlower.Xin), C(3, EM_CardFlower.Xin) }, new[] { C(13, EM_CardFlower.Xin), C(12, EM_CardFlower.Xin) },
                C(2, EM_CardFlower.Xin), C(6, EM_CardFlower.Xin), C(9, EM_CardFlower.Xin), C(11, EM_CardFlower.Mei), C(4, EM_CardFlower.Fang));
            Assert.Same(game.lstPlayers[0], winner);
        }

        [Fact]
        public void AtShowdownASixHighStraightFlushBeatsTheAceToFive()
        {
            var winner = Settle(new[] { C(1, EM_CardFlower.Xin), C(13, EM_CardFlower.Mei) }, new[] { C(6, EM_CardFlower.Xin), C(7, EM_CardFlower.Mei) },
                C(2, EM_CardFlower.Xin), C(3, EM_CardFlower.Xin), C(4, EM_CardFlower.Xin), C(5, EM_CardFlower.Xin), C(9, EM_CardFlower.Mei));
            Assert.Same(game.lstPlayers[1], winner);
        }

        [Fact]
        public void ARaiseASeatCannotPayLeavesTheBetToMatch()
        {
            OpenAndStart(2);
            int bigBlind = Chips.BigChip;
            RunUntil(() => game.txtTotalOutChip.text == (bigBlind / 2 + bigBlind).ToString());
            // The robots can call the big blind but not pay the raise step.
            foreach (var p in game.lstPlayers.Where(p => p.index != 4))
            {
                p.LocalMoney = bigBlind + 1;
            }
            RunUntil(() => HumanTurn() || game.bIsGameOver);

            Assert.False(game.bHasAddChip);
            Assert.Equal(bigBlind, game.currentChip);
            NoErrors();
        }

        [Fact]
        public void AnAllInPlayerWhoTiesLeavesTheOtherWinnerHalfThePot()
        {
            OpenAndStart(1);
            RunUntil(HumanTurn);
            var human = game.lstPlayers[4];
            var other = game.lstPlayers[5];
            foreach (var p in game.lstPlayers.Where(p => p.index < 4))
            {
                p.isFold = true;
            }
            // The same hand in other suits; the human calls with its last chip, all in.
            human.card1 = C(1, EM_CardFlower.Tao);
            human.card2 = C(13, EM_CardFlower.Mei);
            other.card1 = C(1, EM_CardFlower.Xin);
            other.card2 = C(13, EM_CardFlower.Fang);
            human.LocalMoney = 1;
            Click(game, "btnFollow");
            RunUntil(() => game.bIsGameOver);

            // The human's share is capped at twice its bet; the other winner's is not.
            Assert.Equal(BuyIn - other.OutMoney + game.lstPlayers.Sum(p => p.OutMoney) / 2, other.LocalMoney);
            NoErrors();
        }

        [Fact]
        public void ASavedTableWithTheOpponentsBrokeEndsAtTheDealAndKeepsThePlayersChips()
        {
            Boot();
            M<PokeModel>().lstLocalMoney = new List<int> { 0, 0, 0, 0, BuyIn, 0 };
            long wallet = M<GameModel>().Money.Value;
            EngineLoop.SendMessage(Find<ParkPoker>().gameObject, "OnMouseUp");
            EngineLoop.Run(5f);
            game = Find<PokerGameManager>();

            Assert.True(game.bIsGameOver);
            Assert.Equal(BuyIn, game.lstPlayers[4].LocalMoney);
            Assert.Equal(0, game.lstPlayers.Sum(p => p.OutMoney));
            Click(game, "btnRestart");
            Assert.Equal(wallet + BuyIn, M<GameModel>().Money.Value);
            NoErrors();
        }

        [Fact]
        public void ASavedTableKeepsItsStarAndItsReward()
        {
            Boot();
            M<PokeModel>().lstLocalMoney = Enumerable.Repeat(BuyIn, 6).ToList();
            M<PokeModel>().CurStar.Value = 2;
            EngineLoop.SendMessage(Find<ParkPoker>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            game = Find<PokerGameManager>();

            Assert.Equal(2, game.curStar);
            Assert.Equal(2, M<PokeModel>().CurStar.Value);
            var star2 = ConfigLoader.GetConfigsList<PokeChipConfig>().Find(x => x.HardGroupID == ConfigLoader.GetConfig<PokeConfig>(1).RewardID && x.Star == 2);
            Assert.Equal(Util.ParseStringToIntList(star2.Reward)[0].ToString(), Get<TextMeshProUGUI>(game, "txtRewardMoney").text);
            NoErrors();
        }

        [Fact]
        public void AWinRaisesTheStarAndPaysTheReward()
        {
            OpenAndStart(4);
            RunUntil(HumanTurn);
            var gameModel = M<GameModel>();
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            foreach (var p in game.lstPlayers.Where(p => p.index != 4))
            {
                p.isFold = true;
            }
            var human = game.lstPlayers[4];
            int stack = human.LocalMoney;

            Click(game, Shown("btnFollow") ? "btnFollow" : "btnAdd");
            EngineLoop.Run(3f);

            Assert.True(game.bIsGameOver);
            // The whole pot went to the human, the only seat left in the hand.
            Assert.Equal(6 * BuyIn, game.lstPlayers.Sum(p => p.LocalMoney));
            Assert.True(human.LocalMoney > stack);
            // Star 0's reward ("coins,minutes") is paid, shown, and the star rises to 1.
            var reward = Util.ParseStringToIntList(Chips.Reward);
            Assert.Equal(money + reward[0], gameModel.Money.Value);
            // The boost runs down a second a second.
            Assert.InRange(gameModel.BoostTime.Value, boost + reward[1] * 60 - 3, boost + reward[1] * 60);
            Assert.True(Get<PokeRewardPanel>(game, "RewardPanel").gameObject.activeSelf);
            Assert.Equal(1, game.curStar);
            Assert.Equal(1, M<PokeModel>().CurStar.Value);
            Assert.True(Get<Transform>(game, "StarsPar").GetChild(0).GetChild(0).gameObject.activeSelf);
            NoErrors();
        }
    }
}
