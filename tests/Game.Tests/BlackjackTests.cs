using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// Blackjack through its panel (LittleGamePanel): the start, hit and stand buttons, the cards
    /// it lays out for the dealer and the player, and the streak rewards of ConstConfig 51..55.
    /// Hands are chosen by the random seed.
    /// </summary>
    public class BlackjackTests
    {
        LittleGamePanel panel;
        GameModel gameModel;

        void OpenPanel(int seed)
        {
            TestEnv.Reset();
            TestEnv.CreateManagers();
            gameModel = GameArchitecture.Interface.GetModel<GameModel>();
            UnityEngine.Random.InitState(seed);

            var go = new GameObject("LittleGame21Point");
            go.SetActive(false);
            panel = go.AddComponent<LittleGamePanel>();
            for (int i = 0; i < 5; i++)
            {
                panel.lstStars.Add(new GameObject("Star" + i).transform);
            }
            go.SetActive(true);
            EngineLoop.Step();
        }

        static int Points(string text)
        {
            return int.Parse(text.Split('/')[0]);
        }

        /// <summary>Blackjack value of the cards laid under pos, read from their sprites' paths.</summary>
        static List<int> CardPoints(Transform pos)
        {
            var list = new List<int>();
            foreach (Transform card in pos)
            {
                string name = card.GetComponent<Image>().sprite.name;
                string rank = name.Substring("Icon/21点/".Length + 2);
                list.Add(rank == "A" ? 1 : rank == "J" || rank == "Q" || rank == "K" ? 10 : int.Parse(rank));
            }
            return list;
        }

        static int Total(IEnumerable<int> cards)
        {
            int total = cards.Sum();
            return cards.Contains(1) && total + 10 <= 21 ? total + 10 : total;
        }

        int Stars()
        {
            return panel.lstStars.Count(s => s.gameObject.activeSelf);
        }

        /// <summary>
        /// Deals a hand with the given button (start or again), hits while hit(points) says so,
        /// stands, and waits until the hand is settled.
        /// </summary>
        void PlayHand(Button deal, Func<int, bool> hit)
        {
            Click(deal);
            EngineLoop.Run(2.5f);
            while (Points(panel.txtUPoint.text) < 21 && hit(Points(panel.txtUPoint.text)))
            {
                Click(panel.btnFollow);
                EngineLoop.Run(0.5f);
            }
            if (Points(panel.txtUPoint.text) < 21)
            {
                Click(panel.btnGiveUp);
            }
            for (int i = 0; i < 3600 && !panel.btnAgain.gameObject.activeSelf && !panel.btnStart.gameObject.activeSelf
                             && !panel.btnGetFiveReward.gameObject.activeSelf; i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.Run(1f);
        }

        [Fact]
        public void TheDealerDrawsWhileAtSeventeenOrLess()
        {
            OpenPanel(SeedDealerDraws);
            PlayHand(panel.btnStart, p => false);

            var dealer = CardPoints(panel.ECardPos);
            Assert.True(dealer.Count >= 3);
            Assert.True(Total(dealer.Take(dealer.Count - 1)) <= 17);
            Assert.True(Total(dealer) > 17);
        }

        [Fact]
        public void ABustLosesTheStreak()
        {
            OpenPanel(SeedWinThenBust);
            PlayHand(panel.btnStart, p => p < 17);
            Assert.Equal(1, Stars());

            PlayHand(panel.btnAgain, p => true);

            Assert.True(Points(panel.txtUPoint.text) > 21);
            Assert.True(Total(CardPoints(panel.ECardPos)) <= 21);
            Assert.True(panel.btnStart.gameObject.activeSelf);
            Assert.False(panel.btnAgain.gameObject.activeSelf);
            Assert.False(panel.btnGetReward.gameObject.activeSelf);
            // The streak is gone: the next game starts with no star.
            Click(panel.btnStart);
            Assert.Equal(0, Stars());
        }

        [Fact]
        public void AWinStreakPaysItsConstConfigReward()
        {
            OpenPanel(SeedTwoWins);
            long money = gameModel.Money.Value;
            int boost = gameModel.BoostTime.Value;
            PlayHand(panel.btnStart, p => p < 17);
            PlayHand(panel.btnAgain, p => p < 17);
            Assert.Equal(2, Stars());

            Click(panel.btnGetReward);

            // ConstConfig 52 (two wins): "200,2", 200 coins and 2 minutes of boost.
            Assert.Equal(money + 200, gameModel.Money.Value);
            Assert.Equal(boost + 120, gameModel.BoostTime.Value);
            Assert.Equal(0, Stars());
        }

        // Seeds found by playing, set once the game's models are up: 1 makes the dealer draw a third
        // card; 2 wins a hand and then busts; 16 wins two hands hitting below 17.
        const int SeedDealerDraws = 1;
        const int SeedWinThenBust = 2;
        const int SeedTwoWins = 16;
    }
}
