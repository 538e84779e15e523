using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.TestEnv;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Faults seen in play (issue 18): the music track and the employee stars a start reads back,
    /// the task text on a language change, the mailbox at time 0 and the customers' visits.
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
            game.Money.Value = boost.Config.UnlockMoney + boost.UpgradeCost;
            Assert.True(employees.TryUnlockEmployee(boost, false, out _));
            Assert.True(employees.TryUpgradeEmployee(boost, out _));
            int last = AudioManager.Instance.GetBGMCount();
            CrossFadeMusic.Instance.LoadBGM(last);
            int score = game.Score.Value;
            EngineLoop.Quit();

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
            Assert.Equal(SystemLanguage.ChineseTraditional, LocalizationManager.Instance.GetLanguage());
            Assert.Equal(LocalizationManager.Instance.Get(describe) + "(0/1)", text.text);

            var fishing = M<FishingModel>();
            int tickets = fishing.BoostTicket.Value;
            M<GameModel>().ADTime.Value = DateTime.Now.Ticks / 10000000;
            EngineLoop.SendMessage(PostMail.Instance.gameObject, "OnMouseDown");
            Click(Panel<ADPanel1>(UIManager.Instance.ADPanel), "btnReward");
            Assert.Equal(tickets + (int)ConfigLoader.GetConfig<ConstConfig>(31).Value, fishing.BoostTicket.Value);
            Assert.Equal(LocalizationManager.Instance.Get(describe) + "(1/1)", text.text);
            NoErrors();
        }

        [Fact]
        public void LineMovingUpRestartsTheWaitOnceAndAFreedStationIsNoTap()
        {
            Boot();
            var seats = Tables.Select(t => t.GetComponent<Table>()).Where(t => t.IsUnlock).SelectMany(t => t.seats).ToList();
            seats.ForEach(seat => seat.IsTaken = true);
            var line = Get<List<Customer>>(CustomerManager.Instance, "_waitCustomers");
            for (int i = 0; i < 3; i++) GameManager.Instance.Fishing(null);
            EngineLoop.Run(3f);
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
            var third = line[2];
            float wait = third.CustomerInfo.WaitTime;
            EngineLoop.Run(wait / 2);

            // Two seats free: two sit down (one cooks, one waits for the station) and the third moves up.
            seats[0].IsTaken = seats[1].IsTaken = false;
            CustomerManager.Instance.WaitCustomerToTable();
            EngineLoop.Run(wait / 2 + 3f);
            Assert.Contains(third, line);
            EngineLoop.Run(wait / 2);
            Assert.DoesNotContain(third, line);
            Assert.False(M<TaskModel>().IsTaskComplete(TaskType.SkipCook, out _));
            NoErrors();
        }

        [Fact]
        public void SpecialCustomersComeAndBroughtCustomersWalkIn()
        {
            Boot();
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            for (int i = 0; i < (int)ConfigLoader.GetConfig<ConstConfig>(1).Value; i++) Click(main, "publicizeBtn");
            var publicized = Assert.Single(Customers.ActiveObjects).GetComponent<Customer>();
            EngineLoop.Run(5f);
            Assert.Equal(Customer.CustomerState.OnTable, publicized.FSM.CurrentStateId);

            var show = M<CustomerModel>().CustomerShowConfig;
            EngineLoop.Run(show.RichTime - 4f);
            Assert.Single(Object.FindObjectsOfType<RichCustomer>());
            EngineLoop.Run(show.BoostTime - show.RichTime + 6f);
            Find<BoostCustomer>();
            Assert.NotEmpty(Customers.ActiveObjects);
            Assert.All(Customers.ActiveObjects, c => Assert.NotEqual(Customer.CustomerState.OnFishing, c.GetComponent<Customer>().FSM.CurrentStateId));
            EngineLoop.Run(show.TakeAllTime - show.BoostTime - 6f);
            Find<TakeAllCustomer>();
            NoErrors();
        }
    }
}
