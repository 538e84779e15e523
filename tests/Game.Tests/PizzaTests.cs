using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The pizza merge as the game joins it: PizzaGameManager with its drag area, the pizza prefabs
    /// of levels 0..9 and the click area, on the BigPizza* tables. Physics is the engine's: a test
    /// puts a dropped pizza where it would land and reports contacts with OnCollisionEnter2D, as the
    /// engine would.
    /// </summary>
    public class PizzaTests
    {
        private PizzaGameManager game;
        private PizzaClickArea area;
        private GameModel gameModel;

        private void Open()
        {
            TestEnv.Reset();
            TestEnv.ClearStatics(typeof(PizzaGameManager));
            Random.InitState(3);
            TestEnv.CreateManagers();

            var canvas = new GameObject("Canvas");
            canvas.AddComponent<RectTransform>();
            var panel = new GameObject("LittleGameBigPizza");
            ((RectTransform)panel.AddComponent<RectTransform>()).sizeDelta = new Vector2(800, 1000);
            panel.transform.SetParent(canvas.transform);
            game = panel.AddComponent<PizzaGameManager>();

            var dragArea = new GameObject("DragArea");
            ((RectTransform)dragArea.AddComponent<RectTransform>()).sizeDelta = new Vector2(600, 900);
            dragArea.transform.SetParent(panel.transform);
            var defaultPos = new GameObject("DefaultPos");
            defaultPos.AddComponent<RectTransform>();
            defaultPos.transform.SetParent(dragArea.transform);
            defaultPos.transform.localPosition = new Vector3(0, 400, 0);
            game.DragArea = dragArea.transform;
            game.DefaultPos = defaultPos.transform;

            // The prefabs are assets, not in play.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            game.PizzaPrefabs = new GameObject[10];
            for (int level = 0; level < 10; level++)
            {
                var go = new GameObject("Pizza" + level);
                go.tag = "Pizza";
                ((RectTransform)go.AddComponent<RectTransform>()).sizeDelta = new Vector2(40 + 10 * level, 40 + 10 * level);
                go.transform.SetParent(prefabs.transform);
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<CircleCollider2D>();
                go.AddComponent<Pizza>().level = level;
                game.PizzaPrefabs[level] = go;
            }

            area = TestEnv.Create<PizzaClickArea>();
            EngineLoop.Step();
            gameModel = GameArchitecture.Interface.GetModel<GameModel>();
        }

        private T Field<T>(string name)
        {
            return TestEnv.Get<T>(game, name);
        }

        private static PointerEventData Pointer(float x)
        {
            return new PointerEventData(null) { position = new Vector2(x, 500), button = PointerEventData.InputButton.Left };
        }

        private void Click(string button)
        {
            Field<Button>(button).OnPointerClick(Pointer(0));
        }

        /// <summary>Presses the play area at x and lets go: the waiting pizza falls from there.</summary>
        private Pizza Drop(float x)
        {
            Pizza pizza = game.CurPizza;
            EngineLoop.Run(0.5f);
            area.OnPointerDown(Pointer(x));
            EngineLoop.Step();
            area.OnPointerUp(Pointer(x));
            EngineLoop.Step();
            return pizza;
        }

        /// <summary>A pizza lying in the pile, as one dropped or merged earlier.</summary>
        private Pizza Settled(int level, float x, float y)
        {
            GameObject go = Object.Instantiate(game.PizzaPrefabs[level], game.DefaultPos);
            go.transform.localPosition = new Vector3(x, y, 0);
            var pizza = go.GetComponent<Pizza>();
            pizza.isCanDrag = false;
            pizza.canMerge = true;
            return pizza;
        }

        /// <summary>The engine reports the contact to both pizzas.</summary>
        private static void Touch(Pizza a, Pizza b)
        {
            EngineLoop.SendMessage(a.gameObject, "OnCollisionEnter2D", Hit(b));
            EngineLoop.SendMessage(b.gameObject, "OnCollisionEnter2D", Hit(a));
            EngineLoop.Step();
        }

        private static Collision2D Hit(Pizza other)
        {
            return new Collision2D
            {
                collider = other.GetComponent<CircleCollider2D>(),
                rigidbody = other.GetComponent<Rigidbody2D>(),
            };
        }

        private List<Pizza> Pile()
        {
            return game.DefaultPos.GetComponentsInChildren<Pizza>().ToList();
        }

        [Fact]
        public void DroppedPizzaSpawnsTheNext()
        {
            Open();
            Pizza first = game.CurPizza;
            Assert.Same(game.DefaultPos, first.transform.parent);
            Assert.True(first.isCanDrag);
            Assert.True(first.GetComponent<CircleCollider2D>().isTrigger);

            Drop(100);
            Assert.False(first.isCanDrag);
            Assert.False(first.GetComponent<CircleCollider2D>().isTrigger);
            Assert.Equal(ConfigLoader.GetConfig<ConstConfig>(42).Value, first.GetComponent<Rigidbody2D>().gravityScale);
            Assert.Equal(100, first.transform.localPosition.x);
            Assert.Equal(2, game.CurPizzaIndex);

            EngineLoop.Run(ConfigLoader.GetConfig<ConstConfig>(41).Value);
            Pizza next = game.CurPizza;
            Assert.NotSame(first, next);
            Assert.True(next.isCanDrag);
            Assert.Equal(Vector3.zero, next.transform.localPosition);
            // The next pizza comes from the drop group of wave 2.
            var wave = ConfigLoader.GetConfigsList<BigPizzaDropConfig>()
                .Find(x => 2 >= Util.ParseStringToIntList(x.Wave)[0] && 2 <= Util.ParseStringToIntList(x.Wave)[1]);
            Assert.Contains(ConfigLoader.GetConfigsList<BigPizzaDropGroupConfig>(), x => x.GroupID == wave.DropGroupID && x.Level == next.level);
            Assert.Equal(2, Pile().Count);
        }

        [Fact]
        public void WeightedPickGivesEachLevelItsWeight()
        {
            Open();
            var wave = ConfigLoader.GetConfigsList<BigPizzaDropConfig>().Find(x => Util.ParseStringToIntList(x.Wave)[0] == 1);
            var group = ConfigLoader.GetConfigsList<BigPizzaDropGroupConfig>().FindAll(x => x.GroupID == wave.DropGroupID);
            int total = group.Sum(x => x.Weight);

            // Rolls 0..w0-1 pick the first level, and the roll w0 already picks the second.
            foreach (int roll in new[] { 0, group[0].Weight - 1, group[0].Weight, total - 1 })
            {
                int seed = 0;
                Random.InitState(seed);
                while (Random.Range(0, total) != roll)
                {
                    Random.InitState(++seed);
                }
                Random.InitState(seed);
                Click("btnRestart");
                Assert.Equal(roll < group[0].Weight ? group[0].Level : group[1].Level, game.CurPizza.level);
            }
        }

        [Fact]
        public void TwoEqualPizzasMergeIntoTheNextLevelAndScore()
        {
            Open();
            var dropped = new List<Pizza>();
            Pizza lower = null;
            Pizza upper = null;
            for (int i = 0; upper == null; i++)
            {
                Pizza pizza = Drop(0);
                EngineLoop.Run(1f);
                // It lands at the bottom of the area, apart from the others.
                pizza.transform.localPosition = new Vector3(-250 + 100 * i, -800, 0);
                lower = dropped.Find(x => x.level == pizza.level);
                if (lower != null)
                {
                    upper = pizza;
                }
                dropped.Add(pizza);
            }
            int level = lower.level;
            lower.transform.localPosition = new Vector3(250, -800, 0);
            upper.transform.localPosition = new Vector3(250, -750, 0);

            Touch(lower, upper);

            Assert.True(lower == null);
            Assert.True(upper == null);
            Pizza merged = Pile().Single(x => x.transform.localPosition.x == 250);
            Assert.Equal(level + 1, merged.level);
            Assert.Equal(-775, merged.transform.localPosition.y, 3);
            Assert.True(merged.canMerge);
            Assert.False(merged.isCanDrag);
            int points = Util.ParseStringToIntIntDictionary(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).EveryScore)[level + 1];
            Assert.Equal(points, Field<int>("score"));
            Assert.EndsWith(points.ToString(), Field<TextMeshProUGUI>("txtCurScore").text);
        }

        [Fact]
        public void SettledPizzaAboveTheLineEndsTheRound()
        {
            Open();
            Pizza first = Drop(0);
            EngineLoop.Run(1f);
            Pizza waiting = game.CurPizza;

            first.transform.localPosition = new Vector3(0, -800, 0);
            EngineLoop.Step();
            Assert.False(game.isGameOver);

            // The pile has grown over the line.
            first.transform.localPosition = new Vector3(0, 20, 0);
            EngineLoop.Step();
            Assert.True(game.isGameOver);
            Assert.True(waiting == null);
            EngineLoop.Run(2f);
            Assert.Equal(new[] { first }, Pile());
        }

        [Fact]
        public void RestartAfterTheRoundEndedPlaysANewRound()
        {
            Open();
            Pizza first = Drop(0);
            EngineLoop.Run(1f);
            first.transform.localPosition = new Vector3(0, 20, 0);
            EngineLoop.Step();
            Assert.True(game.isGameOver);

            Click("btnRestart");
            EngineLoop.Run(1f);
            Assert.False(game.isGameOver);
            Assert.True(first == null);
            Assert.Equal(new[] { game.CurPizza }, Pile());
            Assert.True(game.CurPizza.isCanDrag);
        }

        [Fact]
        public void RewardPaysTheTierReachedAndSavesTheBestScore()
        {
            Open();
            var config = ConfigLoader.GetConfig<BigPizzaLevelConfig>(1);
            Dictionary<int, int> everyScore = Util.ParseStringToIntIntDictionary(config.EveryScore);
            List<int> needScores = Util.ParseStringToIntList(config.NeedScore, '|');
            List<string> rewards = Util.ParseStringToStringList(config.Reward, '|');
            List<int> pizzaReward = Util.ParseStringToIntList(config.PizzaReward);
            Assert.False(Field<Button>("btnGetReward").interactable);

            Touch(Settled(7, -200, -800), Settled(7, -200, -700));
            Touch(Settled(8, 200, -800), Settled(8, 200, -700));
            int score = everyScore[8] + everyScore[9];
            Assert.Equal(score, Field<int>("score"));
            Assert.Equal(1, game.BigPizzaNum);
            int tier = needScores.FindLastIndex(x => score >= x);
            Assert.True(tier >= 0);
            Assert.True(Field<Button>("btnGetReward").interactable);

            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            Click("btnGetReward");

            List<int> reward = Util.ParseStringToIntList(rewards[tier]);
            Assert.Equal(money + reward[0] + pizzaReward[0], gameModel.Money.Value);
            Assert.Equal(boost + (reward[1] + pizzaReward[1]) * 60, gameModel.BoostTime.Value);
            Assert.Equal(score, gameModel.HighestPizzaScore.Value);
            Assert.Equal(score.ToString(), Field<TextMeshProUGUI>("txtScore").text);
            // The next round starts afresh.
            EngineLoop.Step();
            Assert.Equal(0, Field<int>("score"));
            Assert.Equal(new[] { game.CurPizza }, Pile());
        }
    }
}
