/*
 * Exercises restaurant jobs 1 to 7 through the booted scene. Boot loads Host.Scene on an empty
 * save folder, or on the kept folder for a second run. Models come from M, private fields from
 * Get, and player actions are button listeners or messages sent through EngineLoop. Local helpers
 * open MainPanel's shop panels, click item cards and pick category toggles, so the shop tests
 * follow the player's path. PlayerScore is the rule GameModel.Score is held to: the item total
 * plus the employee total.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>
    /// Restaurant jobs 1-7 as the program joins them: the first scene (Host.Scene) on
    /// GameArchitecture, its models and the game's own config tables.
    /// </summary>
    public class RestaurantTests : RestaurantScene
    {
        private static int PlayerScore()
        {
            // If items total 30 and employees total 12, for example, Score must be 42.
            return M<ItemModel>().GetTotalScore() + M<EmployeeModel>().GetTotalScore();
        }

        /// <summary>
        /// A new save gets its starter kit and score. Nothing happens for 61 seconds before the
        /// start button is pressed. Once started, customers come, fishing gains experience and the
        /// tip reaches CalculateTip.
        /// </summary>
        [Fact]
        public void Job1_NewSaveGetsStarterKitAndStartButtonStartsFishingAndTips()
        {
            Boot();
            var items = M<ItemModel>();
            var game = M<GameModel>();
            // Starter kit: two tables, one station, dish 1001 only, register 4001, and the
            // employees of types 4 and 5.
            Assert.Equal(2, items.UnlockTableCount.Value);
            Assert.Equal(1, items.UnlockOperationCount.Value);
            Assert.Equal(new[] { 1001 }, items.DishInfos.Values.Where(d => d.IsUnlocked).Select(d => d.ID));
            Assert.Equal(4001, items.GetUsingItemInfo(ItemType.CashRegister).ID);
            Assert.Equal(new[] { 4, 5 }, M<EmployeeModel>().EmployeeInfos.Values.Where(e => e.IsUnlocked).Select(e => e.Config.Type));
            // List.Find returns null when no theme is a DLC, and reading ID then throws.
            int dlc = ConfigLoader.GetConfigsList<ThemeConfig>().Find(x => x.IsDlc).ID;
            Assert.False(M<ThemeModel>().IsThemeUnlocked(dlc));
            Assert.Equal(1, M<ThemeModel>().UsingThemeId.Value);
            Assert.True(game.Score.Value > 0);
            Assert.Equal(PlayerScore(), game.Score.Value);
            // Of the eight tables, only indexes 0 and 1 are active.
            Assert.True(GameManager.Instance.TableCount == 8 && Enumerable.Range(0, 8).All(i =>
                Tables[i].activeSelf == i < 2));

            // Before the start button, 61 seconds bring neither tips nor customers.
            EngineLoop.Run(61f);
            Assert.Equal(0, game.Tip.Value);
            Assert.Empty(Customers.ActiveObjects);

            StartGame();
            Assert.False(UIManager.Instance.StartPanel.activeSelf);
            Assert.True(UIManager.Instance.TaskPanel.activeSelf);
            EngineLoop.Run(61f);
            Assert.NotEmpty(Customers.ActiveObjects);
            // Experience can be 0 after a level-up, so a level above 1 counts as progress too.
            Assert.True(M<FishingModel>().FishingCurExp.Value > 0 || M<FishingModel>().FishingLevel.Value > 1);
            Assert.True(game.Tip.Value > 0);
            Assert.Equal(items.CalculateTip(), game.Tip.Value);
            NoErrors();
        }

        /// <summary>
        /// Changes money, items, stars, fishing experience, theme, volumes, window settings and a
        /// UI position in the first run. After a quit and a second boot on the same folder, every
        /// value comes back, except the DLC theme, which falls back.
        /// </summary>
        [Fact]
        public void Job2_SecondBootReadsBackWhatTheFirstSaved()
        {
            Boot();
            var items = M<ItemModel>();
            var game = M<GameModel>();
            game.Money.Value = 5000;
            Assert.True(items.TryUnlockItem(items.FrontInfos[4005], out _, false));
            Assert.True(items.TryUpgradeItem(items.FrontInfos[4005]));
            Assert.True(items.TryUpgradeItem(items.TableInfos[2001], 1));
            M<FishingModel>().FishingCurExp.Value = 7;
            // UseTheme(3) switches to the DLC theme; the DLC table 2301 is then put on table 0 by
            // UnlockTable.
            M<ThemeModel>().UseTheme(3); // the DLC theme and its table, as a save made with the DLC
            items.UnlockTable(items.TableInfos[2301], 0);
            game.BgmVolume.Value = 0.25f;
            game.AudioVolume.Value = 0.5f;
            game.IsTopmost.Value = false;
            game.WindowPos.Value = 77;
            // Only the settings panel's position is moved; the main panel's position must stay
            // zero after the reload.
            GameManager.Instance.SetUIPos(EM_UIGroup.SettingPanel, new Vector2(12, -34));
            long money = game.Money.Value;
            int score = game.Score.Value;
            Assert.Equal(PlayerScore(), score);
            // Quit ends the first run before the folder is reused.
            EngineLoop.Quit();

            // ES3's static state is cleared so nothing cached in the first run carries over; the
            // values below must come from the save folder.
            TestEnv.ClearStatics(typeof(ES3));
            Boot(secondRun: true);
            items = M<ItemModel>();
            game = M<GameModel>();
            Assert.Equal(money, game.Money.Value);
            Assert.Equal(score, game.Score.Value);
            Assert.Equal(2, items.UnlockTableCount.Value);
            Assert.True(items.IsItemUnlocked(4005) && items.IsItemUsed(ItemType.Plant, 4005));
            Assert.Equal(1, items.FrontInfos[4005].Star);
            // The upgrade was made with table index 1, so table 1 has star 1 for item 2001 and
            // table 0 has none.
            Assert.Equal(1, items.GetTableStar(1, 2001));
            Assert.Equal(0, items.GetTableStar(0, 2001));
            Assert.Equal(7, M<FishingModel>().FishingCurExp.Value);
            // Without the DLC the next boot falls back to theme 1 and the table's own item.
            Assert.Equal(1, M<ThemeModel>().UsingThemeId.Value);
            Assert.True(items.IsTableItemUsed(0, 2001) && items.IsTableItemUnlocked(0, 2301));
            Assert.Equal(0.25f, game.BgmVolume.Value);
            // The saved sound volume is applied to the audio sources on load, not only stored.
            Assert.Equal(0.5f, AudioManager.Instance.audioSources[AudioType.ButtonClick].volume);
            Assert.False(Kirurobo.UniWindowController.current.isTopmost);
            Assert.Equal(77, game.WindowPos.Value);
            Assert.Equal(new Vector2(12, -34), GameManager.Instance.GetUIPos(EM_UIGroup.SettingPanel));
            Assert.Equal(Vector2.zero, GameManager.Instance.GetUIPos(EM_UIGroup.MainPanel));
            NoErrors();
        }

        /// <summary>
        /// Follows one customer from a cast: it takes a seat and orders the starter dish, the
        /// station cooks, and it pays Price times the ratio per dish. After it leaves, the trash is
        /// cleaned, seat and station are freed, and the customer leaves the pool.
        /// </summary>
        [Fact]
        public void Job3_SeatedCustomerOrdersIsCookedForEatsPaysAndLeaves()
        {
            Boot();
            // Seeding Unity's random number generator makes the visit repeat the same way on each
            // run.
            Random.InitState(5);
            var items = M<ItemModel>();
            var game = M<GameModel>();
            var paid = new List<int>();
            int last = game.DropMoney.Value;
            // Each DropMoney change is recorded as a difference; 0 to 20 to 40 records [20, 20].
            game.DropMoney.Register(v => { paid.Add(v - last); last = v; });
            // A price ratio of 2 doubles each payment.
            GameManager.Instance.DishPriceRatio = 2;

            // Fishing(null) brings the single customer asserted three seconds later.
            GameManager.Instance.Fishing(null);
            EngineLoop.Run(3f);
            var customer = Assert.Single(Customers.ActiveObjects).GetComponent<Customer>();
            var seat = customer.TargetSeat.GetComponent<TableSeat>();
            Assert.True(seat.IsTaken);
            Assert.Same(customer, seat.Customer);
            Assert.Equal(Customer.CustomerState.OnTable, customer.FSM.CurrentStateId);
            var trash = Get<Transform>(seat.Table, "trashParent");
            var station = Stations[0].GetComponent<Operation>();
            bool cooked = false;
            // Up to 5400 frames are stepped while the customer is seated; cooked records whether
            // the station was ever busy in that time.
            for (int i = 0; i < 60 * 90 && customer.TargetSeat != null; i++)
            {
                EngineLoop.Step();
                cooked |= station.IsTaken;
            }
            Assert.Null(customer.TargetSeat);
            // Leaving lets the fisherman fish (CustomerManager.CanFishing); this test follows one visit.
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
            // The fisherman is stopped in the unnumbered line above so that no second customer
            // joins this visit.
            var dish = customer.CustomerInfo.OrderItemInfo;
            Assert.Equal(1001, dish.ID); // the one dish of the starter kit
            Assert.True(cooked);
            int count = items.GetMadeDishCount(dish.ID);
            Assert.True(count >= 1);
            // Every payment is dish.Price × 2, once per dish eaten; with a price of 10 and two
            // dishes, the list is [20, 20].
            Assert.Equal(Enumerable.Repeat(dish.Price * 2, count), paid);
            // Trash child "1" holds the eaten dish's config.
            Assert.Same(dish.ItemConfig, trash.Find("1").GetComponent<DishTrash>().Config);
            // After ten seconds the table is cleaned, its trash is hidden, and the seat and the
            // station are free.
            EngineLoop.Run(10f);
            Assert.False(seat.IsTaken, "the seat is freed once the table is cleaned");
            Assert.False(seat.Table.IsCleaning);
            Assert.All(Enumerable.Range(0, trash.childCount), c => Assert.False(trash.GetChild(c).gameObject.activeSelf));
            Assert.False(station.IsTaken);
            // Within 120 more seconds the customer has left the pool.
            EngineLoop.Run(120f);
            Assert.Empty(Customers.ActiveObjects);
            NoErrors();
        }

        /// <summary>
        /// With every seat of every table taken, a cast's customer waits in line. It is still there
        /// five seconds before its WaitTime ends and gone after it.
        /// </summary>
        [Fact]
        public void Job3_QueuedCustomerLeavesTheLineAfterItsWaitTime()
        {
            Boot();
            foreach (GameObject table in Tables)
            {
                // Seats are marked taken directly, so the customer cannot be seated.
                table.GetComponent<Table>().seats.ForEach(seat => seat.IsTaken = true);
            }
            var line = Get<List<Customer>>(CustomerManager.Instance, "_waitCustomers");

            GameManager.Instance.Fishing(null);
            EngineLoop.Run(3f);
            // Fishing is stopped so that only one customer joins the line.
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
            var customer = Assert.Single(line);
            Assert.Equal(Customer.CustomerState.Waiting, customer.FSM.CurrentStateId);
            EngineLoop.Run(customer.CustomerInfo.WaitTime - 5f);
            Assert.Contains(customer, line);

            EngineLoop.Run(5f);
            Assert.Empty(line);
            NoErrors();
        }

        /// <summary>
        /// Two queued customers both get seats when one seat is freed on each of the two unlocked
        /// tables, so the line feeds every table and not only the first.
        /// </summary>
        [Fact]
        public void Job3_FreedSeatsOfEveryTableGoToTheLine()
        {
            Boot();
            var tables = Tables.Select(t => t.GetComponent<Table>()).Where(t => t.IsUnlock).ToList();
            Assert.Equal(2, tables.Count);
            tables.ForEach(table => table.seats.ForEach(seat => seat.IsTaken = true));
            var line = Get<List<Customer>>(CustomerManager.Instance, "_waitCustomers");
            GameManager.Instance.Fishing(null);
            GameManager.Instance.Fishing(null);
            EngineLoop.Run(3f);
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
            Assert.Equal(2, line.Count);

            tables.ForEach(table => table.seats[0].IsTaken = false);
            // WaitCustomerToTable is called directly instead of waiting for a frame to do it.
            CustomerManager.Instance.WaitCustomerToTable();

            Assert.Empty(line);
            Assert.All(tables, table => Assert.True(table.seats[0].IsTaken));
        }

        /// <summary>
        /// Need(from, to) sums Exp over levels from to to − 1. The values set here show a cast
        /// adding 2 experience: Need(1, 2) − 1 plus 2 leaves level 2 with 1. At level 10 a cast
        /// adds nothing until BreakLevel pays 1000 and lifts the cap. A super cast spends its
        /// tickets and brings BoostCustomerCount more customers.
        /// </summary>
        [Fact]
        public void Job4_CastsAddExperienceBringCustomersAndLevelUpToTheCap()
        {
            Boot();
            var fishing = M<FishingModel>();
            var levels = ConfigLoader.GetConfigsList<FishingLevelConfig>();
            int Need(int from, int to) => levels.Where(l => l.Level >= from && l.Level < to).Sum(l => l.Exp);
            void Cast()
            {
                GameManager.Instance.Fishing(null);
                EngineLoop.Run(2f);
            }

            // One below level 2's requirement; the cast crosses it and keeps the 1 left over.
            fishing.FishingCurExp.Value = Need(1, 2) - 1;
            Cast();
            Assert.Equal(2, fishing.FishingLevel.Value);
            Assert.Equal(1, fishing.FishingCurExp.Value);
            var customer = Assert.Single(Customers.ActiveObjects).GetComponent<Customer>();
            Assert.NotNull(customer.TargetSeat);

            // Need(2, 10) + 48 plus the cast's 2 reaches level 10 with 50 left over.
            fishing.FishingCurExp.Value = Need(2, 10) + 48;
            Cast();
            Assert.Equal(10, fishing.FishingLevel.Value);
            Assert.Equal(50, fishing.FishingCurExp.Value);
            // Capped at level 10, the cast adds no experience even above the requirement, but it
            // still brings a customer: three casts give three customers.
            fishing.FishingCurExp.Value = Need(10, 11) + 5;
            Cast();
            Assert.Equal(10, fishing.FishingLevel.Value); // capped until the cap is broken
            Assert.Equal(Need(10, 11) + 5, fishing.FishingCurExp.Value);
            Assert.Equal(3, Customers.ActiveObjects.Count);

            // BreakLevel takes 1500 down to 500. It moves to level 11 and keeps the 5 above
            // Need(10, 11).
            M<GameModel>().Money.Value = 1500;
            Assert.True(fishing.BreakLevel(false));
            Assert.Equal(11, fishing.FishingLevel.Value);
            Assert.Equal(5, fishing.FishingCurExp.Value);
            Assert.Equal(500, M<GameModel>().Money.Value);

            fishing.BoostTicket.Value = fishing.GetBoostTicketCost();
            // StartCoroutine runs SuperFishing up to its first yield at once, so the tickets are
            // already spent on the next line.
            GameManager.Instance.StartCoroutine(fishing.SuperFishing());
            Assert.Equal(0, fishing.BoostTicket.Value);
            Cast();
            // The customer count is the earlier 3 plus the first effect config's
            // BoostCustomerCount, and SuperCount is back to 0.
            Assert.Equal(3 + ConfigLoader.GetConfigsList<FishingEffectConfig>()[0].BoostCustomerCount, Customers.ActiveObjects.Count);
            Assert.Equal(0, fishing.SuperCount);

            // Once started, a click on the fisherman opens the fishing panel on the chosen dish's name.
            StartGame();
            // Once started, a mouse-up on the fisherman opens the fishing panel with the selected
            // dish's localized name.
            EngineLoop.SendMessage(GameManager.Instance.fisherMan, "OnMouseUp");
            var panel = Panel<FishingPanel>(UIManager.Instance.FishingPanel);
            Assert.True(panel.gameObject.activeSelf);
            ItemConfig dish = ConfigLoader.GetConfig<ItemConfig>(panel.SelectItemId);
            Assert.Equal(LocalizationManager.Instance.Get(dish.Name), Get<TextMeshProUGUI>(panel, "dishName").text);
            NoErrors();
        }

        /// <summary>
        /// Reads the tip label's text field from TipsManager; the shop tests compare it to the
        /// refusal messages.
        /// </summary>
        private static TextMeshProUGUI Tip => Get<TextMeshProUGUI>(TipsManager.instance, "tipText");

        /// <summary>Opens the panel with MainPanel's button.</summary>
        private static T Open<T>(string button) where T : Object
        {
            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), button);
            // Find<T> requires exactly one object with the panel type in the scene; Single throws
            // otherwise.
            return Find<T>();
        }

        /// <summary>Clicks the card of the item in the panel's grid.</summary>
        private static Item Card(Component panel, string grid, int id)
        {
            // Empty cards have no Info and are skipped through Info?; exactly one card must hold
            // the id.
            var card = Get<GameObject>(panel, grid).GetComponentsInChildren<Item>().Single(c => c.Info?.ID == id);
            card.btn.onClick.Invoke();
            return card;
        }

        private static void Choose<T>(Component panel, string toggles, int index) where T : Component
        {
            // Setting isOn fires the toggle's callback, which switches the panel to that category.
            Get<List<T>>(panel, toggles)[index].GetComponent<Toggle>().isOn = true;
        }

        /// <summary>
        /// With too little money, a notice board is refused with tip 6011 and the money is
        /// untouched. Tables, seats, a station item and a plant are then bought, upgraded and
        /// equipped through their panels, and the score stays equal to PlayerScore.
        /// </summary>
        [Fact]
        public void Job5_ShopPanelsBuyUpgradeAndEquipAndRefuseWithoutMoney()
        {
            Boot();
            var items = M<ItemModel>();
            var game = M<GameModel>();
            game.Money.Value = 1000;
            // Buys the item of the grid in its panel, upgrades it and equips the slot's first item
            // (or itself) in the slot, the money and score moving by the config's price, score, star
            // cost and rating.
            void BuyUpgradeAndEquip(Component panel, string grid, int id, int equip)
            {
                // With UnlockMoney 200, Score 5, a star-1 Cost of 100 and UpRating 3, for example,
                // money drops by 200 and then 300 in all, and score rises by 5 and then 8.
                var info = Card(panel, grid, id).Info;
                long money = game.Money.Value;
                int score = game.Score.Value;
                Click(panel, "unlockBtn");
                Assert.Equal(money - info.ItemConfig.UnlockMoney, game.Money.Value);
                Assert.Equal(score + info.ItemConfig.Score, game.Score.Value);
                var star = info.StarEffectConfigs.Find(c => c.Star == 1);
                Click(panel, "upgradeBtn");
                Assert.Equal(money - info.ItemConfig.UnlockMoney - star.Cost, game.Money.Value);
                Assert.Equal(score + info.ItemConfig.Score + star.UpRating, game.Score.Value);
                // The usingBtn clicked is the equip card's own; afterwards only that card shows
                // the using icon, so the bought card shows it only when it is the one equipped.
                Click(Card(panel, grid, equip), "usingBtn");
                Assert.True(Get<GameObject>(Card(panel, grid, equip), "usingIcon").activeSelf);
                Assert.Equal(equip == id, Get<GameObject>(Card(panel, grid, id), "usingIcon").activeSelf);
            }

            var front = Open<FrontPanel>("frontBtn");
            Choose<ItemTypeToggle>(front, "otherToggles", 6); // notice boards
            // The card is chosen first so that unlockBtn acts on board 4252.
            Card(front, "otherGrid", 4252);
            Click(front, "unlockBtn");
            Assert.Equal(LocalizationManager.Instance.Get(6011), Tip.text);
            Assert.False(items.IsItemUnlocked(4252));
            Assert.Equal(1000, game.Money.Value);

            // Ten thousand is enough for the purchases that follow.
            game.Money.Value = 10000;
            var restaurant = Open<RestaurantPanel>("restaurantBtn");
            // Toggle index 1 picks table 1, which the item checks then address by index 1.
            Choose<Toggle>(restaurant, "tableToggles", 1);
            BuyUpgradeAndEquip(restaurant, "itemGrid", 2002, 2001);
            Assert.True(items.IsTableItemUsed(1, 2001) && items.IsTableItemUnlocked(1, 2002) && items.GetTableStar(1, 2002) == 1);
            Choose<Toggle>(restaurant, "otherToggles", 1);
            BuyUpgradeAndEquip(restaurant, "otherGrid", 2012, 2011);
            Assert.True(items.IsSeatItemUnlocked(1, 2012) && items.GetSeatStar(1, 2012) == 1);
            var kitchen = Open<KitchenPanel>("kitchenBtn");
            BuyUpgradeAndEquip(kitchen, "itemGrid", 3002, 3001);
            Assert.True(items.IsOperationItemUsed(0, 3001) && items.GetOperationStar(0, 3002) == 1);
            front = Open<FrontPanel>("frontBtn");
            Choose<ItemTypeToggle>(front, "otherToggles", 4); // plants
            BuyUpgradeAndEquip(front, "otherGrid", 4005, 4005);
            // The equipped plant stands in the restaurant under its name.
            var plant = GameManager.Instance.placeables[ItemType.Plant];
            // The equipped plant's placeable is active and shows the plant's localized name.
            Assert.True(plant.activeSelf);
            Assert.Equal(LocalizationManager.Instance.Get(ConfigLoader.GetConfig<ItemConfig>(4005).Name), Get<TextMeshProUGUI>(plant.GetComponent<PlaceableItem>(), "itemName").text);
            Assert.Equal(PlayerScore(), game.Score.Value);
            NoErrors();
        }

        /// <summary>
        /// An employee costing one more than the money is refused with tip 6011 and not placed.
        /// With UnlockMoney plus UpgradeCost, it is hired and placed, leaving exactly UpgradeCost.
        /// The upgrade brings the money to 0, and a second upgrade without money is refused at star
        /// 1.
        /// </summary>
        [Fact]
        public void Job6_EmployeePanelHiresAndUpgrades()
        {
            Boot();
            var game = M<GameModel>();
            var panel = Open<EmployeePanel>("employeeBtn");
            var card = Get<GameObject>(panel, "employeeGrid").GetComponentsInChildren<EmployeeShow>()
                .Single(e => e.Info?.Config.Type == (int)EmployeeType.Boost);
            var boost = card.Info;
            // The boost employee's parent has no child until the hire succeeds.
            var place = GameManager.Instance.employeParents[EmployeeType.Boost].transform;
            game.Money.Value = boost.Config.UnlockMoney - 1;
            Click(card, "btn");
            Assert.True(Get<GameObject>(panel, "unlockInfo").activeSelf);
            Click(panel, "unlockBtn");
            Assert.Equal(LocalizationManager.Instance.Get(6011), Tip.text);
            Assert.False(boost.IsUnlocked);
            Assert.Equal(0, place.childCount);

            game.Money.Value = boost.Config.UnlockMoney + boost.UpgradeCost;
            int score = game.Score.Value;
            Click(panel, "unlockBtn");
            Assert.True(boost.IsUnlocked && Get<GameObject>(panel, "upgradeInfo").activeSelf);
            Assert.Equal(boost.UpgradeCost.ToString(), Get<TextMeshProUGUI>(panel, "upgradeCost").text);
            // After the hire, the money left is exactly UpgradeCost, which is also the text of the
            // cost label.
            Assert.Equal(boost.UpgradeCost, game.Money.Value);
            Assert.Equal(score + boost.Config.Score, game.Score.Value);
            Assert.Same(boost, place.GetChild(0).GetComponent<Employee>().Info);

            Click(panel, "upgradeBtn");
            Assert.Equal(1, boost.Star);
            Assert.Equal(0, game.Money.Value);
            Assert.Equal(score + boost.Config.Score + boost.CurStarEffectConfig.UpRating, game.Score.Value);
            // The first level's name turns black and its description shows the star's rating bonus
            // once star 1 is reached.
            Assert.Equal(Color.black, Get<List<TextMeshProUGUI>>(panel, "levelNames")[0].color);
            Assert.Equal("Rating +" + boost.CurStarEffectConfig.UpRating, Get<List<TextMeshProUGUI>>(panel, "levelDescribes")[0].text);
            // The tip is emptied so the text checked next comes from this refused click alone.
            Tip.text = "";
            Click(panel, "upgradeBtn");
            Assert.Equal(LocalizationManager.Instance.Get(6011), Tip.text);
            Assert.Equal(1, boost.Star);
            NoErrors();
        }

        /// <summary>
        /// A hired cook speeds up every station by Attr1 percent once its effect Time has passed,
        /// and a dish then cooks within the sped-up time. Attr2 tables carry the cleaner's clean
        /// speed-up of Attr1.
        /// </summary>
        [Fact]
        public void Job6_EmployeesApplyTheirStarEffect()
        {
            Boot();
            var employees = M<EmployeeModel>();
            var cook = employees.EmployeeInfos.Values.First(e => e.Config.Type == (int)EmployeeType.Cook);
            M<GameModel>().Money.Value = cook.Config.UnlockMoney;
            Assert.True(employees.TryUnlockEmployee(cook, false, out _));
            var stations = Stations.Select(o => o.GetComponent<Operation>()).ToList();
            // One second before the effect Time, no station is sped up; two seconds later, all
            // are.
            EngineLoop.Run(cook.EffectConfig.Time - 1f);
            Assert.All(stations, station => Assert.Equal(0f, Get<float>(station, "_speedUpPercent")));

            EngineLoop.Run(2f);

            Assert.All(stations, station => Assert.Equal(cook.EffectConfig.Attr1, Get<float>(station, "_speedUpPercent")));
            var items = M<ItemModel>();
            var dish = items.DishInfos[1001];
            int made = items.GetMadeDishCount(dish.ID);
            float start = Time.time;
            GameManager.Instance.StartCoroutine(GameManager.Instance.CookDish(dish, stations[0].gameObject, 1));
            while (items.GetMadeDishCount(dish.ID) == made)
            {
                EngineLoop.Step();
            }
            // Normal time is MakeTime × (1 − station percent / 100); with MakeTime 10 and a
            // station percent of 20, that is 8. A cook Attr1 of 25 then allows 6 seconds plus 0.05
            // of frame slack.
            float normal = dish.MakeTime * (1f - items.UnlockOperationInfos[0].GetMakeEffectPercent(dish.ID) / 100f);
            Assert.InRange(Time.time - start, 0f, normal * (1f - cook.EffectConfig.Attr1 / 100f) + 0.05f);
            var cleaner = employees.EmployeeInfos.Values.First(e => e.Config.Type == (int)EmployeeType.Cleaner);
            // Counts the tables whose clean speed-up equals the cleaner's Attr1; that count must
            // be Attr2.
            var speededUp = Tables
                .Count(table => Get<int>(table.GetComponent<Table>(), "_speedUpCleanPercent") == cleaner.EffectConfig.Attr1);
            Assert.Equal(cleaner.EffectConfig.Attr2, speededUp);
            NoErrors();
        }

        /// <summary>
        /// Theme 2 shows its progress and effect texts. Its unlock is refused with tip 6015 until
        /// fishing level 5, then costs UnlockMoney, and using it changes the roof sprite. The
        /// hidden dish 1003 is revealed and bought for 800 in the recipe book, and with plant 4005
        /// it completes theme 1's item bonus.
        /// </summary>
        [Fact]
        public void Job7_ThemePanelBuysAndUsesAThemeTheRecipeBookUnlocksAHiddenDish()
        {
            Boot();
            var roof = Find<Roof>().GetComponent<SpriteRenderer>();
            var themes = M<ThemeModel>();
            var game = M<GameModel>();
            var panel = Open<ThemePanel>("themeBtn");
            EngineLoop.Step();
            // Texts reads one label from each row of a list field on the theme panel, in row
            // order.
            List<string> Texts<T>(string list, string text) => Get<List<T>>(panel, list).Select(row => Get<TextMeshProUGUI>(row, text).text).ToList();
            // Tile clicks the theme grid tile whose config id matches; Single throws if there is
            // none or more than one.
            void Tile(int id) => Click(Get<GameObject>(panel, "themeGrid").GetComponentsInChildren<Theme>().Single(t => t.ThemeConfig?.ID == id), "btn");
            // The roof sprite's name ends with the id of the theme in use.
            Assert.EndsWith("1", roof.sprite.name);

            Tile(2);
            Assert.Equal(new[] { "0/1", "0/2", "0/1", "0/1" }, Texts<ThemeProgress>("progressList", "progressText"));
            var theme2 = themes.ThemeConfigs[2];
            Assert.Equal(new[] { "Extra customers +" + theme2.BoostCount, "Ticket chance +" + theme2.BoostTicketRatio + "%", "Board bonus +" + theme2.BoostBoardRatio + "%" },
                Texts<ThemeEffect>("effects", "nameTxt").Take(3));
            game.Money.Value = 6000;
            Click(panel, "unlockBtn");
            // With money but fishing level below 5, the unlock is refused with tip 6015; at level
            // 5 it succeeds.
            Assert.Equal(LocalizationManager.Instance.Get(6015), Tip.text);
            M<FishingModel>().FishingLevel.Value = 5;
            Click(panel, "unlockBtn");
            Assert.True(themes.IsThemeUnlocked(2));
            Assert.Equal(6000 - theme2.UnlockMoney, game.Money.Value);
            Click(panel, "useBtn");
            Assert.True(themes.IsThemeUsing(2) && Get<GameObject>(panel, "usingGo").activeSelf);
            Assert.EndsWith("2", roof.sprite.name);

            // The hidden dish shows its progress; once shown it is bought in the recipe book, and
            // with a front item it completes theme 1's bonus.
            var book = Open<DishPanel>("recipeBtn");
            Card(book, "itemGrid", 1003);
            Assert.True(Get<GameObject>(book, "hideInfo").activeSelf);
            // Each hidden dish progress row shows current over target; here the current values
            // already meet or pass each target.
            Assert.Equal(new[] { "4/2", "4/1", "5/1" }, Get<List<HideDishProgress>>(book, "progressList").Select(row => Get<TextMeshProUGUI>(row, "progressText").text));
            Click(book, "hideUnlockBtn");
            Assert.True(Get<GameObject>(book, "unlockInfo").activeSelf);
            game.Money.Value = 1100;
            Click(book, "unlockBtn");
            Assert.True(M<ItemModel>().IsItemUnlocked(1003));
            // 1100 − 300 shows the dish cost 800.
            Assert.Equal(300, game.Money.Value);
            var front = Open<FrontPanel>("frontBtn");
            Choose<ItemTypeToggle>(front, "otherToggles", 4); // plants
            Card(front, "otherGrid", 4005);
            Click(front, "unlockBtn");
            Assert.True(themes.IsThemeItemEffectUnlocked(1));
            panel = Open<ThemePanel>("themeBtn");
            Tile(1);
            var effects = Get<List<ThemeEffect>>(panel, "effects");
            // Both of theme 1's first effects show their check mark once the dish and the plant
            // are in place.
            Assert.All(effects.Take(2), effect => Assert.True(Get<GameObject>(effect, "check").activeSelf));
            Assert.False(effects[2].gameObject.activeSelf); // theme 2's third effect is not left showing
            NoErrors();
        }
    }
}
