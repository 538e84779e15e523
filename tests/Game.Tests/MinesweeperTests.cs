using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The minesweeper panel as the game opens it: TigerMinesweeperGameManager lays out the cells
    /// and the player's clicks reach them through Cell's pointer handlers.
    /// </summary>
    public class MinesweeperTests
    {
        private static TigerMinesweeperGameManager Open()
        {
            TestEnv.Reset();
            Random.InitState(5);
            TestEnv.Create<GameManager>().enabled = false;
            TestEnv.Create<AudioManager>();
            var panel = new GameObject("LittleGameTigerMines");
            panel.SetActive(false);
            var game = panel.AddComponent<TigerMinesweeperGameManager>();
            // The face's sprites are the scene's art: one blank sprite per EM_Face.
            var face = TestEnv.Get<TigerMinesFace>(game, "face");
            TestEnv.Set(face, "lstFaces", Enumerable.Range(0, 5).Select(i => new Sprite()).ToList());
            panel.SetActive(true);
            EngineLoop.Step();
            return game;
        }

        private static List<Cell> Cells(TigerMinesweeperGameManager game)
        {
            var cells = new List<Cell>();
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    cells.Add(game.GetCell(x, y));
                }
            }
            return cells;
        }

        private static void Click(Cell cell, PointerEventData.InputButton button)
        {
            var e = new PointerEventData(EventSystem.current) { button = button };
            cell.OnPointerDown(e);
            cell.OnPointerUp(e);
            cell.OnPointerClick(e);
        }

        [Fact]
        public void OpeningAnEmptyCellOpensItsNeighbours()
        {
            var game = Open();
            var cells = Cells(game);
            Assert.Equal(10, cells.Count(c => c.isMine));
            var empty = cells.First(c => !c.isMine && c.adjacentMines == 0);

            Click(empty, PointerEventData.InputButton.Left);

            var pos = game.GetCellPosition(empty);
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (game.IsPositionValid(pos.x + dx, pos.y + dy))
                    {
                        Assert.True(game.GetCell(pos.x + dx, pos.y + dy).isRevealed);
                    }
                }
            }
            Assert.DoesNotContain(cells, c => c.isMine && c.isRevealed);
            Assert.False(game.IsGameOver());
        }

        [Fact]
        public void OpeningAMineLoses()
        {
            var game = Open();
            var model = GameArchitecture.Interface.GetModel<GameModel>();

            Click(Cells(game).First(c => c.isMine), PointerEventData.InputButton.Left);

            Assert.True(game.IsGameOver());
            Assert.True(Cells(game).Where(c => c.isMine).All(c => c.mineImage.gameObject.activeSelf));
            Assert.Equal(0, model.MaxTigerMinesPass.Value);
        }

        [Fact]
        public void OpeningEverySafeCellWins()
        {
            var game = Open();
            var model = GameArchitecture.Interface.GetModel<GameModel>();

            foreach (var cell in Cells(game).Where(c => !c.isMine && !c.isRevealed))
            {
                Click(cell, PointerEventData.InputButton.Left);
            }

            Assert.True(game.IsGameOver());
            Assert.Equal(1, model.MaxTigerMinesPass.Value);
        }

        [Fact]
        public void FlagChangesTheRemainingMines()
        {
            var game = Open();
            var counter = TestEnv.Get<UnityEngine.UI.Text>(game, "txtRemainingMines");
            var cell = game.GetCell(0, 0);

            Click(cell, PointerEventData.InputButton.Right);
            Assert.True(cell.isFlagged);
            Assert.Equal("9", counter.text);

            Click(cell, PointerEventData.InputButton.Left);
            Assert.False(cell.isRevealed);

            Click(cell, PointerEventData.InputButton.Right);
            Assert.Equal("10", counter.text);
        }
    }
}
