using System.Collections.Generic;
using System.Linq;
using Obneren.ScrewPuzzle;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The screw puzzle as the game joins it: the panel with its ScrewGameController, the level built
    /// from Resources/ScrewLevels/Levels.json, clicks on the level's objects as the raycast reports
    /// them, and the panel's model charging the power-ups and adding the score.
    /// </summary>
    public class ScrewPuzzleTests
    {
        private ScrewPuzzlePanel panel;
        private ScrewPuzzleModel model;
        private GameModel gameModel;
        private int successCount;
        private int failCount;

        private void Open()
        {
            TestEnv.Reset();
            TestEnv.ClearStatics(typeof(ScrewGameController));
            TestEnv.ClearStatics(typeof(ScrewLevelController));
            TestEnv.ClearStatics(typeof(ScrewPUController));

            TestEnv.CreateManagers();

            panel = TestEnv.Create<ScrewPuzzlePanel>();
            // The puzzle's stage object of the scene, which the panel's gameController refers to.
            TestEnv.Set(panel, "gameController", TestEnv.Create<ScrewGameController>());
            EngineLoop.Step();

            model = GameArchitecture.Interface.GetModel<ScrewPuzzleModel>();
            gameModel = GameArchitecture.Interface.GetModel<GameModel>();
            ScrewGameController.OnGameSuccess += () => successCount++;
            ScrewGameController.OnGameFailed += () => failCount++;
        }

        private T Field<T>(string name)
        {
            return TestEnv.Get<T>(panel, name);
        }

        private static ScrewBehavior ScrewIn(int holeIndex)
        {
            return ScrewLevelController.Holes[holeIndex].Screw;
        }

        private static void Move(int fromHole, int toHole)
        {
            ScrewBehavior screw = ScrewIn(fromHole);
            screw.OnObjectClicked(screw.Position);
            BoardHoleBehavior hole = ScrewLevelController.Holes[toHole];
            hole.OnObjectClicked(hole.Position);
        }

        [Fact]
        public void LevelLoadsFromItsData()
        {
            Open();

            ScrewGameController.LoadLevel(1);

            ScrewLevelData data = ScrewLevelController.Database.GetLevel(1);
            Assert.Equal("Level 2", data.name);
            Assert.Equal(1, ScrewLevelController.DisplayedLevelIndex);
            Assert.Equal(data.holes.Length, ScrewLevelController.Holes.Count);
            Assert.Equal(data.screws.Length, ScrewLevelController.Screws.Count);
            Assert.Equal(data.planks.Count, ScrewLevelController.Planks.Count);
            for (int i = 0; i < data.holes.Length; i++)
            {
                BoardHoleBehavior hole = ScrewLevelController.Holes[i];
                Assert.True(hole.IsActive);
                Assert.Equal(data.holes[i][0], hole.transform.localPosition.x);
                Assert.Equal(data.holes[i][1], hole.transform.localPosition.y);
                Assert.Equal(data.screws.Contains(i), hole.Screw != null);
            }
            Assert.All(ScrewLevelController.Planks, plank => Assert.True(plank.IsHeld && plank.IsOnBoard));
            // The level lies under the stage.
            Assert.Equal(ScrewLevelController.StageParent, ScrewLevelController.Holes[0].transform.parent.parent);
            Assert.True(ScrewLevelController.IsRaycastEnabled);
            Assert.Equal(0, failCount);

            // Every shipped level starts playable.
            for (int i = 0; i < ScrewLevelController.Database.Levels.Count; i++)
            {
                ScrewGameController.LoadLevel(i);
                Assert.True(ScrewLevelController.IsRaycastEnabled);
            }
            Assert.Equal(0, failCount);
        }

        [Fact]
        public void ScrewMovesOnlyToAFreeHole()
        {
            Open();
            ScrewGameController.LoadLevel(1);

            // Hole 0's screw lies under plank 1 and can't be picked.
            ScrewBehavior covered = ScrewIn(0);
            covered.OnObjectClicked(covered.Position);
            Assert.Null(ScrewLevelController.SelectedScrew);

            ScrewBehavior screw = ScrewIn(1);
            screw.OnObjectClicked(screw.Position);
            Assert.True(screw.IsSelected);
            // Hole 0 is taken: the screw stays.
            ScrewLevelController.Holes[0].OnObjectClicked(Vector3.zero);
            Assert.Same(screw, ScrewIn(1));

            ScrewLevelController.Holes[4].OnObjectClicked(Vector3.zero);
            Assert.Same(screw, ScrewIn(4));
            Assert.Null(ScrewIn(1));
            Assert.False(screw.IsSelected);
            Assert.Equal(ScrewLevelController.Holes[4].Position, screw.Position);
            // Plank 1 is still held by the screw in hole 2.
            Assert.True(ScrewLevelController.Planks[1].IsOnBoard);
        }

        private static void ClickOnScreen(Vector3 worldPosition)
        {
            Camera camera = GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>();
            Input.mousePosition = camera.WorldToScreenPoint(worldPosition);
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
        }

        [Fact]
        public void MouseClicksPickAScrewAndPutItInAHole()
        {
            Open();
            ScrewGameController.LoadLevel(0);
            ScrewBehavior screw = ScrewIn(0);
            BoardHoleBehavior hole = ScrewLevelController.Holes[2];

            ClickOnScreen(screw.Position);
            Assert.True(screw.IsSelected);

            ClickOnScreen(hole.Position);
            Assert.Same(screw, hole.Screw);
            Assert.Null(ScrewIn(0));
        }

        [Fact]
        public void UnscrewingTheLastScrewOfAPlankDropsIt()
        {
            Open();
            ScrewGameController.LoadLevel(1);
            PlankBehavior top = ScrewLevelController.Planks[1];
            float startY = top.transform.position.y;

            Move(1, 4);
            Assert.False(top.IsFlying());

            Move(2, 5);
            Assert.True(top.IsFlying());
            Assert.False(top.IsBeingDisabled);
            // Off the board it no longer covers hole 0: that screw may move now.
            Assert.False(ScrewLevelController.IsCovered(ScrewLevelController.Holes[0]));

            EngineLoop.Run(0.5f);
            Assert.True(top.transform.position.y < startY);

            EngineLoop.Run(3f);
            Assert.True(top.IsBeingDisabled);
            Assert.False(top.gameObject.activeSelf);
            Assert.True(ScrewLevelController.Planks[0].IsOnBoard);
            Assert.Equal(0, successCount);
        }

        [Fact]
        public void LastPlankCompletesTheLevelAndAddsScore()
        {
            Open();
            ScrewGameController.LoadLevel(0);
            int score = model.ScrewScore.Value;
            PlankBehavior plank = ScrewLevelController.Planks[0];

            Move(0, 2);
            Move(1, 3);
            Assert.True(plank.IsFlying());
            EngineLoop.Run(3f);

            Assert.True(plank.IsBeingDisabled);
            Assert.Equal(1, successCount);
            Assert.Equal(0, failCount);
            int plusScore = (int)ConfigLoader.GetConfig<ConstConfig>((int)ConstConfig.EnumID.ScrewPlusScore).Value;
            Assert.Equal(score + plusScore, model.ScrewScore.Value);
            // The panel goes straight on with a new level.
            Assert.True(ScrewLevelController.IsRaycastEnabled);
            Assert.All(ScrewLevelController.Planks, p => Assert.True(p.IsOnBoard));
        }

        [Fact]
        public void DestroyPlankPowerUpDropsTheClickedPlank()
        {
            Open();
            ScrewGameController.LoadLevel(1);
            gameModel.Money.Value = 1000;
            int cost = model.GetSkillCost(1);
            PlankBehavior bottom = ScrewLevelController.Planks[0];

            Field<Button>("destroyPlankSkillBtn").onClick.Invoke();
            Assert.True(Field<PUUIController>("puUIController").UIBehaviors[0].Behavior.IsSelected);
            Assert.True(Field<GameObject>("destroyPlankSelected").activeSelf);

            bottom.OnObjectClicked(bottom.Position);

            Assert.True(bottom.IsFlying());
            Assert.Null(ScrewIn(0));
            Assert.Null(ScrewIn(3));
            Assert.Equal(2, ScrewLevelController.Screws.Count);
            Assert.False(Field<PUUIController>("puUIController").UIBehaviors[0].Behavior.IsSelected);
            Assert.False(Field<GameObject>("destroyPlankSelected").activeSelf);
            Assert.Equal(1, model.GetSkillUseCount(1));
            Assert.Equal(1000 - cost, gameModel.Money.Value);

            // Not selected any more: a plank click does nothing.
            PlankBehavior top = ScrewLevelController.Planks[1];
            top.OnObjectClicked(top.Position);
            Assert.True(top.IsOnBoard);
        }

        [Fact]
        public void AddExtraHolePowerUpOpensAHole()
        {
            Open();
            ScrewGameController.LoadLevel(1);
            gameModel.Money.Value = 1000;
            int holes = ScrewLevelController.Holes.Count;
            int cost = model.GetSkillCost(2);

            Field<Button>("extraHoleSkillBtn").onClick.Invoke();

            Assert.Equal(holes + 1, ScrewLevelController.Holes.Count);
            BoardHoleBehavior extra = ScrewLevelController.Holes[holes];
            Assert.True(extra.IsActive);
            Assert.True(ScrewLevelController.IsFree(extra));
            float[] position = ScrewLevelController.Database.GetLevel(1).extraHoles[0];
            Assert.Equal(position[0], extra.transform.localPosition.x);
            Assert.Equal(position[1], extra.transform.localPosition.y);
            Assert.Equal(1, model.GetSkillUseCount(2));
            Assert.Equal(1000 - cost, gameModel.Money.Value);

            // A screw may go there.
            ScrewBehavior screw = ScrewIn(1);
            screw.OnObjectClicked(screw.Position);
            extra.OnObjectClicked(extra.Position);
            Assert.Same(screw, extra.Screw);

            // Level 2 has two extra holes; a third use finds none and is not charged.
            Field<Button>("extraHoleSkillBtn").onClick.Invoke();
            Assert.Equal(2, model.GetSkillUseCount(2));
            Field<Button>("extraHoleSkillBtn").onClick.Invoke();
            Assert.Equal(2, model.GetSkillUseCount(2));
            Assert.Equal(holes + 2, ScrewLevelController.Holes.Count);
        }

        [Fact]
        public void RemoveScrewPowerUpTakesTheClickedScrew()
        {
            Open();
            ScrewGameController.LoadLevel(1);
            gameModel.Money.Value = 1000;
            int cost = model.GetSkillCost(3);
            PlankBehavior top = ScrewLevelController.Planks[1];

            Field<Button>("removeScrewSkillBtn").onClick.Invoke();
            Assert.True(Field<PUUIController>("puUIController").UIBehaviors[2].Behavior.IsSelected);

            ScrewBehavior screw = ScrewIn(1);
            screw.OnObjectClicked(screw.Position);

            Assert.Null(ScrewLevelController.Holes[1].Screw);
            Assert.DoesNotContain(screw, ScrewLevelController.Screws);
            Assert.False(screw.gameObject.activeSelf);
            Assert.True(top.IsOnBoard);
            Assert.Equal(1, model.GetSkillUseCount(3));
            Assert.Equal(1000 - cost, gameModel.Money.Value);

            // Even a covered screw: the top plank's last one, so the plank falls.
            Field<Button>("removeScrewSkillBtn").onClick.Invoke();
            ScrewBehavior last = ScrewIn(2);
            last.OnObjectClicked(last.Position);
            Assert.True(top.IsFlying());
            Assert.Equal(2, model.GetSkillUseCount(3));
        }

        [Fact]
        public void LevelWithNoFreeHoleFails()
        {
            Open();
            ScrewLevelController.Database.Levels.Add(new ScrewLevelData
            {
                name = "No free hole",
                holes = new[] { new[] { -1f, 0f }, new[] { 1f, 0f } },
                screws = new[] { 0, 1 },
                planks = new List<ScrewPlankData> { new ScrewPlankData { type = 2, holes = new[] { 0, 1 } } }
            });

            ScrewGameController.LoadLevel(ScrewLevelController.Database.Levels.Count - 1);

            Assert.Equal(1, failCount);
            Assert.Equal(0, successCount);
            Assert.False(ScrewLevelController.IsRaycastEnabled);
            // Play stops: the screws can't be picked.
            ScrewBehavior screw = ScrewIn(0);
            screw.OnObjectClicked(screw.Position);
            Assert.Null(ScrewLevelController.SelectedScrew);

            // Restart loads a playable (shipped) level again.
            ScrewLevelController.Database.Levels.RemoveAt(ScrewLevelController.Database.Levels.Count - 1);
            Field<Button>("restartBtn").onClick.Invoke();
            Assert.True(ScrewLevelController.IsRaycastEnabled);
        }
    }
}
