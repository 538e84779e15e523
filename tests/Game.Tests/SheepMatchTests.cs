/*
 * Plays the sheep match through the booted scene. Open seeds Unity's random generator, opens the
 * panel from its back-yard object and takes the panel's game controller, and the tests click cards
 * on the board, in the tray and in the side area. A depth-first search over the dealt board finds
 * a pick order that clears it, redealing when none exists, so a whole game can be played through
 * to score and reward. Other tests check the reward tiers, losing with a full tray, and the undo
 * and move-out power-ups, with costs and use counts read from the model.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The sheep match opened from its back-yard object in the booted scene: the board dealt for
    /// the model's difficulty, clicks on the cards, the score, the reward and the power-ups.
    /// </summary>
    public class SheepMatchTests : RestaurantScene
    {
        private SheepMatchPanel panel;
        private SheepMatchModel model;
        private GameController game;

        private void Open()
        {
            // GameController's statics are cleared before the boot so that a previous test's game
            // does not carry into this one.
            ClearStatics(typeof(GameController));
            Boot();
            // A fixed seed, set after Boot and before the panel opens, makes any deal drawn from
            // Unity's random generator repeat on every run.
            Random.InitState(7);
            EngineLoop.SendMessage(Find<ParkSheepMatch>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            panel = Panel<SheepMatchPanel>(UIManager.Instance.SheepMatchPanel);
            model = M<SheepMatchModel>();
            game = Get<GameController>(panel, "gameController");
        }

        private List<MatchCard> Pickable()
        {
            // A card is pickable when it is on the board and not covered.
            return game.BoardCards.Where(c => !game.IsCovered(c)).ToList();
        }

        /// <summary>Picks at most two of a kind, so nothing clears.</summary>
        private void PickWithoutClearing()
        {
            // Only a kind with fewer than two cards in the tray is picked, so each call grows the
            // tray by one. First throws if no such card is uncovered.
            TestEnv.Click(Pickable().First(c => game.TrayCards.Count(t => t.Kind == c.Kind) < 2));
        }

        /// <summary>
        /// A pick order that clears the board, found by search over the dealt board: the tray holds
        /// the picked cards of each kind modulo three and must stay below seven.
        /// </summary>
        private static bool Search(List<MatchCard> cards, ulong taken, List<MatchCard> order, HashSet<ulong> dead)
        {
            // taken is a bit mask with bit i for cards[i], so the search handles boards of up to
            // 64 cards. order holds the picks in the same sequence, and dead remembers masks
            // already known to lead nowhere. The search ends when every card has been picked.
            if (order.Count == cards.Count)
            {
                return true;
            }
            if (dead.Contains(taken))
            {
                return false;
            }
            // The tray is rebuilt from the mask as each kind's picked count modulo three, since
            // every third card of a kind clears. For example, picks A, A, B, A, A leave A:1 and
            // B:1, a tray of 2.
            var tray = new Dictionary<int, int>();
            for (int i = 0; i < cards.Count; i++)
            {
                if ((taken & (1UL << i)) != 0)
                {
                    tray.TryGetValue(cards[i].Kind, out int n);
                    tray[cards[i].Kind] = (n + 1) % 3;
                }
            }
            int traySize = tray.Values.Sum();
            // A card is a legal move once every card in its CoveredBy is in the mask. IndexOf maps
            // each covering card back to its bit in the same list.
            var moves = Enumerable.Range(0, cards.Count).Where(i => (taken & (1UL << i)) == 0
                && cards[i].CoveredBy.All(c => (taken & (1UL << cards.IndexOf(c))) != 0));
            // Kinds that already have the most cards in the tray are tried first, so a pick that
            // completes a triple and shrinks the tray comes before one that grows it.
            foreach (int i in moves.OrderByDescending(i => tray.TryGetValue(cards[i].Kind, out int n) ? n : 0).ToList())
            {
                tray.TryGetValue(cards[i].Kind, out int inTray);
                // A pick that completes no triple is refused if it would bring the tray to seven.
                // So with 6 cards in the tray, only a kind already at 2 may be picked, and that
                // pick clears.
                if (inTray < 2 && traySize + 1 >= 7)
                {
                    continue;
                }
                order.Add(cards[i]);
                if (Search(cards, taken | (1UL << i), order, dead))
                {
                    return true;
                }
                // The pick is taken back before the next candidate is tried, so order always
                // matches the mask.
                order.RemoveAt(order.Count - 1);
            }
            // No move from this mask clears the board, so the same set of picks reached in another
            // order is cut off at once.
            dead.Add(taken);
            return false;
        }

        private List<MatchCard> SolvableDeal()
        {
            // Up to 20 deals are searched. game.Init() is called between tries, and the search
            // restarts on the new BoardCards.
            for (int i = 0; i < 20; i++)
            {
                var order = new List<MatchCard>();
                if (Search(game.BoardCards.ToList(), 0UL, order, new HashSet<ulong>()))
                {
                    return order;
                }
                game.Init();
            }
            throw new Xunit.Sdk.XunitException("no clearable deal");
        }

        [Fact]
        public void OpensFromTheBackYardClearsTheBoardAndPaysTheReward()
        {
            Open();
            var gameModel = M<GameModel>();
            // 5 + Difficulty kinds, each dealt twice three times, on 2 + Difficulty layers.
            Assert.Equal((5 + model.Difficulty) * 6, game.BoardCards.Count);
            Assert.Equal(2 + model.Difficulty, game.BoardCards.Select(c => c.Layer).Distinct().Count());
            // A covered card can't be picked.
            MatchCard covered = game.BoardCards.First(c => game.IsCovered(c));
            // The covered card's click is refused, so the tray stays empty and the solver still
            // starts from the full board.
            TestEnv.Click(covered);
            Assert.Empty(game.TrayCards);
            List<MatchCard> order = SolvableDeal();
            List<int> tiers = Util.ParseStringToIntList(ConfigLoader.GetConfig<SheepConfig>(1).NeedScore, '|');
            int plusScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.SheepPlusScore).Value;
            Assert.False(Get<Button>(panel, "getRewardBtn").interactable);

            // Three alike in the tray clear and score.
            int picks = 0;
            // Picks follow the solver's order until the first triple clears. At that point picks
            // counts the cards taken, and the last of them completed the triple.
            while (model.SheepScore.Value == 0)
            {
                TestEnv.Click(order[picks++]);
            }
            int kind = order[picks - 1].Kind;
            Assert.Equal(3, order.Take(picks).Count(c => c.Kind == kind));
            // The three cleared cards have left the tray, which holds the rest of the picks.
            Assert.Equal(picks - 3, game.TrayCards.Count);
            foreach (MatchCard card in order.Skip(picks))
            {
                TestEnv.Click(card);
            }

            // A cleared board scores past the first tier: the next one is shown and the first can be claimed.
            Assert.Equal(order.Count / 3 * plusScore, model.SheepScore.Value);
            Assert.Equal(tiers[1], model.RewardNeedScore.Value);
            Assert.Equal(tiers[0], model.SheepCanGetScore.Value);
            // The panel deals a new board at once.
            Assert.Equal(order.Count, game.BoardCards.Count);
            Assert.Empty(game.TrayCards);

            long money = gameModel.Money.Value;
            var boost = gameModel.BoostTime.Value;
            // Claiming pays the first reward row, rewards[0][0] into money and rewards[0][1] times
            // 60 into boost time, and resets the score to zero.
            Click(panel, "getRewardBtn");
            List<List<int>> rewards = Util.ParseStringToIntArray(ConfigLoader.GetConfig<SheepConfig>(1).Reward);
            Assert.Equal(money + rewards[0][0], gameModel.Money.Value);
            Assert.Equal(boost + rewards[0][1] * 60, gameModel.BoostTime.Value);
            Assert.True(Get<GameObject>(panel, "rewardPanel").activeSelf);
            Assert.Equal(0, model.SheepScore.Value);
            NoErrors();
        }

        [Fact]
        public void AScorePastTheSecondToLastTierMakesThatTierClaimable()
        {
            Open();
            List<int> tiers = Util.ParseStringToIntList(ConfigLoader.GetConfig<SheepConfig>(1).NeedScore, '|');

            // tiers[^2] is the second-to-last entry. Setting the score straight to it leaves only
            // the last tier still to reach, makes the one before claimable and switches the reward
            // button on.
            model.SheepScore.Value = tiers[^2];

            Assert.Equal(tiers[^1], model.RewardNeedScore.Value);
            Assert.Equal(tiers[^2], model.SheepCanGetScore.Value);
            Assert.True(Get<Button>(panel, "getRewardBtn").interactable);
            NoErrors();
        }

        [Fact]
        public void AnUndoWithNothingToUndoIsNotCharged()
        {
            Open();
            M<GameModel>().Money.Value = 1000;
            // One pick puts a card in the tray, so the first undo has something to undo and is
            // charged. The cost is read as it stands after that use.
            PickWithoutClearing();
            Click(panel, "undoSkillBtn");
            long money = M<GameModel>().Money.Value;
            int cost = model.GetSkillCost(2);
            // The cost must be positive for the unchanged money below to show that nothing was
            // paid.
            Assert.True(cost > 0);

            // The tray is empty: nothing is undone, nothing is paid.
            Click(panel, "undoSkillBtn");

            Assert.Equal(money, M<GameModel>().Money.Value);
            // The unchanged cost also shows that the second click counted no use.
            Assert.Equal(cost, model.GetSkillCost(2));
            NoErrors();
        }

        [Fact]
        public void FullTrayFails()
        {
            Open();
            // Seven tray cards with at most two of each kind need at least four kinds, and none of
            // them clears, so the score stays zero.
            while (game.TrayCards.Count < 7)
            {
                PickWithoutClearing();
            }

            Assert.Equal(0, model.SheepScore.Value);
            // Once the game is lost the undo button is switched off. Restart switches it back on.
            Assert.False(Get<Button>(panel, "undoSkillBtn").interactable);
            // The game is over: further picks do nothing.
            int left = game.BoardCards.Count;
            TestEnv.Click(Pickable()[0]);
            Assert.Equal(left, game.BoardCards.Count);
            // Restart deals a new board.
            Click(panel, "restartBtn");
            Assert.Empty(game.TrayCards);
            Assert.True(Get<Button>(panel, "undoSkillBtn").interactable);
            NoErrors();
        }

        [Fact]
        public void UndoReturnsTheLastCardAndMoveOutPutsTrayCardsAside()
        {
            Open();
            int cost = model.GetSkillCost(2);
            MatchCard first = Pickable()[0];
            // The second card must cover some other board card, so that undoing it can be seen to
            // cover that card again.
            MatchCard card = Pickable().First(c => c != first && game.BoardCards.Any(b => b.CoveredBy.Contains(c)));
            Vector3 place = card.transform.localPosition;
            TestEnv.Click(first);
            TestEnv.Click(card);

            Click(panel, "undoSkillBtn");

            Assert.Contains(card, game.BoardCards);
            Assert.Equal(place, card.transform.localPosition);
            // Undo puts back only the last pick. The card returns to its board place and the tray
            // keeps just the first card.
            Assert.Equal(new[] { first }, game.TrayCards);
            // It covers the cards under it again.
            Assert.True(game.BoardCards.Where(b => b.CoveredBy.Contains(card)).All(b => game.IsCovered(b)));
            Assert.Equal(1, model.GetSkillUseCount(2));
            // One use is counted, and the undo price changes with it.
            Assert.NotEqual(cost, model.GetSkillCost(2));

            for (int i = 0; i < 3; i++)
            {
                PickWithoutClearing();
            }
            // Three more picks without clearing make a tray of four. Move-out takes the first
            // three aside and leaves one.
            List<MatchCard> firstThree = game.TrayCards.Take(3).ToList();
            // Money is topped up so that move-out can be paid, and the charge is checked against
            // 1000.
            M<GameModel>().Money.Value = 1000;
            int moveOutCost = model.GetSkillCost(1);
            Click(panel, "moveOutSkillBtn");
            Assert.Equal(firstThree, game.SideCards);
            Assert.Single(game.TrayCards);
            // A side card can be clicked back into the tray, which leaves two aside.
            TestEnv.Click(firstThree[1]);
            Assert.Equal(2, game.SideCards.Count);
            Assert.Contains(firstThree[1], game.TrayCards);
            Assert.Equal(1000 - moveOutCost, M<GameModel>().Money.Value);
            NoErrors();
        }
    }
}
