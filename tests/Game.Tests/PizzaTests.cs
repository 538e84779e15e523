using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The pizza merge, opened from its back-yard object in the booted scene, on the BigPizza*
    /// tables. The stand-in has no physics: a dropped pizza stays where it was let go (every
    /// pizza of the area overlaps the others), and a test places a pizza where it would have
    /// fallen and reports a contact as the engine would.
    /// </summary>
    public class PizzaTests : RestaurantScene
    {
        private PizzaGameManager game;

        private void Open(int seed = 3)
        {
            Boot();
            Random.InitState(seed);
            EngineLoop.SendMessage(Find<ParkPizza>().gameObject, "OnMouseUp");
            EngineLoop.Run(1f);
            game = Find<PizzaGameManager>();
        }

        /// <summary>Presses the play area, moves to x and lets go; the next pizza comes 0.5 s later.</summary>
        private Pizza Drop(float x)
        {
            Pizza pizza = game.CurPizza;
            var pointer = new PointerEventData(null) { position = new Vector2(x, 0), button = PointerEventData.InputButton.Left };
            var area = Find<PizzaClickArea>();
            area.OnPointerDown(pointer);
            area.OnDrag(pointer);
            area.OnPointerUp(pointer);
            EngineLoop.Run(1f);
            return pizza;
        }

        /// <summary>A pizza lying in the pile, as one dropped or merged earlier.</summary>
        private Pizza Settled(int level, float y)
        {
            var pizza = Object.Instantiate(game.PizzaPrefabs[level], game.DefaultPos).GetComponent<Pizza>();
            pizza.transform.localPosition = new Vector3(0, y, 0);
            pizza.isCanDrag = false;
            pizza.canMerge = true;
            return pizza;
        }

        private List<Pizza> Pile()
        {
            return game.DefaultPos.GetComponentsInChildren<Pizza>().ToList();
        }

        [Fact]
        public void ADropSpawnsTheNextAndAPileOverTheLineEndsTheRound()
        {
            Open();
            Pizza first = game.CurPizza;
            Assert.Same(game.DefaultPos, first.transform.parent);
            Assert.True(first.isCanDrag && first.GetComponent<CircleCollider2D>().isTrigger);

            Drop(30);
            Assert.False(first.isCanDrag || first.GetComponent<CircleCollider2D>().isTrigger);
            Assert.Equal(ConfigLoader.GetConfig<ConstConfig>(42).Value, first.GetComponent<Rigidbody2D>().gravityScale);
            Assert.Equal(30, first.transform.localPosition.x);
            Assert.Equal(2, game.CurPizzaIndex);
            Pizza next = game.CurPizza;
            Assert.True(next != first && next.isCanDrag);
            Assert.Equal(Vector3.zero, next.transform.localPosition);
            // The next pizza comes from the drop group of wave 2.
            var wave = ConfigLoader.GetConfigsList<BigPizzaDropConfig>()
                .Find(x => 2 >= Util.ParseStringToIntList(x.Wave)[0] && 2 <= Util.ParseStringToIntList(x.Wave)[1]);
            Assert.Contains(ConfigLoader.GetConfigsList<BigPizzaDropGroupConfig>(), x => x.GroupID == wave.DropGroupID && x.Level == next.level);

            // The pile has grown over the line.
            first.transform.localPosition = new Vector3(30, 20, 0);
            EngineLoop.Step();
            Assert.True(game.isGameOver);
            Assert.True(next == null);

            // Restart plays a new round on an empty board.
            Click(game, "btnRestart");
            EngineLoop.Run(1f);
            Assert.False(game.isGameOver);
            Assert.True(first == null);
            Assert.Equal(new[] { game.CurPizza }, Pile());
            NoErrors();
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
                Click(game, "btnRestart");
                Assert.Equal(roll < group[0].Weight ? group[0].Level : group[1].Level, game.CurPizza.level);
            }
        }

        [Fact]
        public void TwoEqualPizzasMergeIntoTheNextLevelAndScore()
        {
            Open();
            // Each drop lands on the pile; one that meets a pizza of its level merges with it.
            Pizza dropped;
            int level;
            do
            {
                level = game.CurPizza.level;
                dropped = Drop(0);
            }
            while (dropped != null);

            Pizza merged = Pile().Single(x => !x.isCanDrag && x.level == level + 1);
            Assert.Equal(Vector3.zero, merged.transform.localPosition);
            Assert.True(merged.canMerge);
            Assert.DoesNotContain(Pile(), x => x.level == level && !x.isCanDrag);
            int points = Util.ParseStringToIntIntDictionary(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).EveryScore)[level + 1];
            Assert.Equal(points, Get<int>(game, "score"));
            Assert.EndsWith(points.ToString(), Get<TextMeshProUGUI>(game, "txtCurScore").text);
            // The pizza that merged away still brings the next one.
            EngineLoop.Run(1f);
            Assert.True(game.CurPizza != null && game.CurPizza.isCanDrag);
            NoErrors();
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
            Assert.False(Get<Button>(game, "btnGetReward").interactable);

            // Two 7s meet and merge into an 8, which lands on the 8 below and makes a 9.
            Settled(8, -90);
            Pizza lower = Settled(7, -60);
            Pizza upper = Settled(7, -40);
            var hit = new Collision2D { collider = upper.GetComponent<CircleCollider2D>() };
            EngineLoop.SendMessage(lower.gameObject, "OnCollisionEnter2D", hit);
            EngineLoop.Run(0.1f);
            int score = everyScore[8] + everyScore[9];
            Assert.Equal(score, Get<int>(game, "score"));
            Assert.Equal(1, game.BigPizzaNum);
            int tier = needScores.FindLastIndex(x => score >= x);
            Assert.True(tier >= 0);
            Assert.True(Get<Button>(game, "btnGetReward").interactable);

            var gameModel = M<GameModel>();
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            Click(game, "btnGetReward");

            List<int> reward = Util.ParseStringToIntList(rewards[tier]);
            Assert.Equal(money + reward[0] + pizzaReward[0], gameModel.Money.Value);
            Assert.Equal(boost + (reward[1] + pizzaReward[1]) * 60, gameModel.BoostTime.Value);
            Assert.Equal(score, gameModel.HighestPizzaScore.Value);
            Assert.True(game.pizzaRewardFrame.gameObject.activeSelf);
            // The next round starts afresh.
            EngineLoop.Step();
            Assert.Equal(0, Get<int>(game, "score"));
            Assert.Equal(new[] { game.CurPizza }, Pile());
            NoErrors();
        }

        [Fact]
        public void APizzaMeetingTwoOfItsLevelAtOnceMergesWithOne()
        {
            Open();
            Pizza lower = Settled(3, -60);
            Pizza left = Settled(3, -40);
            Pizza right = Settled(3, -40);
            left.transform.localPosition = new Vector3(-20, -40, 0);
            right.transform.localPosition = new Vector3(20, -40, 0);
            // Both contacts come in the same physics step.
            EngineLoop.SendMessage(lower.gameObject, "OnCollisionEnter2D", new Collision2D { collider = left.GetComponent<CircleCollider2D>() });
            EngineLoop.SendMessage(lower.gameObject, "OnCollisionEnter2D", new Collision2D { collider = right.GetComponent<CircleCollider2D>() });
            EngineLoop.Run(0.1f);

            Assert.Equal(Util.ParseStringToIntIntDictionary(ConfigLoader.GetConfig<BigPizzaLevelConfig>(1).EveryScore)[4], Get<int>(game, "score"));
            Assert.Single(Pile(), x => x.level == 4);
            Assert.True(right != null && right.canMerge);
            NoErrors();
        }

        [Fact]
        public void APressBeyondTheDropAreaDropsThePizzaAtItsEdge()
        {
            Open();
            Pizza pizza = game.CurPizza;
            var pointer = new PointerEventData(null) { position = new Vector2(500, 0), button = PointerEventData.InputButton.Left };
            var area = Find<PizzaClickArea>();
            area.OnPointerDown(pointer);
            area.OnPointerUp(pointer);
            EngineLoop.Run(1f);

            var dragArea = game.DragArea.GetComponent<RectTransform>();
            Assert.True(pizza != null);
            Assert.Equal(dragArea.localPosition.x + dragArea.rect.width / 2 - 5, pizza.transform.localPosition.x);
            Assert.True(game.CurPizza != pizza && game.CurPizza.isCanDrag);
            NoErrors();
        }
    }
}
