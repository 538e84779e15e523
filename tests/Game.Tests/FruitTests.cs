using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The fruit slot machine, opened from its back-yard object in the booted scene: FruitPanel
    /// with its board of FruitItems (a fruit type each, paying the table's Ratio) and its
    /// FruitSelect bet buttons, on FruitModel and the Fruit* tables; clicks go through the
    /// buttons as the player's would.
    /// </summary>
    public class FruitTests : RestaurantScene
    {
        private FruitPanel panel;
        private FruitModel model;
        private List<FruitItem> items;
        private List<FruitSelect> selects;

        private void Open()
        {
            Boot();
            EngineLoop.SendMessage(Find<ParkFruit>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            panel = Find<FruitPanel>();
            model = M<FruitModel>();
            items = panel.GetComponentsInChildren<FruitItem>().ToList();
            selects = panel.GetComponentsInChildren<FruitSelect>().ToList();
            Random.InitState(7);
        }

        private void BetOneOnEach()
        {
            model.FruitTotalScore.Value = selects.Count;
            foreach (FruitSelect select in selects)
            {
                Click(select, "button");
            }
            Assert.Equal(0, model.FruitTotalScore.Value);
        }

        /// <summary>Presses start and waits out the spin and the skill it triggers.</summary>
        private void Spin()
        {
            Click(panel, "startBtn");
            EngineLoop.Run(40f);
            Assert.True(Get<Button>(panel, "startBtn").interactable);
        }

        /// <summary>
        /// Opens the game with the tier score just below the first tier, as earlier rounds left it,
        /// and bets one on each fruit and spins past it; gives the tiers and their rewards.
        /// </summary>
        private (List<int> needScores, List<List<int>> rewards) SpinPastTheFirstTier()
        {
            Open();
            var rewardConfig = ConfigLoader.GetConfig<FruitRewardConfig>(1);
            List<int> needScores = Util.ParseStringToIntList(rewardConfig.NeedScore, '|');
            model.CurrentFruitScore.Value = needScores[0] - 1;
            Assert.False(Get<Button>(panel, "getRewardBtn").interactable);

            BetOneOnEach();
            Spin();
            return (needScores, Util.ParseStringToIntArray(rewardConfig.Reward));
        }

        [Fact]
        public void BetMovesPointsFromTotalIntoTheBet()
        {
            Open();
            model.FruitTotalScore.Value = 5;
            FruitSelect apple = selects.Single(x => x.types.Contains(FruitType.Apple));

            for (int i = 0; i < 3; i++)
            {
                Click(apple, "button");
            }
            Assert.Equal(3, apple.Count);
            Assert.Equal(2, model.FruitTotalScore.Value);

            // Cancel gives a hand-set bet back.
            Click(panel, "cancelBtn");
            Assert.Equal(0, apple.Count);
            Assert.Equal(5, model.FruitTotalScore.Value);
        }

        [Fact]
        public void SpinLandsOnAWeightedItemAndTheWinIsBankedOnce()
        {
            Open();
            // The pick follows FruitRatioConfig: BAR (weight 5) stops far less often than a small
            // fruit (weight 30), and only on the board's items.
            var picks = new Dictionary<FruitType, int>();
            for (int i = 0; i < 3000; i++)
            {
                FruitItem pick = model.GetRandomFruit(new Dictionary<FruitType, int>(), items);
                Assert.Contains(pick, items);
                picks[pick.type] = picks.GetValueOrDefault(pick.type) + 1;
            }
            Assert.True(picks.GetValueOrDefault(FruitType.BAR) * 3 < picks[FruitType.SmallOrange]);

            Random.InitState(7);
            BetOneOnEach();
            Spin();

            int win = model.LastScore.Value;
            Assert.True(win > 0);
            Assert.Equal(win, model.CurrentFruitScore.Value);
            // The light stays on where the spin stopped.
            Assert.Contains(items, x => Get<Transform>(x, "_highlight").gameObject.activeSelf);

            // Start banks the pending win into the points, once.
            Click(panel, "startBtn");
            Assert.Equal(win, model.FruitTotalScore.Value);
            Assert.Equal(win, model.CurrentFruitScore.Value);
            EngineLoop.Step();
            Click(panel, "startBtn");
            // The second start spins again with the same bet instead of banking the win again.
            Assert.Equal(win >= selects.Count ? win - selects.Count : win, model.FruitTotalScore.Value);
            NoErrors();
        }

        [Fact]
        public void PointsAreBoughtWithCoinsAndCashedBackAtTheTablesRatio()
        {
            Open();
            var gameModel = M<GameModel>();
            FruitScoreConfig ten = ConfigLoader.GetConfigsList<FruitScoreConfig>().Find(x => x.Ratio == 10);
            gameModel.Money.Value = ten.Coin * 2 + 5;

            TestEnv.Click(Get<Toggle>(panel, "exchange10Btn"));
            Click(panel, "exchangeBtn");
            Click(panel, "exchangeBtn");
            Assert.Equal(5, gameModel.Money.Value);
            Assert.Equal(ten.ScoreExchange * 2, model.FruitTotalScore.Value);

            // Not enough coins for a third buy: nothing changes.
            Click(panel, "exchangeBtn");
            Assert.Equal(5, gameModel.Money.Value);
            Assert.Equal(ten.ScoreExchange * 2, model.FruitTotalScore.Value);

            Click(panel, "backExchangeBtn");
            Assert.Equal(0, model.FruitTotalScore.Value);
            Assert.Equal(5 + ten.ScoreExchange * 2 * (ten.Coin / ten.ScoreExchange), gameModel.Money.Value);
        }

        [Fact]
        public void TierRewardIsClaimedAndItsWinIsNotBankedAgain()
        {
            var (needScores, rewards) = SpinPastTheFirstTier();
            var gameModel = M<GameModel>();
            int win = model.LastScore.Value;
            int tierScore = model.CurrentFruitScore.Value;
            Assert.True(tierScore >= needScores[0]);
            Assert.True(Get<Button>(panel, "getRewardBtn").interactable);

            int tier = needScores.FindLastIndex(x => tierScore >= x);
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            FruitScoreConfig baseRate = ConfigLoader.GetConfig<FruitScoreConfig>(1);
            Click(panel, "getRewardBtn");

            Assert.Equal(money + rewards[tier][0] + baseRate.Coin / baseRate.ScoreExchange * (win + tierScore), gameModel.Money.Value);
            Assert.Equal(boost + rewards[tier][1] * 60, gameModel.BoostTime.Value);
            Assert.Equal(0, model.CurrentFruitScore.Value);
            Assert.Equal(0, model.LastScore.Value);
            Assert.True(Get<FruitGetReward>(panel, "fruitGetReward").gameObject.activeSelf);

            // The claim cashed the win out: the next start does not bank it into the points.
            Click(panel, "startBtn");
            Assert.Equal(0, model.FruitTotalScore.Value);
            NoErrors();
        }

        [Fact]
        public void AWinCashedBackIsNotPaidAgainByTheClaim()
        {
            var (needScores, rewards) = SpinPastTheFirstTier();
            var gameModel = M<GameModel>();
            int win = model.LastScore.Value;
            int tierScore = model.CurrentFruitScore.Value;
            Assert.True(win > 0 && Get<Button>(panel, "getRewardBtn").interactable);

            // The return button cashes the pending win out at the chosen ratio (1).
            FruitScoreConfig rate = ConfigLoader.GetConfigsList<FruitScoreConfig>().Find(x => x.Ratio == 1);
            long money = gameModel.Money.Value + win * (rate.Coin / rate.ScoreExchange);
            Click(panel, "backExchangeBtn");
            Assert.Equal(money, gameModel.Money.Value);
            Assert.Equal(0, model.LastScore.Value);

            // The claim then pays the tier and its score, not the win again.
            FruitScoreConfig baseRate = ConfigLoader.GetConfig<FruitScoreConfig>(1);
            Click(panel, "getRewardBtn");
            int tier = needScores.FindLastIndex(x => tierScore >= x);
            Assert.Equal(money + rewards[tier][0] + baseRate.Coin / baseRate.ScoreExchange * tierScore, gameModel.Money.Value);
            NoErrors();
        }

        [Fact]
        public void BetsSpentOnASpinAreNotRefundedWhenThePanelGoes()
        {
            Open();
            BetOneOnEach();
            Spin();
            // The spent bets stay shown on their buttons.
            Assert.All(selects, x => Assert.Equal(1, x.Count));

            Object.Destroy(panel.gameObject);
            EngineLoop.Step();
            Assert.Equal(0, model.FruitTotalScore.Value);
        }

        [Fact]
        public void ATrainSkillWithoutHeadInfoRunsItsCars()
        {
            Open();
            var train = ConfigLoader.GetConfigsList<FruitSkillConfig>().Find(x => x.Type == FruitSkillType.Train);
            model.FruitSkillConfig = new FruitSkillConfig { ID = train.ID, GroupId = train.GroupId, Type = train.Type, Value = train.Value, HeadInfo = "", Weight = train.Weight, LightTime = train.LightTime };
            BetOneOnEach();
            Spin();

            // The head and its cars (two or three behind it) stay lit.
            Assert.True(items.Count(x => Get<Transform>(x, "_highlight").gameObject.activeSelf) >= 3);
            NoErrors();
        }
    }
}
