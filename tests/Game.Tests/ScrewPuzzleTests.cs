/*
 * Drives the screw puzzle through the booted scene. Open resets the controllers' static state,
 * boots, opens the panel by sending OnMouseUp to the back-yard object and loads a level. The tests
 * then move screws either by calling OnObjectClicked on holes, screws and planks directly or by
 * mouse presses through the puzzle camera. Wins and losses are counted from the controller's
 * static events. Score, rewards and power-up costs are read back from the panel's model and from
 * the game model's money and boost time.
 */
using System.Collections.Generic;
using System.Linq;
using Obneren.ScrewPuzzle;
using UnityEngine;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The screw puzzle opened from its back-yard object in the booted scene: the level built from
    /// Resources/ScrewLevels/Levels.json, clicks on the level's objects, the power-ups charged and
    /// the score and reward of the panel's model.
    /// </summary>
    public class ScrewPuzzleTests : RestaurantScene
    {
        private ScrewPuzzlePanel panel;
        private ScrewPuzzleModel model;
        /// <summary>
        /// These counts are raised by handlers that Open adds to ScrewGameController's static
        /// events. Each test instance starts them at zero.
        /// </summary>
        private int successCount;
        private int failCount;

        /// <summary>Opens the panel and loads the level, as a test's seed would pick it.</summary>
        private void Open(int level)
        {
            // The controllers keep static state, including the success and failure events. It is
            // cleared before each boot so that a previous test's level and handlers do not carry
            // over into this one.
            ClearStatics(typeof(ScrewGameController));
            ClearStatics(typeof(ScrewLevelController));
            ClearStatics(typeof(ScrewPUController));
            Boot();
            EngineLoop.SendMessage(Find<ParkScrewPuzzle>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            panel = Panel<ScrewPuzzlePanel>(UIManager.Instance.ScrewPuzzlePanel);
            model = M<ScrewPuzzleModel>();
            // The handlers are added before LoadLevel so that a level which fails as soon as it
            // loads, like the one added in LevelWithNoFreeHoleFails, is still counted.
            ScrewGameController.OnGameSuccess += () => successCount++;
            ScrewGameController.OnGameFailed += () => failCount++;
            ScrewGameController.LoadLevel(level);
            // Money is set after loading, so every test has 1000 to pay for power-ups. The
            // power-up tests check their charges against that amount.
            M<GameModel>().Money.Value = 1000;
        }

        private static ScrewBehavior ScrewIn(int holeIndex)
        {
            return ScrewLevelController.Holes[holeIndex].Screw;
        }

        private static void Move(int fromHole, int toHole)
        {
            // Selects the screw by clicking at its own position, then places it by clicking the
            // target hole. Both calls go straight to OnObjectClicked without using the camera.
            ScrewBehavior screw = ScrewIn(fromHole);
            screw.OnObjectClicked(screw.Position);
            BoardHoleBehavior hole = ScrewLevelController.Holes[toHole];
            hole.OnObjectClicked(hole.Position);
        }

        private static void ClickOnScreen(Vector3 worldPosition)
        {
            Camera camera = GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>();
            // The world position is mapped to a screen point through the puzzle camera, so the
            // click takes the same input path as a player's. The button is down for one step and
            // up for the next.
            Input.mousePosition = camera.WorldToScreenPoint(worldPosition);
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
        }

        [Fact]
        public void OpensFromTheBackYardClearsALevelByMouseAndPaysTheReward()
        {
            Open(0);
            var gameModel = M<GameModel>();
            PlankBehavior plank = ScrewLevelController.Planks[0];

            // Screw 0 goes to hole 2 by mouse. The following Move takes screw 1, after which plank
            // 0 is flying.
            ClickOnScreen(ScrewIn(0).Position);
            Assert.True(ScrewIn(0).IsSelected);
            ClickOnScreen(ScrewLevelController.Holes[2].Position);
            Assert.NotNull(ScrewIn(2));
            Assert.Null(ScrewIn(0));
            Move(1, 3);
            Assert.True(plank.IsFlying());
            // Three seconds cover the fall. After that the plank is being disabled and the level
            // has counted as cleared exactly once.
            EngineLoop.Run(3f);

            Assert.True(plank.IsBeingDisabled);
            Assert.Equal(1, successCount);
            // One cleared level adds the ScrewPlusScore constant to a score that started at zero.
            int plusScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.ScrewPlusScore).Value;
            Assert.Equal(plusScore, model.ScrewScore.Value);
            // The panel goes straight on with a new level.
            Assert.True(ScrewLevelController.IsRaycastEnabled);
            Assert.All(ScrewLevelController.Planks, p => Assert.True(p.IsOnBoard));

            long money = gameModel.Money.Value;
            var boost = gameModel.BoostTime.Value;
            int gold = model.GoldReward.Value, time = model.TimeReward.Value;
            // Claiming pays GoldReward into money and TimeReward times 60 into boost time. Closing
            // the reward panel then resets the score and shows the stage again.
            Click(panel, "getRewardBtn");
            Assert.Equal(money + gold, gameModel.Money.Value);
            Assert.Equal(boost + time * 60, gameModel.BoostTime.Value);
            Assert.True(Get<GameObject>(panel, "rewardPanel").activeSelf);
            Click(panel, "rewardPanelCloseBtn");
            Assert.Equal(0, model.ScrewScore.Value);
            Assert.True(ScrewLevelController.StageParent.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void LevelLoadsFromItsDataAndAScrewMovesOnlyToAFreeHole()
        {
            Open(1);
            // Each hole i sits at (holes[i][0], holes[i][1], 0) from the level data, and it holds
            // a screw exactly when data.screws lists i.
            ScrewLevelData data = ScrewLevelController.Database.GetLevel(1);
            Assert.Equal(data.holes.Length, ScrewLevelController.Holes.Count);
            Assert.Equal(data.planks.Count, ScrewLevelController.Planks.Count);
            for (int i = 0; i < data.holes.Length; i++)
            {
                BoardHoleBehavior hole = ScrewLevelController.Holes[i];
                Assert.Equal(new Vector3(data.holes[i][0], data.holes[i][1], 0), hole.transform.localPosition);
                Assert.Equal(data.screws.Contains(i), hole.Screw != null);
            }
            // The holes hang two levels below StageParent.
            Assert.Equal(ScrewLevelController.StageParent, ScrewLevelController.Holes[0].transform.parent.parent);

            // Hole 0's screw lies under plank 1 and can't be picked.
            ScrewIn(0).OnObjectClicked(Vector3.zero);
            Assert.Null(ScrewLevelController.SelectedScrew);
            ScrewBehavior screw = ScrewIn(1);
            screw.OnObjectClicked(screw.Position);
            // Hole 0 is taken: the screw stays.
            ScrewLevelController.Holes[0].OnObjectClicked(Vector3.zero);
            Assert.Same(screw, ScrewIn(1));
            // Hole 4 is free, so the selected screw moves there and takes the hole's position.
            ScrewLevelController.Holes[4].OnObjectClicked(Vector3.zero);
            Assert.Same(screw, ScrewIn(4));
            Assert.Equal(ScrewLevelController.Holes[4].Position, screw.Position);

            // Plank 1 falls with its last screw, and no longer covers hole 0.
            PlankBehavior top = ScrewLevelController.Planks[1];
            Assert.False(top.IsFlying());
            // Moving screw 2 to hole 5 starts plank 1's fall. Hole 0 is uncovered at once, before
            // the fall has ended.
            Move(2, 5);
            Assert.True(top.IsFlying());
            Assert.False(ScrewLevelController.IsCovered(ScrewLevelController.Holes[0]));
            EngineLoop.Run(3f);
            Assert.False(top.gameObject.activeSelf);
            // Plank 0 is untouched, so no success fires yet.
            Assert.True(ScrewLevelController.Planks[0].IsOnBoard);
            Assert.Equal(0, successCount);

            // Every shipped level starts playable.
            for (int i = 0; i < ScrewLevelController.Database.Levels.Count; i++)
            {
                // Loading each shipped level in turn must leave raycasts on and raise no failure.
                // A level with no legal move turns raycasts off and counts a failure instead.
                ScrewGameController.LoadLevel(i);
                Assert.True(ScrewLevelController.IsRaycastEnabled);
            }
            Assert.Equal(0, failCount);
            NoErrors();
        }

        [Fact]
        public void DestroyPlankPowerUpDropsTheClickedPlank()
        {
            Open(1);
            // Skill 1 is the destroy-plank power-up. Its cost is read before the use so the charge
            // can be checked afterwards.
            int cost = model.GetSkillCost(1);
            PlankBehavior bottom = ScrewLevelController.Planks[0];

            Click(panel, "destroyPlankSkillBtn");
            Assert.True(Get<GameObject>(panel, "destroyPlankSelected").activeSelf);
            // With the power-up armed, clicking plank 0 drops it at once and takes the screws in
            // holes 0 and 3 with it.
            bottom.OnObjectClicked(bottom.Position);

            Assert.True(bottom.IsFlying());
            Assert.Null(ScrewIn(0));
            Assert.Null(ScrewIn(3));
            Assert.False(Get<GameObject>(panel, "destroyPlankSelected").activeSelf);
            // Money started at 1000 in Open, so exactly one charge was made.
            Assert.Equal(1000 - cost, M<GameModel>().Money.Value);
            // Not selected any more: a plank click does nothing.
            PlankBehavior top = ScrewLevelController.Planks[1];
            top.OnObjectClicked(top.Position);
            Assert.True(top.IsOnBoard);
            NoErrors();
        }

        [Fact]
        public void AddExtraHoleOpensAHoleAndRemoveScrewTakesTheClickedScrew()
        {
            Open(1);
            int holes = ScrewLevelController.Holes.Count;

            Click(panel, "extraHoleSkillBtn");
            // The new hole is appended after the level's own holes, at index holes, and placed at
            // the level's first extraHoles entry.
            BoardHoleBehavior extra = ScrewLevelController.Holes[holes];
            Assert.True(ScrewLevelController.IsFree(extra));
            float[] position = ScrewLevelController.Database.GetLevel(1).extraHoles[0];
            Assert.Equal(new Vector3(position[0], position[1], 0), extra.transform.localPosition);
            // Level 2 has two extra holes; a third use finds none and is not charged.
            Click(panel, "extraHoleSkillBtn");
            Click(panel, "extraHoleSkillBtn");
            // Three clicks give only two uses and two new holes. Skill 2's use count and the hole
            // list both stop growing once the extra holes run out.
            Assert.Equal(2, model.GetSkillUseCount(2));
            Assert.Equal(holes + 2, ScrewLevelController.Holes.Count);

            // Even a covered screw: the top plank's last two, so the plank falls.
            PlankBehavior top = ScrewLevelController.Planks[1];
            Click(panel, "removeScrewSkillBtn");
            // Skill 3 removes screw 1 from the Screws list and deactivates it. Plank 1 stays up
            // while screw 2 still holds it, and removing screw 2 as well makes it fall.
            ScrewBehavior screw = ScrewIn(1);
            screw.OnObjectClicked(screw.Position);
            Assert.DoesNotContain(screw, ScrewLevelController.Screws);
            Assert.False(screw.gameObject.activeSelf);
            Assert.True(top.IsOnBoard);
            Click(panel, "removeScrewSkillBtn");
            ScrewIn(2).OnObjectClicked(Vector3.zero);
            Assert.True(top.IsFlying());
            Assert.Equal(2, model.GetSkillUseCount(3));
            NoErrors();
        }

        [Fact]
        public void LevelWithNoFreeHoleFails()
        {
            Open(0);
            // The added level has two holes, both filled, and one type-2 plank across them, so no
            // screw has anywhere to go.
            ScrewLevelController.Database.Levels.Add(new ScrewLevelData
            {
                name = "No free hole",
                holes = new[] { new[] { -1f, 0f }, new[] { 1f, 0f } },
                screws = new[] { 0, 1 },
                planks = new List<ScrewPlankData> { new ScrewPlankData { type = 2, holes = new[] { 0, 1 } } }
            });

            ScrewGameController.LoadLevel(ScrewLevelController.Database.Levels.Count - 1);

            // Loading this level raises OnGameFailed right away and turns raycasts off.
            Assert.Equal(1, failCount);
            Assert.False(ScrewLevelController.IsRaycastEnabled);
            // Play stops: the screws can't be picked.
            ScrewIn(0).OnObjectClicked(Vector3.zero);
            Assert.Null(ScrewLevelController.SelectedScrew);

            // Restart loads a playable (shipped) level again.
            ScrewLevelController.Database.Levels.RemoveAt(ScrewLevelController.Database.Levels.Count - 1);
            // The added level is removed before restart, so the level list is back to the shipped
            // levels.
            Click(panel, "restartBtn");
            Assert.True(ScrewLevelController.IsRaycastEnabled);
            NoErrors();
        }
    }
}
