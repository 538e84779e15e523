/*
 * Drives restaurant jobs 8 to 15 through the booted scene rather than through isolated classes.
 * Each test calls Boot to reset the environment and load Host.Scene. It then reads state from the
 * GameArchitecture models through M, reaches private fields by name with Get, runs button
 * listeners with Click or sends mouse messages through EngineLoop, and advances game time with
 * EngineLoop.Run or Step. Tests that boot a second time keep the save folder, so what the first
 * run stored is read back. Each test calls NoErrors, which fails on any error or exception the
 * game logged since the test began.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kirurobo;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// Restaurant jobs 8-15 as the program joins them: the first scene (Host.Scene) on
    /// GameArchitecture, its models and the game's own tables; clicks go through the buttons and
    /// the scene clickables as the player's would.
    /// </summary>
    public class RestaurantMoreTests : RestaurantScene
    {
        /// <summary>
        /// Follows the task chain from a new save. Task 1 cannot be claimed until TaskProgress
        /// records the mailbox click. Claiming it pays 100 and moves CurTaskSort to 2. Claiming
        /// task 2 then brings the money to 300 and unlocks the Dish feature.
        /// </summary>
        [Fact]
        public void Job8_TaskProgressClaimPaysAndUnlocksFeature()
        {
            Boot();
            var tasks = M<TaskModel>();
            var game = M<GameModel>();
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            Assert.Equal(1, tasks.CurTaskSort.Value);
            // The task panel is switched on before its components are read; the describe text then
            // ends with the task's progress as (done/target).
            UIManager.Instance.TaskPanel.SetActive(true);
            var panel = Panel<TaskPanel>(UIManager.Instance.TaskPanel);
            Assert.Equal("Open the mailbox.(0/1)", Get<TextMeshProUGUI>(panel, "describeText").text);
            Assert.False(Get<Button>(panel, "getBtn").interactable);
            // Click invokes onClick directly, so it runs even though the button is not
            // interactable; the checks after it show that the claim logic itself refuses an
            // unfinished task, leaving the sort at 1 and the money at 0.
            Click(panel, "getBtn");
            Assert.Equal(1, tasks.CurTaskSort.Value);
            Assert.Equal(0L, game.Money.Value);

            // One ClickMail step fills task 1's target of 1, which makes the claim button
            // interactable and changes the text to (1/1).
            tasks.TaskProgress(TaskType.ClickMail, 1);
            Assert.True(Get<Button>(panel, "getBtn").interactable);
            Assert.Equal("Open the mailbox.(1/1)", Get<TextMeshProUGUI>(panel, "describeText").text);
            Click(panel, "getBtn");
            Assert.Equal(100L, game.Money.Value);
            Assert.Equal(2, tasks.CurTaskSort.Value);
            // The reward panel shows the 100 just paid, as a string.
            Assert.Equal("100", Get<RewardPanel>(panel, "rewardPanel").rewardGoldCountText.text);
            // Task 2 starts with no progress, so the claim button goes back to non-interactable
            // right after the claim.
            Assert.False(Get<Button>(panel, "getBtn").interactable);

            // Task 2 (skip a cook) unlocks the recipe book: its lock overlay goes once claimed.
            Assert.True(Get<Button>(main, "recipeLockBtn").gameObject.activeSelf);
            // Before task 2 is claimed, the Dish feature is still locked.
            Assert.False(tasks.IsFeatureUnlock(UnlockFeatureType.Dish));
            tasks.TaskProgress(TaskType.SkipCook, 1);
            Click(panel, "getBtn");
            // 300 is the 100 from task 1 plus 200 from task 2.
            Assert.Equal(300L, game.Money.Value);
            Assert.True(tasks.IsFeatureUnlock(UnlockFeatureType.Dish));
            Assert.False(Get<Button>(main, "recipeLockBtn").gameObject.activeSelf);
            // Only the recipe lock goes; the theme lock overlay is still shown.
            Assert.True(Get<Button>(main, "themeLockBtn").gameObject.activeSelf);
            // The describe text now belongs to task 3 and is only checked for being non-empty.
            Assert.False(string.IsNullOrEmpty(Get<TextMeshProUGUI>(panel, "describeText").text));
            NoErrors();
        }

        /// <summary>
        /// Achievements follow the game's own calls. Plant 4005 fails to unlock at zero money with
        /// MoneyNotEnough and sets nothing, then unlocks once the money equals its UnlockMoney. A
        /// fishing level of 10 set in the first run is only rewarded after the second Boot.
        /// </summary>
        [Fact]
        public void Job9_ReachedStatSetsSteamAchievement()
        {
            // Both achievements are cleared first so that the False checks below start from a
            // known state.
            SteamUserStats.ClearAchievement("ACH_UNLOCKPLANT");
            SteamUserStats.ClearAchievement("ACH_FISHINGLEVEL");
            Boot();
            EngineLoop.Run(0.5f);
            var items = M<ItemModel>();
            // The plant is looked up across both front collections; First throws if neither holds
            // id 4005.
            ItemInfo plant = items.FrontInfos.Values.Concat(items.FrontOtherInfos.Values).First(x => x.ID == 4005);
            Assert.False(items.TryUnlockItem(plant, out FailTip tip, false));
            Assert.Equal(FailTip.MoneyNotEnough, tip);
            SteamUserStats.GetAchievement("ACH_UNLOCKPLANT", out bool achieved);
            Assert.False(achieved);
            // Money is set to exactly the unlock price, which shows that an equal amount is
            // enough.
            M<GameModel>().Money.Value = plant.ItemConfig.UnlockMoney;
            Assert.True(items.TryUnlockItem(plant, out tip, false));
            SteamUserStats.GetAchievement("ACH_UNLOCKPLANT", out achieved);
            Assert.True(achieved);

            // A saved fishing level of 10 grants its achievement at the next start.
            SteamUserStats.GetAchievement("ACH_FISHINGLEVEL", out achieved);
            Assert.False(achieved);
            // The level is set in the running first session; the second Boot keeps the save
            // folder, and a second of frames after it is enough for the achievement to appear.
            M<FishingModel>().FishingLevel.Value = 10;
            Boot(secondRun: true);
            EngineLoop.Run(1f);
            SteamUserStats.GetAchievement("ACH_FISHINGLEVEL", out achieved);
            Assert.True(achieved);
            NoErrors();
        }

        /// <summary>
        /// Covers the ways coins reach the money: a dropped coin collected by mouse-over, the
        /// counter bell, the tip jar up to its cap, publicize clicks that bring a customer, and a
        /// boost customer that brings more customers until it leaves.
        /// </summary>
        [Fact]
        public void Job10_CoinsTipJarBellPublicizeAndBoostCustomer()
        {
            Boot();
            var register = Find<CashRegister>();
            var game = M<GameModel>();
            var gm = GameManager.Instance;

            // A paid coin drops, can be taken once it lands, and goes to the money.
            var spot = new GameObject("Spot");
            // ShowMoney raises DropMoney by the amount and spawns exactly one coin, which cannot
            // be collected while it is still falling.
            gm.ShowMoney(50, spot.transform);
            Assert.Equal(50, game.DropMoney.Value);
            var coin = gm.GetDropMoneys().Single();
            Assert.False(coin.GetComponent<DropMoney>().CanClick);
            // Three seconds are enough for the coin to land and become clickable.
            EngineLoop.Run(3f);
            Assert.True(coin.GetComponent<DropMoney>().CanClick);
            // The coin is collected on mouse-over, not on a click: 50 moves into Money and
            // DropMoney drops back to 0.
            EngineLoop.SendMessage(coin, "OnMouseOver");
            Assert.Equal(50L, game.Money.Value);
            Assert.Equal(0, game.DropMoney.Value);
            // A little over a second later the collected coin is gone from the drop list.
            EngineLoop.Run(1.1f);
            Assert.Empty(gm.GetDropMoneys());

            // The counter bell drops one coin.
            EngineLoop.SendMessage(Find<PickUpCounterBell>().gameObject, "OnMouseDown");
            // The bell coin is left uncollected, so it does not add to the money checked after the
            // tip jar.
            Assert.Equal(1, game.DropMoney.Value);
            Assert.Single(gm.GetDropMoneys());

            // The tip jar fills up to its cap and pays into the money when clicked.
            int max = M<ItemModel>().CalculateMaxTip();
            // The loop stops at the cap or after 1000 calls, so a jar that never fills ends in a
            // failed equality check rather than a hang.
            Assert.True(max > 0);
            for (int i = 0; i < 1000 && game.Tip.Value < max; i++) game.GetTip();
            int tip = game.Tip.Value;
            // One more GetTip at the cap must not change the value.
            game.GetTip();
            Assert.Equal(tip, game.Tip.Value);
            Assert.Equal(tip.ToString(), Get<TextMeshProUGUI>(register, "tipText").text);
            Click(register, "tipBtn");
            // The money is the 50 from the first coin plus the whole tip; emptying the jar resets
            // both the value and its text to 0.
            Assert.Equal(50L + tip, game.Money.Value);
            Assert.Equal(0, game.Tip.Value);
            Assert.Equal("0", Get<TextMeshProUGUI>(register, "tipText").text);

            // Publicize: every ConstConfig 1 clicks bring one customer.
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            // With a required count of 5, for example, four clicks leave the fill at 0.8 and no
            // customer; the fifth spawns one, resets the fill to 0 and hides the progress bar.
            int need = (int)ConfigLoader.GetConfig<ConstConfig>(1).Value;
            for (int i = 1; i < need; i++) Click(main, "publicizeBtn");
            // The fill is compared to three decimal places, because the fraction is a float.
            Assert.Equal((need - 1f) / need, Get<Image>(main, "publicizeProgressFill").fillAmount, 3);
            Assert.Empty(Customers.ActiveObjects);
            Click(main, "publicizeBtn");
            Assert.Single(Customers.ActiveObjects);
            Assert.Equal(0f, Get<Image>(main, "publicizeProgressFill").fillAmount);
            Assert.False(Get<GameObject>(main, "publicizeProgress").activeSelf);

            // A boost customer brings Attr2 customers each Attr1 seconds for its Time.
            var boost = CustomerManager.Instance.SpawnCustomer(CustomerType.Boost);
            // The spawned boost customer must carry the BoostCustomer component.
            Assert.NotNull(boost.GetComponent<BoostCustomer>());
            // The effect is reached through the customer config whose Type is Boost, by its
            // CustomerEffID.
            CharacterEffectConfig effect = ConfigLoader.GetConfig<CharacterEffectConfig>(ConfigLoader.GetConfigsList<CustomerConfig>()
                .First(x => x.Type == (int)CustomerType.Boost).CustomerEffID);
            // Just past the first Attr1 interval, the pool holds the boost customer plus Attr2 new
            // ones; with Attr2 of 2 that makes 3.
            EngineLoop.Run(effect.Attr1 + 0.1f);
            Assert.Equal(1 + effect.Attr2, Customers.ActiveObjects.Count);
            EngineLoop.Run(effect.Time + 1f);
            // The == null comparison uses Unity's overloaded equality, so it is true once the
            // boost customer's object has been destroyed after its Time.
            Assert.True(boost == null);
            NoErrors();
        }

        /// <summary>
        /// A click on the lucky cat opens its panel. The first draw gives the task luck and pays
        /// its money. The cooldown blocks another draw, counts down, and at zero clears the luck id
        /// and the time text.
        /// </summary>
        [Fact]
        public void Job11_LuckyCatDrawPaysAndStartsCooldown()
        {
            Boot();
            var cat = Find<ZhaoCaiMao>();
            var game = M<GameModel>();
            // Down and up are both sent, as a full mouse click on the cat.
            EngineLoop.SendMessage(cat.gameObject, "OnMouseDown");
            EngineLoop.SendMessage(cat.gameObject, "OnMouseUp");
            Assert.True(UIManager.Instance.CatLuckPanel.activeSelf);
            var panel = Panel<CatLuckPanel>(UIManager.Instance.CatLuckPanel);
            Click(panel, "btn");
            Click(panel, "btn"); // a second click during the draw draws nothing
            // 1.5 seconds let the draw finish before the result is read.
            EngineLoop.Run(1.5f);
            // Until the ClickCat task is done, the draw is the task's luck (id 1: 500 coins).
            LuckConfig luck = ConfigLoader.GetConfig<LuckConfig>(1);
            // The money started at 0, so after the draw it equals the luck's Money exactly.
            Assert.Equal(1, game.CatLuckId.Value);
            Assert.Equal((long)luck.Money, game.Money.Value);
            Assert.Equal(luck.Money.ToString(), Get<TextMeshProUGUI>(panel, "rewardCountTxt").text);
            Assert.True(Get<GameObject>(panel, "rewardPanel").activeSelf);
            int cooldown = (int)ConfigLoader.GetConfig<ConstConfig>(101).Value;
            // The cooldown may already have ticked during the 1.5 seconds of the draw, hence the
            // range down to two below the config value.
            Assert.InRange(game.CatCoolDownTime.Value, cooldown - 2, cooldown);
            Assert.True(M<TaskModel>().IsTaskComplete(TaskType.ClickCat, out _));

            // No second draw during the cooldown; it counts down and then clears the luck.
            Click(panel, "btn");
            // The click before this is made during the cooldown; the money afterwards is
            // unchanged.
            EngineLoop.Run(1.5f);
            Assert.Equal((long)luck.Money, game.Money.Value);
            int left = game.CatCoolDownTime.Value;
            EngineLoop.Run(2f);
            // Over 2 seconds the counter drops by 1 or 2, depending on where its one-second steps
            // fall.
            Assert.InRange(game.CatCoolDownTime.Value, left - 2, left - 1);
            // Setting the cooldown to 1 lets the test reach zero after just over a second instead
            // of waiting out the whole value.
            game.CatCoolDownTime.Value = 1;
            EngineLoop.Run(1.1f);
            Assert.Equal(0, game.CatCoolDownTime.Value);
            Assert.Equal(0, game.CatLuckId.Value);
            // With no cooldown left, the time text is emptied.
            Assert.Equal(string.Empty, Get<TextMeshProUGUI>(panel, "timeTxt").text);
            NoErrors();
        }

        /// <summary>
        /// Checks two visit details: a dish stack shows one child per dish and is emptied from the
        /// top, and a balcony customer stays while its progress bar is active and leaves once it is
        /// hidden.
        /// </summary>
        [Fact]
        public void CustomerVisit_DishStackAndBalconyStay()
        {
            Boot();
            // Job1 shows that no customers arrive before the start button, so the game is started
            // for the balcony part.
            StartGame();
            // A served stack of three dishes shows all three, and eating empties it from the top.
            var table = Tables[0].GetComponent<Table>();
            var dishes = Get<Transform>(table, "dishParent1");
            // Three dishes with dish 1001's icon are set on slot 0; children "0" to "2" of
            // dishParent1 become active in order.
            table.SetDish(0, M<ItemModel>().DishInfos[1001].ItemConfig.IconPath, 3);
            Assert.Equal(new[] { "0", "1", "2" }, dishes.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            // HideLastDish hides the highest one, "2", and keeps "0" and "1".
            table.HideLastDish(0);
            Assert.Equal(new[] { "0", "1" }, dishes.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            // The slot is cleared so the table is empty for the rest of the test.
            table.ClearDish(0);

            // A balcony customer whose hidden-decoration bar shows stays past its stay time, and
            // leaves once the bar is hidden.
            for (int i = 0; i < 400 && CustomerManager.Instance.GetBalconyCustomerCount() == 0; i++) EngineLoop.Run(0.5f);
            // The unnumbered loop above waits up to 400 half-second steps (200 seconds) for a
            // balcony customer; if none came, indexing [0] throws.
            var customer = Get<List<Customer>>(CustomerManager.Instance, "_balconyCustomers")[0];
            var bar = Get<GameObject>(customer, "progress");
            bar.SetActive(true);
            // The customer is still on the balcony one second past the config's stay value while
            // its bar is active.
            EngineLoop.Run(ConfigLoader.GetConfig<ConstConfig>(302).Value + 1f);
            Assert.Contains(customer, Get<List<Customer>>(CustomerManager.Instance, "_balconyCustomers"));
            bar.SetActive(false);
            // Five seconds after the bar is hidden, the customer has left the balcony list.
            EngineLoop.Run(5f);
            Assert.DoesNotContain(customer, Get<List<Customer>>(CustomerManager.Instance, "_balconyCustomers"));
            NoErrors();
        }

        /// <summary>
        /// The mailbox ignores clicks while the start menu is up. Once the game is started, it is
        /// outlined for the mail task and opens the reward panel. The reward adds tickets and boost
        /// time and sets a cooldown of about 300 seconds, during which a second reward pays nothing
        /// and shows a countdown.
        /// </summary>
        [Fact]
        public void Job12_MailboxRewardThenCooldown()
        {
            Boot();
            var game = M<GameModel>();
            var fishing = M<FishingModel>();
            var mail = PostMail.Instance;
            // Dividing .NET ticks by 10,000,000 gives whole seconds, the unit ADTime is compared
            // in below.
            game.ADTime.Value = DateTime.Now.Ticks / 10000000 - 1; // as saved by a run whose cooldown ran out
            EngineLoop.SendMessage(mail.gameObject, "OnMouseDown");
            Assert.False(UIManager.Instance.ADPanel.activeSelf); // not over the start menu
            StartGame();
            // The mailbox is outlined while the current task is to open it.
            Assert.Same(Get<Material>(mail, "outlineMaterial"), mail.spriteRenderer.material);
            EngineLoop.SendMessage(mail.gameObject, "OnMouseDown");
            var ad = Panel<ADPanel1>(UIManager.Instance.ADPanel);
            Assert.True(ad.gameObject.activeSelf);
            Assert.True(ad.IsOpen);

            // Tickets and boost time are read first so the reward can be checked as a difference.
            int tickets = fishing.BoostTicket.Value, boost = game.BoostTime.Value;
            Click(ad, "btnReward");
            // Tickets rise by ConstConfig 31's value; boost time rises by ConstConfig 33's value
            // times 60, so a value of 5 adds 300.
            Assert.Equal(tickets + (int)ConfigLoader.GetConfig<ConstConfig>(31).Value, fishing.BoostTicket.Value);
            Assert.Equal(boost + (int)ConfigLoader.GetConfig<ConstConfig>(33).Value * 60, game.BoostTime.Value);
            long now = DateTime.Now.Ticks / 10000000;
            // ADTime is set about 300 seconds ahead; the range allows for the seconds that pass
            // while the test runs.
            Assert.InRange(game.ADTime.Value - now, 290, 300);
            // Claiming the reward also completes the current mail task.
            Assert.True(M<TaskModel>().IsCurTaskComplete());

            // During the cooldown a click pays nothing and the countdown shows.
            EngineLoop.Step();
            tickets = fishing.BoostTicket.Value;
            Click(ad, "btnReward");
            Assert.Equal(tickets, fishing.BoostTicket.Value);
            Assert.True(Get<TextMeshProUGUI>(ad, "txtTime").gameObject.activeSelf);
            // The countdown text is shown and starts with "Next in ".
            Assert.StartsWith("Next in ", Get<TextMeshProUGUI>(ad, "txtTime").text);
            // Closing hides the panel and clears IsOpen.
            Click(ad, "Close");
            Assert.False(ad.gameObject.activeSelf);
            Assert.False(ad.IsOpen);
            NoErrors();
        }

        /// <summary>
        /// Each setting is changed through the settings panel and checked in GameModel and in the
        /// component it drives. The second Boot then reads every value back.
        /// </summary>
        [Fact]
        public void Job13_SettingsPanelChangesLanguageVolumesWindow()
        {
            Boot();
            var game = M<GameModel>();
            UIManager.Instance.TaskPanel.SetActive(true);
            // The task panel's tip text is kept so the same component can be checked again after
            // the language change.
            var tipsText = Get<TextMeshProUGUI>(Panel<TaskPanel>(UIManager.Instance.TaskPanel), "tipsText");
            Assert.Equal("Complete the task to get the reward.", tipsText.text);
            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), "settingBtn");
            var panel = Panel<SettingPanel>(UIManager.Instance.SettingPanel);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("English", Get<TextMeshProUGUI>(panel, "languageTxt").text);

            // One step left from English gives Traditional Chinese, and the open task panel's tip
            // text changes at once.
            Click(panel, "languageLeftButton");
            Assert.Equal("繁體中文", Get<TextMeshProUGUI>(panel, "languageTxt").text);
            Assert.Equal(SystemLanguage.ChineseTraditional, LocalizationManager.Instance.GetLanguage());
            Assert.Equal("完成任务领取奖励。", tipsText.text);

            // Setting Slider.value from code fires onValueChanged, the same path as dragging, so
            // the model and the button click source's volume both follow.
            Get<Slider>(panel, "audioSlider").value = 0.5f;
            Assert.Equal(0.5f, game.AudioVolume.Value);
            Assert.Equal(0.5f, AudioManager.Instance.audioSources[AudioType.ButtonClick].volume);
            Get<Slider>(panel, "bgmSlider").value = 0.25f;
            Assert.Equal(0.25f, game.BgmVolume.Value);

            // Toggle.isOn set from code also fires its callback; topmost goes off in the model and
            // in UniWindowController.
            Get<Toggle>(panel, "topWindowToggle").isOn = false;
            Assert.False(game.IsTopmost.Value);
            Assert.False(UniWindowController.current.isTopmost);

            // MonitorToFit becomes 1 in the model and in the window controller.
            Click(panel, "changeScreenRightButton");
            Assert.Equal(1, game.MonitorToFit.Value);
            Assert.Equal(1, UniWindowController.current.monitorToFit);
            Assert.False(Get<GameObject>(panel, "changeScreen").activeSelf); // one monitor

            int pos = game.WindowPos.Value;
            // A right-plus click and then a left click move the window position by 9 in all; from
            // 0 this shows "9 px" and a window y of 9.
            Click(panel, "pxRightPlusButton");
            Click(panel, "pxLeftButton");
            Assert.Equal(pos + 9, game.WindowPos.Value);
            Assert.Equal($"{pos + 9} px", Get<TextMeshProUGUI>(panel, "pxTxt").text);
            Assert.Equal(pos + 9f, UniWindowController.current.windowPosition.y);
            NoErrors();

            // The next run reads them all back.
            Boot(secondRun: true);
            game = M<GameModel>();
            Assert.Equal(SystemLanguage.ChineseTraditional, LocalizationManager.Instance.GetLanguage());
            Assert.Equal(0.5f, game.AudioVolume.Value);
            Assert.Equal(0.25f, game.BgmVolume.Value);
            Assert.False(game.IsTopmost.Value);
            Assert.Equal(1, game.MonitorToFit.Value);
            Assert.Equal(pos + 9, game.WindowPos.Value);
            Assert.Equal(pos + 9f, UniWindowController.current.windowPosition.y);
        }

        /// <summary>
        /// Drives the music panel from the horn: the track list, next and previous, pause, picking
        /// a track, one-loop and list-loop modes with automatic advance, and a button's click
        /// sound.
        /// </summary>
        [Fact]
        public void Job14_MusicPanelPlaysTracksAndSoundsPlay()
        {
            Boot();
            var panel = Panel<MusicPanel>(UIManager.Instance.MusicPanel);
            var content = Get<Transform>(panel, "content");
            // Track 1 plays at boot.
            Assert.Equal(1, CrossFadeMusic.Instance.playIndex);
            Click(Find<Horn>(), "btn");
            // One frame runs after the horn opens the panel, before the track list is read.
            EngineLoop.Step();
            Assert.Equal("Track 2", content.Find("2").Find("txt").GetComponent<TextMeshProUGUI>().text);
            // The list holds 22 children, and child "2" is labelled "Track 2".
            Assert.Equal(22, content.childCount);

            // Next moves from track 1 to 2. The index is saved in nBGMPlayIndex, clip BGM/2 is
            // loaded, and the playing marker moves from item 1 to item 2.
            Click(panel, "btnRight");
            Assert.Equal(2, CrossFadeMusic.Instance.playIndex);
            Assert.Equal(2, M<GameModel>().nBGMPlayIndex.Value);
            Assert.Equal("BGM/2", CrossFadeMusic.Instance.audioSource.clip.name);
            Assert.True(content.Find("2").GetComponent<MusicItem>().txt2.gameObject.activeSelf);
            Assert.False(content.Find("1").GetComponent<MusicItem>().txt2.gameObject.activeSelf);
            Assert.True(GameManager.Instance.bIsBGMPlaying);

            // Pause stops the BGM and shows the play button.
            Click(panel, "btnPause");
            Assert.False(GameManager.Instance.bIsBGMPlaying);
            Assert.True(Get<Button>(panel, "btnPlay").gameObject.activeSelf);
            // A click on item 5 switches track, clip, playing marker and disc sprite to 5
            // together.
            content.Find("5").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(5, CrossFadeMusic.Instance.playIndex);
            Assert.Equal("BGM/5", CrossFadeMusic.Instance.audioSource.clip.name);
            Assert.True(content.Find("5").GetComponent<MusicItem>().txt2.gameObject.activeSelf);
            Assert.Equal("Disc/5", Get<Transform>(panel, "disk").GetComponent<Image>().sprite.name);
            Get<Toggle>(panel, "btnLoopOne").isOn = true;
            // Turning one-loop on stores OneLoop as the loop type.
            Assert.Equal((int)EM_MusicLoopType.OneLoop, M<GameModel>().nBGMLoopType.Value);
            // The list mode's toggle, clicked, turns the one-loop toggle off; the next track
            // follows, and "previous" steps back from the track that is playing.
            Get<Toggle>(panel, "btnList").OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            // The unnumbered line above sends a left-button OnPointerClick, which UGUI's Toggle
            // handles by flipping isOn; list mode becomes ListLoop and one-loop switches off.
            Assert.Equal((int)EM_MusicLoopType.ListLoop, M<GameModel>().nBGMLoopType.Value);
            Assert.False(Get<Toggle>(panel, "btnLoopOne").isOn);
            Click(panel, "btnPlay");
            // After play, 70 seconds carry playback past track 5 to track 6; previous then steps
            // back to 5.
            EngineLoop.Run(70f);
            Assert.Equal(6, CrossFadeMusic.Instance.playIndex);
            Click(panel, "btnLeft");
            Assert.Equal(5, CrossFadeMusic.Instance.playIndex);

            // Sound effects: a button click plays its source at the sound volume.
            var click = AudioManager.Instance.audioSources[AudioType.ButtonClick];
            // The button click source is idle until settingBtn's click plays it.
            Assert.False(click.isPlaying);
            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), "settingBtn");
            Assert.True(click.isPlaying);
            NoErrors();
        }

        /// <summary>
        /// Switches to the small window and back, then changes maps.
        /// </summary>
        [Fact]
        public void Job15_SmallWindowModeAndMapSwitch()
        {
            Boot();
            var scale = Find<ScreenScalePanel>();
            var game = M<GameModel>();
            var gm = GameManager.Instance;
            var text = Get<TextMeshProUGUI>(scale, "scaleButtonText");
            Assert.Equal("Small window", text.text);
            // DragPos is set before the switch, because the small window is moved to it.
            game.DragPos.Value = new Vector2(120, 80);
            Click(scale, "scaleButton");
            // In the small window, the main camera and the main and task panels are off, and the
            // middle camera is on.
            Assert.True(gm.IsScaleSmall);
            Assert.False(gm.mainCamera.activeSelf);
            Assert.True(gm.middleCamera.activeSelf);
            Assert.False(UIManager.Instance.MainPanel.activeSelf);
            Assert.False(UIManager.Instance.TaskPanel.activeSelf);
            Assert.Equal(new Vector2(120, 80), UniWindowController.current.windowPosition);
            Assert.Equal("Full window", text.text);
            UniWindowController.current.windowPosition = new Vector2(300, 200);
            // Ending a drag saves the window's current position into DragPos.
            Get<UniWindowMoveHandle>(scale, "moveHandle").EndDragCallback();
            Assert.Equal(new Vector2(300, 200), game.DragPos.Value);
            Click(scale, "scaleButton");
            Assert.False(gm.IsScaleSmall);
            Assert.True(gm.mainCamera.activeSelf);
            Assert.True(UIManager.Instance.MainPanel.activeSelf);
            // Back in the full window, the window's y returns to WindowPos.
            Assert.Equal(game.WindowPos.Value, UniWindowController.current.windowPosition.y);

            // The map switch moves the camera to the back yard and swaps the buttons.
            var main = Panel<MainPanel>(UIManager.Instance.MainPanel);
            // changeMap2LockBtn is shown at boot; the click below goes to changeMap2Btn's own
            // listeners.
            Assert.True(Get<Button>(main, "changeMap2LockBtn").gameObject.activeSelf);
            Click(main, "changeMap2Btn");
            // 0.6 seconds let the camera finish moving; its x is compared to two decimal places.
            EngineLoop.Run(0.6f);
            var camera = Get<Camera>(Map.Instance, "mainCamera");
            Assert.Equal(25.96f, camera.transform.position.x, 2);
            Assert.True(Get<Button>(main, "changeMap1Btn").gameObject.activeSelf);
            Assert.False(Get<Button>(main, "changeMap2Btn").gameObject.activeSelf);
            Click(main, "changeMap1Btn");
            EngineLoop.Run(0.6f);
            // Switching back returns the camera to x 0 and shows changeMap2Btn again.
            Assert.Equal(0f, camera.transform.position.x, 2);
            Assert.True(Get<Button>(main, "changeMap2Btn").gameObject.activeSelf);
            NoErrors();
        }

        /// <summary>
        /// Each scene clickable opens its own panel: the theme lock shows tip 62, the horn opens
        /// the music panel, and each park type opens the mini game panel paired with it below.
        /// </summary>
        [Fact]
        public void Scene_ClickablesOpenTheirPanels()
        {
            Boot();
            var tips = Get<TextMeshProUGUI>(TipsManager.instance, "tipText");
            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), "themeLockBtn");
            Assert.Equal(LocalizationManager.Instance.Get(62), tips.text);
            Click(Find<Horn>(), "btn");
            Assert.True(UIManager.Instance.MusicPanel.activeSelf);
            // Each pair links a SceneClickable subclass to the panel its mouse-up must activate.
            var panels = new (Type park, GameObject panel)[]
            {
                (typeof(ParkFruit), UIManager.Instance.LittleGameFruit), (typeof(ParkPizza), UIManager.Instance.LittleGameBigPizza),
                (typeof(ParkPoker), UIManager.Instance.LittleGamePoker), (typeof(Park21Point), UIManager.Instance.LittleGame21Point),
                (typeof(ParkSheepMatch), UIManager.Instance.SheepMatchPanel), (typeof(ParkScrewPuzzle), UIManager.Instance.ScrewPuzzlePanel),
                (typeof(ParkTetris), UIManager.Instance.LittleGameTetris), (typeof(ParkTigerMines), UIManager.Instance.LittleGameTigerMines),
            };
            foreach (var (park, panel) in panels)
            {
                // All panels except the AD panel are closed first, so an active panel afterwards
                // can only come from this click.
                UIManager.Instance.CloseAllUIWithOutAD();
                // The match uses GetType() ==, so exactly one object of that exact type must
                // exist; Single throws if there are none or several.
                EngineLoop.SendMessage(((Component)UnityEngine.Object.FindObjectsOfType<SceneClickable>().Single(p => p.GetType() == park)).gameObject, "OnMouseUp");
                // The park's type name becomes the failure message, so a failure names the park.
                Assert.True(panel.activeSelf, park.Name);
            }
            NoErrors();
        }
    }
}
