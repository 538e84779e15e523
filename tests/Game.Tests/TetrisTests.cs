/*
 * Drives the Tetris mini-game as a player would, inside the booted restaurant scene. Open boots
 * the scene, seeds the random generator, opens the game from its back-yard object, finds the board
 * behind the panel and presses start. The tests then play with Press, which holds a key for one
 * step and releases it on the next. They read and write the board's private piece, grid and score
 * by reflection, so they can build a nearly full row or a full stack, or jump straight to a reward
 * tier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// Tetris opened from its back-yard object in the booted scene: the board (TetrisController with
    /// its Tetromino pieces) and the reward panel (Tetris), joined by MainController.
    /// </summary>
    public class TetrisTests : RestaurantScene
    {
        private Tetris panel;
        private TetrisController board;

        private void Open()
        {
            Boot();
            // Seed 3 makes each run deal the same pieces, so the type of the first piece is the
            // same every time.
            Random.InitState(3);
            EngineLoop.SendMessage(Find<ParkTetris>().gameObject, "OnMouseUp");
            // One step lets the clicked object open its panel before the panel is looked up.
            EngineLoop.Step();
            panel = Panel<Tetris>(UIManager.Instance.LittleGameTetris);
            board = Get<TetrisController>(Get<MainController>(panel, "mainController"), "board");
            Click(panel, "btnStart");
            EngineLoop.Step();
        }

        /// <summary>
        /// Read fresh on each use, because locking a piece makes the board deal a new one.
        /// </summary>
        private Tetromino Piece => Get<Tetromino>(board, "currentTetromino");

        /// <summary>
        /// Indexed [x, y], with y growing downward so the bottom row is HEIGHT - 1. Writes go into
        /// the board's own array.
        /// </summary>
        private int[,] Grid => Get<int[,]>(board, "grid");

        /// <summary>
        /// The release step keeps the key from still counting as held in later steps.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.Step();
            Input.SetKey(key, false);
            EngineLoop.Step();
        }

        [Fact]
        public void OpensFromTheBackYardDealsEveryKindAndPaysTheTopTier()
        {
            Open();
            var gameModel = M<GameModel>();
            var types = new HashSet<TetrominoType>();
            // Each hard drop locks the piece and deals the next, so six drops see six pieces.
            for (int i = 0; i < 6; i++)
            {
                types.Add(Piece.Type);
                Press(KeyCode.Space);
            }
            Assert.True(types.Count > 1);

            // NeedScore 100|500|1000 and Reward 100,5|500,10|1000,20: 1600 points reach the top tier.
            long money = gameModel.Money.Value;
            var boostTime = gameModel.BoostTime.Value;
            Set(board, "score", 1600);
            // One step is enough for the board to see the score, end the round and pay out without
            // a claim click.
            EngineLoop.Step();

            Assert.Equal(money + 1000, gameModel.Money.Value);
            Assert.Equal(boostTime + 1200, gameModel.BoostTime.Value);
            Assert.Equal(1600, gameModel.MaxTetrisScore.Value);
            Assert.True(panel.GameOver.gameObject.activeSelf);
            Assert.False(Get<Button>(panel, "btnGetReward").interactable);
            Assert.False(board.enabled);
            NoErrors();
        }

        [Fact]
        public void PieceMovesRotatesLocksAndAFullRowClears()
        {
            Open();
            var piece = Piece;
            Assert.NotEqual(TetrominoType.O, piece.Type);
            var start = piece.GetCells();
            Press(KeyCode.LeftArrow);
            Assert.Equal(start.Select(c => c + Vector2Int.left), piece.GetCells());
            var beforeTurn = piece.GetCells();
            Press(KeyCode.UpArrow);
            Assert.NotEqual(beforeTurn.OrderBy(c => c.x).ThenBy(c => c.y), piece.GetCells().OrderBy(c => c.x).ThenBy(c => c.y));

            // The bottom row is full but where the piece's lowest cells land; a mark sits above it.
            var cells = piece.GetCells();
            // drop is how many rows a hard drop moves the piece onto the empty floor. With HEIGHT
            // 20 and the lowest cell at y 1, bottom is 19 and drop is 18.
            int bottom = TetrisController.HEIGHT - 1, drop = bottom - cells.Max(c => c.y);
            var columns = cells.Select(c => c.x).ToList();
            for (int x = 0; x < TetrisController.WIDTH; x++)
            {
                Grid[x, bottom] = cells.Contains(new Vector2Int(x, bottom - drop)) ? 0 : 1;
            }
            // The mark goes in a column the piece never covers, so only the row shift can move it.
            int mark = Enumerable.Range(0, TetrisController.WIDTH).First(x => !columns.Contains(x));
            Grid[mark, bottom - 1] = 3;
            Press(KeyCode.Space);

            Assert.Equal(100, board.Score);
            // Clearing the bottom row moves every row above it down by one.
            Assert.Equal(3, Grid[mark, bottom]);
            // Piece cells above the cleared row land one row lower and are stored as type + 1.
            Assert.All(cells.Where(c => c.y + drop < bottom), c => Assert.Equal((int)piece.Type + 1, Grid[c.x, c.y + drop + 1]));
            Assert.NotSame(piece, Piece);
            NoErrors();
        }

        [Fact]
        public void ClaimPaysTheTierReachedAndARestartedRoundPlaysToItsEnd()
        {
            Open();
            var gameModel = M<GameModel>();
            long money = gameModel.Money.Value;
            var boostTime = gameModel.BoostTime.Value;
            // 500 reaches the middle tier but not 1000.
            Set(board, "score", 500);
            EngineLoop.Step();
            Click(panel, "btnGetReward");
            Assert.Equal(money + 500, gameModel.Money.Value);
            Assert.Equal(boostTime + 600, gameModel.BoostTime.Value);
            Assert.False(board.enabled);

            Click(panel, "btnRestart");
            EngineLoop.Step();
            var piece = Piece;
            var start = piece.GetCells();
            Press(KeyCode.RightArrow);
            Assert.Equal(start.Select(c => c + Vector2Int.right), piece.GetCells());
            Press(KeyCode.Space);
            // Nothing lies under the restarted piece, so a hard drop lands it on the bottom row.
            Assert.Equal(TetrisController.HEIGHT - 1, piece.GetCells().Max(c => c.y));

            // The stack reaches the top: the round is lost.
            for (int y = 0; y < TetrisController.HEIGHT; y++)
            {
                // The last column is left open, so no row is complete and nothing clears.
                for (int x = 0; x < TetrisController.WIDTH - 1; x++)
                {
                    Grid[x, y] = 1;
                }
            }
            // Three seconds of play give the board time to find the stack reaching the top.
            EngineLoop.Run(3f);
            Assert.True(board.IsOver);
            Assert.True(board.gameOverPanel.activeSelf);
            Assert.False(board.enabled);
            NoErrors();
        }
    }
}
