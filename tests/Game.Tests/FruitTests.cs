using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The fruit slot machine as the game joins it: FruitPanel with its board of FruitItems (one a
    /// fruit type, paying the table's Ratio) and its FruitSelect bet buttons, on FruitModel and the
    /// Fruit* tables; clicks go through the buttons as the player's would.
    /// </summary>
    public class FruitTests
    {
        // The bet buttons of the board: each covers a big fruit and its small one.
        private static readonly FruitType[][] SelectorTypes =
        {
            new[] { FruitType.Apple },
            new[] { FruitType.Orange, FruitType.SmallOrange },
            new[] { FruitType.Papaya, FruitType.SmallPapaya },
            new[] { FruitType.Bell, FruitType.SmallBell },
            new[] { FruitType.Obneren, FruitType.SmallObneren },
            new[] { FruitType.Star, FruitType.SmallStar },
            new[] { FruitType.DoubleSeven, FruitType.SmallDoubleSeven },
            new[] { FruitType.BAR, FruitType.MediumBAR, FruitType.SmallBAR },
        };

        private FruitPanel panel;
        private FruitModel model;
        private GameModel gameModel;
        private readonly List<FruitItem> items = new List<FruitItem>();
        private readonly List<FruitSelect> selects = new List<FruitSelect>();

        private void Open()
        {
            TestEnv.Reset();
            // The skills drawn at boot and the spins follow one seeded sequence.
            Random.InitState(7);
            TestEnv.CreateManagers();

            var root = new GameObject("LittleGameFruit");
            root.SetActive(false);
            panel = root.AddComponent<FruitPanel>();

            var ratios = ConfigLoader.GetConfigsList<FruitRatioConfig>().FindAll(x => x.GroupId == 1);
            Transform itemParent = Field<Transform>("fruitItemParent");
            foreach (FruitRatioConfig ratio in ratios)
            {
                var go = new GameObject(ratio.Type.ToString());
                go.SetActive(false);
                var item = go.AddComponent<FruitItem>();
                item.type = ratio.Type;
                item.count = ratio.Ratio;
                go.transform.SetParent(itemParent);
                go.SetActive(true);
                items.Add(item);
            }
            Transform selectParent = Field<Transform>("fruitSelectParent");
            foreach (FruitType[] types in SelectorTypes)
            {
                var go = new GameObject(types[0] + "Select");
                go.SetActive(false);
                var select = go.AddComponent<FruitSelect>();
                select.types = types.ToList();
                go.transform.SetParent(selectParent);
                go.SetActive(true);
                selects.Add(select);
            }

            root.SetActive(true);
            EngineLoop.Step();
            model = GameArchitecture.Interface.GetModel<FruitModel>();
            gameModel = GameArchitecture.Interface.GetModel<GameModel>();
        }

        private T Field<T>(string name)
        {
            return TestEnv.Get<T>(panel, name);
        }

        private void Click(string button)
        {
            TestEnv.Click(Field<IPointerClickHandler>(button));
        }

        private static Button ButtonOf(FruitSelect select)
        {
            return TestEnv.Get<Button>(select, "button");
        }

        private void BetOneOnEach()
        {
            foreach (FruitSelect select in selects)
            {
                TestEnv.Click(ButtonOf(select));
            }
        }

        /// <summary>Presses start and waits out the spin and the skill it triggers.</summary>
        private void Spin()
        {
            Click("startBtn");
            EngineLoop.Run(40f);
            Assert.True(Field<Button>("startBtn").interactable);
        }

        [Fact]
        public void BetMovesPointsFromTotalIntoTheBet()
        {
            Open();
            model.FruitTotalScore.Value = 5;
            FruitSelect apple = selects[0];

            for (int i = 0; i < 3; i++)
            {
                TestEnv.Click(ButtonOf(apple));
            }
            Assert.Equal(3, apple.Count);
            Assert.Equal(2, model.FruitTotalScore.Value);

            // Cancel gives a hand-set bet back.
            Click("cancelBtn");
            Assert.Equal(0, apple.Count);
            Assert.Equal(5, model.FruitTotalScore.Value);
        }

        [Fact]
        public void SpinLandsOnAWeightedItemAndTheWinIsBankedOnce()
        {
            Open();
            // The pick follows FruitRatioConfig: BAR (weight 5) stops far less often than a small
            // fruit (weight 30), and only on the board's items.
            var counts = new Dictionary<FruitType, int>();
            var picks = new Dictionary<FruitType, int>();
            for (int i = 0; i < 3000; i++)
            {
                FruitItem pick = model.GetRandomFruit(counts, items);
                Assert.Contains(pick, items);
                picks[pick.type] = picks.TryGetValue(pick.type, out int n) ? n + 1 : 1;
            }
            Assert.True(picks.GetValueOrDefault(FruitType.BAR) * 3 < picks[FruitType.SmallOrange]);

            Random.InitState(7);
            model.FruitTotalScore.Value = SelectorTypes.Length;
            BetOneOnEach();
            Assert.Equal(0, model.FruitTotalScore.Value);
            Spin();

            int win = model.LastScore.Value;
            Assert.True(win > 0);
            Assert.Equal(win, model.CurrentFruitScore.Value);
            // The light stays on where the spin stopped.
            Assert.Contains(items, x => TestEnv.Get<Transform>(x, "_highlight").gameObject.activeSelf);

            // Start banks the pending win into the points, once.
            Click("startBtn");
            Assert.Equal(win, model.FruitTotalScore.Value);
            Assert.Equal(win, model.CurrentFruitScore.Value);
            EngineLoop.Step();
            Click("startBtn");
            // The second start spins again with the same bet instead of banking the win again.
            Assert.Equal(win >= SelectorTypes.Length ? win - SelectorTypes.Length : win, model.FruitTotalScore.Value);
        }

        [Fact]
        public void PointsAreBoughtWithCoinsAndCashedBackAtTheTablesRatio()
        {
            Open();
            FruitScoreConfig ten = ConfigLoader.GetConfigsList<FruitScoreConfig>().Find(x => x.Ratio == 10);
            gameModel.Money.Value = ten.Coin * 2 + 5;

            Click("exchange10Btn");
            Click("exchangeBtn");
            Click("exchangeBtn");
            Assert.Equal(5, gameModel.Money.Value);
            Assert.Equal(ten.ScoreExchange * 2, model.FruitTotalScore.Value);

            // Not enough coins for a third buy: nothing changes.
            Click("exchangeBtn");
            Assert.Equal(5, gameModel.Money.Value);
            Assert.Equal(ten.ScoreExchange * 2, model.FruitTotalScore.Value);

            Click("backExchangeBtn");
            Assert.Equal(0, model.FruitTotalScore.Value);
            Assert.Equal(5 + ten.ScoreExchange * 2 * (ten.Coin / ten.ScoreExchange), gameModel.Money.Value);
        }

        [Fact]
        public void TierRewardIsClaimedAndItsWinIsNotBankedAgain()
        {
            Open();
            var rewardConfig = ConfigLoader.GetConfig<FruitRewardConfig>(1);
            List<int> needScores = Util.ParseStringToIntList(rewardConfig.NeedScore, '|');
            List<List<int>> rewards = Util.ParseStringToIntArray(rewardConfig.Reward);
            // Earlier rounds brought the tier score just below the first tier.
            model.CurrentFruitScore.Value = needScores[0] - 1;
            Assert.False(Field<Button>("getRewardBtn").interactable);

            model.FruitTotalScore.Value = SelectorTypes.Length;
            BetOneOnEach();
            Spin();
            int win = model.LastScore.Value;
            int tierScore = model.CurrentFruitScore.Value;
            Assert.True(tierScore >= needScores[0]);
            Assert.True(Field<Button>("getRewardBtn").interactable);

            int tier = needScores.FindLastIndex(x => tierScore >= x);
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            FruitScoreConfig baseRate = ConfigLoader.GetConfig<FruitScoreConfig>(1);
            Click("getRewardBtn");

            Assert.Equal(money + rewards[tier][0] + baseRate.Coin / baseRate.ScoreExchange * (win + tierScore), gameModel.Money.Value);
            Assert.Equal(boost + rewards[tier][1] * 60, gameModel.BoostTime.Value);
            Assert.Equal(0, model.CurrentFruitScore.Value);
            Assert.Equal(0, model.LastScore.Value);
            Assert.True(Field<FruitGetReward>("fruitGetReward").gameObject.activeSelf);

            // The claim cashed the win out: the next start does not bank it into the points.
            Click("startBtn");
            Assert.Equal(0, model.FruitTotalScore.Value);
        }
    }
}
