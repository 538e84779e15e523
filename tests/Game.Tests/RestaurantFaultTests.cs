/*
 * Boots the restaurant scene for each test and replays flows from play, checking what they leave
 * in the models, panels and scene: a save read back by a second boot, task text after a language
 * switch, the mailbox reward, the customer wait line and visit timers, fishing boosts and playtest
 * wishlist unlocks. Each test starts with Boot, drives the game through clicks, sent messages and
 * EngineLoop time, asserts on model values, and ends with NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Faults seen in play: the music track and the employee stars a start reads back, the task
    /// text on a language change, the mailbox at time 0, the customers' visits, the fishing boosts
    /// of the level reached and the wishlist rewards of a playtest.
    /// </summary>
    public class RestaurantFaultTests : RestaurantScene
    {
        [Fact]
        public void SecondBootKeepsTheLastTrackAndEmployeeStars()
        {
            Boot();
            var game = M<GameModel>();
            var employees = M<EmployeeModel>();
            var boost = employees.EmployeeInfos.Values.First(e => e.Config.Type == (int)EmployeeType.Boost);
            // The wallet holds exactly the unlock money plus the upgrade cost, so both the unlock
            // and the single upgrade must succeed for the asserts to pass.
            game.Money.Value = boost.Config.UnlockMoney + boost.UpgradeCost;
            Assert.True(employees.TryUnlockEmployee(boost, false, out _));
            Assert.True(employees.TryUpgradeEmployee(boost, out _));
            // The track loaded is number GetBGMCount(); the second boot must report it both in the
            // player's playIndex and in the saved nBGMPlayIndex.
            int last = AudioManager.Instance.GetBGMCount();
            CrossFadeMusic.Instance.LoadBGM(last);
            int score = game.Score.Value;
            EngineLoop.Quit();

            // ES3's static state is cleared before the second boot, so what that boot shows has to
            // come from the save rather than from memory left by the first run.
            ClearStatics(typeof(ES3));
            Boot(secondRun: true);
            Assert.Equal(last, CrossFadeMusic.Instance.playIndex);
            Assert.Equal(last, M<GameModel>().nBGMPlayIndex.Value);
            Assert.Equal(score, M<GameModel>().Score.Value);
            NoErrors();
        }

        [Fact]
        public void TaskTextFollowsTheLanguageAndTheMailboxPaysAtTimeZero()
        {
            Boot();
            StartGame();
            var text = Get<TextMeshProUGUI>(Panel<TaskPanel>(UIManager.Instance.TaskPanel), "describeText");
            int describe = M<TaskModel>().GetCurTaskInfo(out _).Describe;
            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), "settingBtn");
            Click(Panel<SettingPanel>(UIManager.Instance.SettingPanel), "languageLeftButton");
            // One press of the left language button from the boot language is expected to land on
            // Traditional Chinese, and the task text must already be rebuilt in it, with its
            // progress suffix.
            Assert.Equal(SystemLanguage.ChineseTraditional, LocalizationManager.Instance.GetLanguage());
            Assert.Equal(LocalizationManager.Instance.Get(describe) + "(0/1)", text.text);

            var fishing = M<FishingModel>();
            int tickets = fishing.BoostTicket.Value;
            // ADTime is set to the current time in whole seconds, ticks divided by ten million.
            M<GameModel>().ADTime.Value = DateTime.Now.Ticks / 10000000;
            EngineLoop.SendMessage(PostMail.Instance.gameObject, "OnMouseDown");
            Click(Panel<ADPanel1>(UIManager.Instance.ADPanel), "btnReward");
            // The reward adds ConstConfig 31's value in boost tickets and also counts toward the
            // current task, whose text moves from (0/1) to (1/1).
            Assert.Equal(tickets + (int)ConfigLoader.GetConfig<ConstConfig>(31).Value, fishing.BoostTicket.Value);
            Assert.Equal(LocalizationManager.Instance.Get(describe) + "(1/1)", text.text);
            NoErrors();
        }

        [Fact]
        public void LineMovingUpRestartsTheWaitOnceAndAFreedStationIsNoTap()
        {
            Boot();
            // Every seat of every unlocked table is marked taken, so arriving customers can only
            // queue in _waitCustomers.
            var seats = Tables.Select(t => t.GetComponent<Table>()).Where(t => t.IsUnlock).SelectMany(t => t.seats).ToList();
            seats.ForEach(seat => seat.IsTaken = true);
            var line = Get<List<Customer>>(CustomerManager.Instance, "_waitCustomers");
            // After three Fishing calls and 3 s the line is expected to hold at least three
            // customers; fishing is then switched off so no more join.
            for (int i = 0; i < 3; i++) GameManager.Instance.Fishing(null);
            EngineLoop.Run(3f);
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
            var third = line[2];
            float wait = third.CustomerInfo.WaitTime;
            EngineLoop.Run(wait / 2);

            // Two seats free: two sit down (one cooks, one waits for the station) and the third moves up.
            seats[0].IsTaken = seats[1].IsTaken = false;
            // With a wait of 20 s the seats free at 10 s, the third customer moves up and its wait
            // restarts; at 23 s it is still in line, and at 33 s, past the restarted 20 s, it has
            // gone.
            CustomerManager.Instance.WaitCustomerToTable();
            EngineLoop.Run(wait / 2 + 3f);
            Assert.Contains(third, line);
            EngineLoop.Run(wait / 2);
            Assert.DoesNotContain(third, line);
            // Seating customers at the freed station must not count as a skipped cook.
            Assert.False(M<TaskModel>().IsTaskComplete(TaskType.SkipCook, out _));
            NoErrors();
        }

        [Fact]
        public void SpecialCustomersComeAndBroughtCustomersWalkIn()
        {
            Boot();
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            // Pressing publicize ConstConfig 1's value times brings exactly one customer, who must
            // be seated within 5 s.
            for (int i = 0; i < (int)ConfigLoader.GetConfig<ConstConfig>(1).Value; i++) Click(main, "publicizeBtn");
            var publicized = Assert.Single(Customers.ActiveObjects).GetComponent<Customer>();
            EngineLoop.Run(5f);
            Assert.Equal(Customer.CustomerState.OnTable, publicized.FSM.CurrentStateId);

            var show = M<CustomerModel>().CustomerShowConfig;
            // Time counts from the boot: the rich customer is checked at RichTime + 1 s (5 +
            // RichTime - 4), the boost customer at BoostTime + 7 s and the take-all customer at
            // TakeAllTime + 1 s.
            EngineLoop.Run(show.RichTime - 4f);
            Assert.Single(Object.FindObjectsOfType<RichCustomer>());
            EngineLoop.Run(show.BoostTime - show.RichTime + 6f);
            Find<BoostCustomer>();
            Assert.NotEmpty(Customers.ActiveObjects);
            // While the boost customer is present, no customer may be in the fishing state.
            Assert.All(Customers.ActiveObjects, c => Assert.NotEqual(Customer.CustomerState.OnFishing, c.GetComponent<Customer>().FSM.CurrentStateId));
            EngineLoop.Run(show.TakeAllTime - show.BoostTime - 6f);
            Find<TakeAllCustomer>();
            NoErrors();
        }

        [Fact]
        public void FishingBoostsAreTheReachedLevelsOnes()
        {
            Boot();
            var fishing = M<FishingModel>();
            // The exp equals the summed Exp of all levels below 10, so one fishing should leave
            // the level at exactly 10.
            fishing.FishingCurExp.Value = ConfigLoader.GetConfigsList<FishingLevelConfig>().Where(l => l.Level < 10).Sum(l => l.Exp);
            GameManager.Instance.Fishing(null);
            EngineLoop.Run(2f);
            Assert.Equal(10, fishing.GetBoostLimitUnlockLevel(out bool limitUnlocked));
            Assert.Equal(10, fishing.GetBoostBoardRatioUnlockLevel(out bool ratioUnlocked));
            Assert.True(limitUnlocked && ratioUnlocked);
            // The expected values come from the last FishingEffectConfig row whose LevelLimit is
            // at most 10.
            var reached = ConfigLoader.GetConfigsList<FishingEffectConfig>().Last(c => c.LevelLimit <= 10);
            Assert.Equal(reached.BoostTicketLimit, fishing.GetBoostTicketCost());
            Assert.Equal(reached.BoostBoardRatio, fishing.GetBoostBoardRatio());
            NoErrors();
        }

        [Fact]
        public void PlaytestWishlistRewardsGoOnceToWhatStartedThem()
        {
            // IsPlaytest is set in the beforeStart hook, so it is already on when the game starts.
            Boot(beforeStart: () => GameManager.Instance.IsPlaytest = true);
            var items = M<ItemModel>();
            var game = M<GameModel>();
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            Click(main, "frontBtn");
            var front = Find<FrontPanel>();
            void Select(int toggle, int id)
            {
                Get<List<ItemTypeToggle>>(front, "otherToggles")[toggle].GetComponent<Toggle>().isOn = true;
                Get<GameObject>(front, "otherGrid").GetComponentsInChildren<Item>().Single(c => c.Info?.ID == id).btn.onClick.Invoke();
            }

            // Choosing the notice board starts its reward; a plant chosen next is not the one rewarded.
            Select(6, 4252);
            // Selecting the board twice and then a plant checks that after 7 s only the item whose
            // selection started the reward is unlocked, and that its Score is added just once.
            Select(6, 4252);
            Select(4, 4005);
            int score = game.Score.Value;
            EngineLoop.Run(7f);
            Assert.True(items.IsItemUnlocked(4252));
            Assert.False(items.IsItemUnlocked(4005));
            Click(front, "closeBtn");
            Assert.Equal(score + ConfigLoader.GetConfig<ItemConfig>(4252).Score, game.Score.Value);

            // Theme 2's tile unlocks it once, and takes its price once, however often it is clicked.
            var themes = M<ThemeModel>();
            // With 20000 money and fishing level 5, two clicks on theme 2's tile must take its
            // UnlockMoney once and leave two unlocked themes.
            game.Money.Value = 20000;
            M<FishingModel>().FishingLevel.Value = 5;
            Click(main, "themeBtn");
            var panel = Find<ThemePanel>();
            EngineLoop.Step();
            var tile = Get<GameObject>(panel, "themeGrid").GetComponentsInChildren<Theme>().Single(t => t.ThemeConfig?.ID == 2);
            Click(tile, "wishListUnlock");
            Click(tile, "wishListUnlock");
            EngineLoop.Run(7f);
            Click(panel, "closeBtn");
            Assert.True(themes.IsThemeUnlocked(2));
            Assert.Equal(2, themes.GetUnlockedThemeCount());
            Assert.Equal(20000 - themes.ThemeConfigs[2].UnlockMoney, game.Money.Value);
            NoErrors();
        }
    }
}
