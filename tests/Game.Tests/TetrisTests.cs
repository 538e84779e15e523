using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tetris board (TetrisController with its Tetromino pieces) and its reward panel (Tetris),
    /// joined by MainController as the panel's scene holds them.
    /// </summary>
    public class TetrisTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private static TetrisController NewBoard()
        {
            TestEnv.Reset();
            Random.InitState(3);
            var board = TestEnv.Create<TetrisController>();
            EngineLoop.Step();
            return board;
        }

        private static Tetromino Piece(TetrisController board)
        {
            return board.gameLogicParent.GetComponentsInChildren<Tetromino>().Last();
        }

        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.Step();
            Input.SetKey(key, false);
            EngineLoop.Step();
        }

        private static int[,] Grid(TetrisController board)
        {
            return TestEnv.Get<int[,]>(board, "grid");
        }

        [Fact]
        public void PieceMovesRotatesAndLocks()
        {
            var board = NewBoard();
            var piece = Piece(board);
            Assert.NotEqual(TetrominoType.O, piece.Type);
            var start = piece.GetCells();

            Press(KeyCode.LeftArrow);
            Assert.Equal(start.Select(c => c + Vector2Int.left), piece.GetCells());

            var beforeTurn = piece.GetCells();
            Press(KeyCode.UpArrow);
            Assert.NotEqual(beforeTurn.OrderBy(c => c.x).ThenBy(c => c.y), piece.GetCells().OrderBy(c => c.x).ThenBy(c => c.y));

            var landed = piece.GetCells();
            Press(KeyCode.Space);
            var grid = Grid(board);
            int drop = TetrisController.HEIGHT - 1 - landed.Max(c => c.y);
            Assert.All(landed, c => Assert.Equal((int)piece.Type + 1, grid[c.x, c.y + drop]));
            Assert.NotSame(piece, Piece(board));
        }

        [Fact]
        public void FullRowClearsScoresAndDropsTheRowsAbove()
        {
            var board = NewBoard();
            var grid = Grid(board);
            int bottom = TetrisController.HEIGHT - 1;
            for (int x = 0; x < TetrisController.WIDTH; x++)
            {
                grid[x, bottom] = 1;
            }
            grid[0, bottom - 1] = 3;

            typeof(TetrisController).GetMethod("ClearLines", Private).Invoke(board, null);

            Assert.Equal(100, board.Score);
            Assert.Equal(3, grid[0, bottom]);
            Assert.Equal(0, grid[0, bottom - 1]);
            Assert.Equal(0, grid[1, bottom]);
        }

        [Fact]
        public void GameEndsWhenTheStackReachesTheTop()
        {
            var board = NewBoard();
            var grid = Grid(board);
            for (int y = 0; y < TetrisController.HEIGHT; y++)
            {
                for (int x = 0; x < TetrisController.WIDTH - 1; x++)
                {
                    grid[x, y] = 1;
                }
            }

            EngineLoop.Run(3f);

            Assert.True(board.IsOver);
            Assert.True(board.gameOverPanel.activeSelf);
        }

        [Fact]
        public void PanelPaysTheRewardTierTheScoreReached()
        {
            TestEnv.Reset();
            TestEnv.Create<GameManager>().enabled = false;
            var board = TestEnv.Create<TetrisController>();
            var mainObject = new GameObject("MainController");
            mainObject.SetActive(false);
            var main = mainObject.AddComponent<MainController>();
            TestEnv.Set(main, "board", board);
            mainObject.SetActive(true);
            var panel = TestEnv.Create<Tetris>();
            TestEnv.Set(panel, "mainController", main);
            EngineLoop.Step();

            var gameModel = GameArchitecture.Interface.GetModel<GameModel>();
            long money = gameModel.Money.Value;
            var boostTime = gameModel.BoostTime.Value;
            var buttons = TestEnv.Get<UnityEngine.UI.Button>(panel, "btnStart");
            buttons.onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.False(board.IsOver);

            // NeedScore 100|500|1000 and Reward 100,5|500,10|1000,20: 500 points reach the tier paying 500 gold and 10 minutes.
            TestEnv.Set(board, "score", 500);
            EngineLoop.Step();
            var claim = TestEnv.Get<UnityEngine.UI.Button>(panel, "btnGetReward");
            Assert.True(claim.interactable);
            claim.onClick.Invoke();

            Assert.Equal(money + 500, gameModel.Money.Value);
            Assert.Equal(boostTime + 600, gameModel.BoostTime.Value);
            Assert.Equal(500, gameModel.MaxTetrisScore.Value);
            Assert.False(board.enabled);
        }
    }
}
