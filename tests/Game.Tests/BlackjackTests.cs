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
    /// Blackjack, opened from its back-yard object in the booted scene: its panel
    /// (LittleGamePanel) with the start, hit and stand buttons, the cards it lays out for the
    /// dealer and the player, the streak's stars and the rewards of ConstConfig 51..55. Hands are
    /// chosen by the random seed.
    /// </summary>
    public class BlackjackTests : RestaurantScene
    {
        LittleGamePanel panel;

        void Open(int seed)
        {
            Boot();
            EngineLoop.SendMessage(Find<Park21Point>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            panel = Find<LittleGamePanel>();
            UnityEngine.Random.InitState(seed);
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
                string rank = card.GetComponent<Image>().sprite.name.Substring("Icon/21点/".Length + 2);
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
        void PlayHand(string deal, Func<int, bool> hit)
        {
            Click(panel, deal);
            EngineLoop.Run(2.5f);
            while (Points(panel.txtUPoint.text) < 21 && hit(Points(panel.txtUPoint.text)))
            {
                Click(panel, "btnFollow");
                EngineLoop.Run(0.5f);
            }
            if (Points(panel.txtUPoint.text) < 21)
            {
                Click(panel, "btnGiveUp");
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
            Open(SeedDealerDraws);
            PlayHand("btnStart", p => false);

            var dealer = CardPoints(panel.ECardPos);
            Assert.True(dealer.Count >= 3);
            Assert.True(Total(dealer.Take(dealer.Count - 1)) <= 17);
            Assert.True(Total(dealer) > 17);
        }

        [Fact]
        public void ABustLosesTheStreakAndItsStars()
        {
            Open(SeedWinThenBust);
            PlayHand("btnStart", p => p < 17);
            Assert.Equal(1, Stars());

            PlayHand("btnAgain", p => true);

            Assert.True(Points(panel.txtUPoint.text) > 21);
            Assert.True(Total(CardPoints(panel.ECardPos)) <= 21);
            Assert.True(panel.btnStart.gameObject.activeSelf);
            Assert.False(panel.btnAgain.gameObject.activeSelf);
            Assert.False(panel.btnGetReward.gameObject.activeSelf);
            // The streak is gone at once: no star and no reward shown.
            Assert.Equal(0, Stars());
            Assert.Equal("+0", panel.txtRewardGold.text);
            NoErrors();
        }

        [Fact]
        public void AWinStreakPaysItsConstConfigReward()
        {
            Open(SeedTwoWins);
            var gameModel = M<GameModel>();
            long money = gameModel.Money.Value;
            PlayHand("btnStart", p => p < 17);
            PlayHand("btnAgain", p => p < 17);
            Assert.Equal(2, Stars());
            int boost = gameModel.BoostTime.Value;

            Click(panel, "btnGetReward");

            // ConstConfig 52 (two wins): "200,2", 200 coins and 2 minutes of boost.
            Assert.Equal(money + 200, gameModel.Money.Value);
            Assert.Equal(boost + 120, gameModel.BoostTime.Value);
            Assert.Equal(0, Stars());
            NoErrors();
        }

        [Fact]
        public void TheKAndLKeysLeaveAHandAlone()
        {
            Open(SeedDealerDraws);
            Click(panel, "btnStart");
            EngineLoop.Run(2.5f);
            string points = panel.txtUPoint.text;
            int cards = panel.UCardPos.childCount + panel.ECardPos.childCount;

            foreach (var key in new[] { KeyCode.K, KeyCode.L })
            {
                Input.SetKey(key, true);
                EngineLoop.Step();
                Input.SetKey(key, false);
                EngineLoop.Run(1f);
            }

            Assert.Equal(points, panel.txtUPoint.text);
            Assert.Equal(cards, panel.UCardPos.childCount + panel.ECardPos.childCount);
            Assert.True(panel.btnFollow.gameObject.activeSelf);
            NoErrors();
        }

        // Seeds found by playing, set once the panel is open: 1 makes the dealer draw a third
        // card; 2 wins a hand and then busts; 16 wins two hands hitting below 17.
        const int SeedDealerDraws = 1;
        const int SeedWinThenBust = 2;
        const int SeedTwoWins = 16;
    }
}
