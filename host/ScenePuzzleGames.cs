// The parts of the sheep match, screw puzzle, tetris and minesweeper panels that their code reads:
// the controllers and views in the panels' fields, live under their panels, and the face's sprites.
using System;
using System.Linq;
using Obneren.ScrewPuzzle;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scene
    {
        /// <summary>
        /// Sheep match: the board (GameController) and its power-ups (PUController). Screw puzzle:
        /// the game controller with the controllers its Awake caches, and the power-up buttons'
        /// controller. Tetris: MainController with its board (TetrisController), the panel's
        /// Sound and its game-over view. Minesweeper: the face with a sprite for each EM_Face,
        /// which SetFace indexes.
        /// </summary>
        static partial void BuildPuzzleGames(UIManager ui)
        {
            var sheep = ui.SheepMatchPanel.GetComponent<SheepMatchPanel>();
            Set(sheep, "gameController", Child(sheep.transform, "GameController", typeof(GameController)).GetComponent<GameController>());
            Set(sheep, "puController", Child(sheep.transform, "PUController", typeof(PUController)).GetComponent<PUController>());

            var screw = ui.ScrewPuzzlePanel.GetComponent<ScrewPuzzlePanel>();
            Set(screw, "gameController", Child(screw.transform, "ScrewGameController", typeof(ScrewGameController),
                typeof(ParticlesController), typeof(FloatingTextController), typeof(ScrewLevelController),
                typeof(ScrewPUController), typeof(SkinController)).GetComponent<ScrewGameController>());
            Set(screw, "puUIController", Child(screw.transform, "PUUIController", typeof(PUUIController)).GetComponent<PUUIController>());

            var tetris = ui.LittleGameTetris.GetComponent<Tetris>();
            var main = Child(tetris.transform, "MainController", typeof(MainController)).GetComponent<MainController>();
            Set(main, "board", Child(main.transform, "TetrisController", typeof(TetrisController)).GetComponent<TetrisController>());
            Set(tetris, "mainController", main);
            Child(tetris.transform, "Sound", typeof(Sound));
            tetris.GameOver = Child(tetris.transform, "GameOver", typeof(TetrisGameOver)).GetComponent<TetrisGameOver>();

            var mines = ui.LittleGameTigerMines.GetComponent<TigerMinesweeperGameManager>();
            var face = Child(mines.transform, "Face", typeof(Image), typeof(TigerMinesFace)).GetComponent<TigerMinesFace>();
            Set(face, "lstFaces", Enum.GetNames(typeof(TigerMinesFace.EM_Face)).Select(name => new Sprite { name = name }).ToList());
            Set(mines, "face", face);
        }
    }
}
