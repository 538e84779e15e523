/*
 * Opens the minesweeper from its back-yard object in the booted scene and plays it by calling
 * Cell's pointer handlers with the left and right buttons. Random is seeded before opening, so the
 * mines are placed the same way on every run. Cells reads the 9 by 9 grid as 81 cells in row
 * order. The tests cover the mine count, flood opening, the win and loss faces, the best pass kept
 * in GameModel, restarting through the face, flags and the remaining-mine counter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The minesweeper opened from its back-yard object in the booted scene: the panel lays out
    /// the cells and the player's clicks reach them through Cell's pointer handlers.
    /// </summary>
    public class MinesweeperTests : RestaurantScene
    {
        /// <summary>
        /// Seeding comes after Boot and before the open, so the board comes from seed 5. The step
        /// lets the opened panel exist before Panel looks it up.
        /// </summary>
        private TigerMinesweeperGameManager Open()
        {
            Boot();
            Random.InitState(5);
            EngineLoop.SendMessage(Find<ParkTigerMines>().gameObject, "OnMouseUp");
            EngineLoop.Step();
            return Panel<TigerMinesweeperGameManager>(UIManager.Instance.LittleGameTigerMines);
        }

        private static List<Cell> Cells(TigerMinesweeperGameManager game)
        {
            // i % 9 is the column and i / 9 the row, so i = 10 gives cell (1, 1).
            return Enumerable.Range(0, 81).Select(i => game.GetCell(i % 9, i / 9)).ToList();
        }

        private static void Click(Cell cell, PointerEventData.InputButton button)
        {
            // Down, up and click are sent in the order a real press would produce.
            var e = new PointerEventData(EventSystem.current) { button = button };
            cell.OnPointerDown(e);
            cell.OnPointerUp(e);
            cell.OnPointerClick(e);
        }

        private static Sprite Face(TigerMinesweeperGameManager game)
        {
            return Get<TigerMinesFace>(game, "face").GetComponent<UnityEngine.UI.Image>().sprite;
        }

        [Fact]
        public void OpensFromTheBackYardAndOpeningEverySafeCellWins()
        {
            var game = Open();
            var cells = Cells(game);
            // Ten mines among the 81 cells.
            Assert.Equal(10, cells.Count(c => c.isMine));
            Assert.Equal(nameof(TigerMinesFace.EM_Face.Normal), Face(game).name);
            // An empty cell opens its neighbours.
            var empty = cells.First(c => !c.isMine && c.adjacentMines == 0);
            Click(empty, PointerEventData.InputButton.Left);
            var pos = game.GetCellPosition(empty);
            // Every cell within one step in both axes, the clicked cell included, must now be
            // open.
            Assert.All(cells.Where(c => Mathf.Abs(game.GetCellPosition(c).x - pos.x) <= 1 && Mathf.Abs(game.GetCellPosition(c).y - pos.y) <= 1),
                c => Assert.True(c.isRevealed));
            Assert.DoesNotContain(cells, c => c.isMine && c.isRevealed);

            // Only closed safe cells are clicked, so the win comes from opening the last one.
            foreach (var cell in cells.Where(c => !c.isMine && !c.isRevealed))
            {
                Click(cell, PointerEventData.InputButton.Left);
            }

            Assert.True(game.IsGameOver());
            Assert.Equal(nameof(TigerMinesFace.EM_Face.Win), Face(game).name);
            // A win sets the best pass to 1. The loss test leaves it at 0.
            Assert.Equal(1, M<GameModel>().MaxTigerMinesPass.Value);
            NoErrors();
        }

        [Fact]
        public void OpeningAMineLosesAndTheFaceStartsANewGame()
        {
            var game = Open();

            Click(Cells(game).First(c => c.isMine), PointerEventData.InputButton.Left);

            Assert.True(game.IsGameOver());
            // A loss shows every mine's image.
            Assert.True(Cells(game).Where(c => c.isMine).All(c => c.mineImage.gameObject.activeSelf));
            Assert.Equal(nameof(TigerMinesFace.EM_Face.Dead), Face(game).name);
            Assert.Equal(0, M<GameModel>().MaxTigerMinesPass.Value);
            // The face button starts a new game: it is no longer over and every cell is closed.
            Click(game, "faceBtn");
            Assert.False(game.IsGameOver());
            Assert.DoesNotContain(Cells(game), c => c.isRevealed);
            NoErrors();
        }

        [Fact]
        public void OpeningANumberNextToAFlagOpensOnlyThatCell()
        {
            var game = Open();
            var cells = Cells(game);
            var number = cells.First(c => !c.isMine && c.adjacentMines == 1);
            var pos = game.GetCellPosition(number);
            var neighbours = cells.Where(c => c != number && Mathf.Abs(game.GetCellPosition(c).x - pos.x) <= 1
                                              && Mathf.Abs(game.GetCellPosition(c).y - pos.y) <= 1).ToList();
            // The number has adjacentMines 1, so exactly one neighbour is a mine, and that one
            // gets flagged.
            Click(neighbours.First(c => c.isMine), PointerEventData.InputButton.Right);

            // The flag satisfies the number's count, yet opening it must not open its other
            // neighbours.
            Click(number, PointerEventData.InputButton.Left);

            Assert.True(number.isRevealed);
            Assert.DoesNotContain(neighbours, c => c.isRevealed);
            NoErrors();
        }

        [Fact]
        public void FlagChangesTheRemainingMines()
        {
            var game = Open();
            var counter = Get<UnityEngine.UI.Text>(game, "txtRemainingMines");
            // Cell (0, 0) is used whether or not it is a mine. A flag lowers the counter from 10
            // to 9.
            var cell = game.GetCell(0, 0);

            Click(cell, PointerEventData.InputButton.Right);
            Assert.True(cell.isFlagged);
            Assert.Equal("9", counter.text);
            // A left click on a flagged cell leaves it closed. A second right click removes the
            // flag and the counter returns to 10.
            Click(cell, PointerEventData.InputButton.Left);
            Assert.False(cell.isRevealed);
            Click(cell, PointerEventData.InputButton.Right);
            Assert.Equal("10", counter.text);
            NoErrors();
        }
    }
}
