using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The sheep match as the game joins it: the panel with its GameController and PUController,
    /// the board dealt for the model's difficulty, clicks on the cards, and the panel's model
    /// adding the score and charging the power-ups.
    /// </summary>
    public class SheepMatchTests
    {
        private SheepMatchPanel panel;
        private SheepMatchModel model;
        private GameController game;
        private int successCount;
        private int failCount;

        private void Open()
        {
            TestEnv.Reset();
            TestEnv.ClearStatics(typeof(GameController));
            UnityEngine.Random.InitState(7);

            TestEnv.CreateManagers();

            // The panel's board and power-ups are scene objects beside it.
            var panelObject = new GameObject("SheepMatchPanel");
            panelObject.SetActive(false);
            panel = panelObject.AddComponent<SheepMatchPanel>();
            TestEnv.Set(panel, "gameController", TestEnv.Create<GameController>());
            TestEnv.Set(panel, "puController", TestEnv.Create<PUController>());
            panelObject.SetActive(true);
            EngineLoop.Step();

            model = GameArchitecture.Interface.GetModel<SheepMatchModel>();
            game = Field<GameController>("gameController");
            GameController.OnGameSuccess += () => successCount++;
            GameController.OnGameFailed += () => failCount++;
        }

        private T Field<T>(string name)
        {
            return TestEnv.Get<T>(panel, name);
        }

        private List<MatchCard> Pickable()
        {
            return game.BoardCards.Where(c => !game.IsCovered(c)).ToList();
        }

        /// <summary>
        /// A pick order that clears the board, found by search over the dealt board: the tray holds
        /// the picked cards of each kind modulo three and must stay below seven.
        /// </summary>
        private List<MatchCard> Solve()
        {
            List<MatchCard> cards = game.BoardCards.ToList();
            var order = new List<MatchCard>();
            var dead = new HashSet<ulong>();
            return Search(cards, 0UL, order, dead) ? order : null;
        }

        private static bool Search(List<MatchCard> cards, ulong taken, List<MatchCard> order, HashSet<ulong> dead)
        {
            if (order.Count == cards.Count)
            {
                return true;
            }
            if (dead.Contains(taken))
            {
                return false;
            }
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
            var moves = new List<int>();
            for (int i = 0; i < cards.Count; i++)
            {
                if ((taken & (1UL << i)) == 0
                    && cards[i].CoveredBy.All(c => (taken & (1UL << cards.IndexOf(c))) != 0))
                {
                    moves.Add(i);
                }
            }
            foreach (int i in moves.OrderByDescending(i => tray.TryGetValue(cards[i].Kind, out int n) ? n : 0))
            {
                tray.TryGetValue(cards[i].Kind, out int inTray);
                if (inTray < 2 && traySize + 1 >= 7)
                {
                    continue;
                }
                order.Add(cards[i]);
                if (Search(cards, taken | (1UL << i), order, dead))
                {
                    return true;
                }
                order.RemoveAt(order.Count - 1);
            }
            dead.Add(taken);
            return false;
        }

        private List<MatchCard> SolvableDeal()
        {
            for (int i = 0; i < 20; i++)
            {
                List<MatchCard> order = Solve();
                if (order != null)
                {
                    return order;
                }
                game.Init();
            }
            throw new Xunit.Sdk.XunitException("no clearable deal");
        }

        [Fact]
        public void BoardFollowsDifficulty()
        {
            Open();

            // 5 + Difficulty kinds, each dealt twice three times, on 2 + Difficulty layers.
            Assert.Equal((5 + model.Difficulty) * 6, game.BoardCards.Count);
            Assert.Equal(2 + model.Difficulty, game.BoardCards.Select(c => c.Layer).Distinct().Count());
            Assert.All(game.BoardCards.GroupBy(c => c.Kind), g => Assert.Equal(0, g.Count() % 3));
            // A covered card can't be picked.
            MatchCard covered = game.BoardCards.First(c => game.IsCovered(c));
            Click(covered);
            Assert.Empty(game.TrayCards);
            Assert.Contains(covered, game.BoardCards);
        }

        [Fact]
        public void ThreeAlikeClearAndScore()
        {
            Open();
            List<MatchCard> order = SolvableDeal();
            int plusScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.SheepPlusScore).Value;

            int picks = 0;
            while (model.SheepScore.Value == 0)
            {
                Click(order[picks++]);
            }

            Assert.Equal(plusScore, model.SheepScore.Value);
            int kind = order[picks - 1].Kind;
            Assert.Equal(3, order.Take(picks).Count(c => c.Kind == kind));
            Assert.DoesNotContain(game.TrayCards, c => c.Kind == kind);
            Assert.Equal(picks - 3, game.TrayCards.Count);
            EngineLoop.Step();
            Assert.True(order.Take(picks).Where(c => c.Kind == kind).All(c => c == null));
        }

        [Fact]
        public void FullTrayFails()
        {
            Open();

            // Picks at most two of a kind, so nothing clears until the tray is full.
            while (game.TrayCards.Count < 7)
            {
                MatchCard card = Pickable().First(c => game.TrayCards.Count(t => t.Kind == c.Kind) < 2);
                Click(card);
            }

            Assert.Equal(1, failCount);
            Assert.Equal(0, model.SheepScore.Value);
            Assert.False(Field<Button>("undoSkillBtn").interactable);
            // The game is over: further picks do nothing.
            int left = game.BoardCards.Count;
            Click(Pickable()[0]);
            Assert.Equal(left, game.BoardCards.Count);
        }

        [Fact]
        public void ClearingTheBoardWinsAndMovesTheRewardTier()
        {
            Open();
            List<MatchCard> order = SolvableDeal();
            List<int> tiers = Util.ParseStringToIntList(ConfigLoader.GetConfig<SheepConfig>(1).NeedScore, '|');
            int plusScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.SheepPlusScore).Value;
            Assert.Equal(tiers[0], model.RewardNeedScore.Value);
            Assert.False(Field<Button>("getRewardBtn").interactable);

            foreach (MatchCard card in order)
            {
                Click(card);
            }

            Assert.Equal(1, successCount);
            Assert.Equal(0, failCount);
            // A board scores past the first tier: the next one is shown and the first can be claimed.
            Assert.Equal(order.Count / 3 * plusScore, model.SheepScore.Value);
            Assert.Equal(tiers[1], model.RewardNeedScore.Value);
            Assert.Equal(tiers[0], model.SheepCanGetScore.Value);
            Assert.True(Field<Button>("getRewardBtn").interactable);
            // The panel deals a new board at once.
            Assert.Equal(order.Count, game.BoardCards.Count);
            Assert.Empty(game.TrayCards);
        }

        [Fact]
        public void UndoReturnsTheLastCardToTheBoard()
        {
            Open();
            int cost = model.GetSkillCost(2);
            MatchCard first = Pickable()[0];
            MatchCard card = Pickable().First(c => c != first && game.BoardCards.Any(b => b.CoveredBy.Contains(c)));
            Vector3 place = card.transform.localPosition;
            Transform board = card.transform.parent;
            Click(first);
            Click(card);
            Assert.DoesNotContain(card, game.BoardCards);

            Field<Button>("undoSkillBtn").onClick.Invoke();

            Assert.Contains(card, game.BoardCards);
            Assert.Same(board, card.transform.parent);
            Assert.Equal(place, card.transform.localPosition);
            Assert.Equal(new[] { first }, game.TrayCards);
            // It covers the cards under it again.
            Assert.True(game.BoardCards.Where(b => b.CoveredBy.Contains(card)).All(b => game.IsCovered(b)));
            Assert.Equal(1, model.GetSkillUseCount(2));
            Assert.NotEqual(cost, model.GetSkillCost(2));
        }

        [Fact]
        public void MoveOutPutsTrayCardsAsideToBePickedAgain()
        {
            Open();
            for (int i = 0; i < 4; i++)
            {
                Click(Pickable().First(c => game.TrayCards.Count(t => t.Kind == c.Kind) < 2));
            }
            List<MatchCard> firstThree = game.TrayCards.Take(3).ToList();

            Field<Button>("moveOutSkillBtn").onClick.Invoke();

            Assert.Equal(firstThree, game.SideCards);
            Assert.Single(game.TrayCards);
            Click(firstThree[1]);
            Assert.Equal(2, game.SideCards.Count);
            Assert.Contains(firstThree[1], game.TrayCards);
        }
    }
}
