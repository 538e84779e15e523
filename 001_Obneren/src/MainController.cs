using UnityEngine;

/// <summary>
/// Joins the tetris board (TetrisController) to its reward panel (Tetris): starts and stops a
/// round, and hands the board's score and speed level to the panel as they change; the best score
/// is kept in GameModel.MaxTetrisScore.
/// </summary>
public class MainController : MonoBehaviour
{
    [SerializeField] private TetrisController board;

    private bool boardStarted;
    private int lastScore;
    private int lastSpeedLevel;

    /// <summary>
    /// The board only plays between Restart and SetOver.
    /// </summary>
    private void Awake()
    {
        board.enabled = false;
    }

    public void OnReplayClick()
    {
        board.gameOverPanel.SetActive(false);
        lastScore = 0;
        lastSpeedLevel = 1;
    }

    /// <summary>
    /// The first round begins in the board's own Start, once it is enabled; later ones restart it.
    /// </summary>
    public void Restart()
    {
        if (boardStarted)
        {
            board.RestartGame();
        }
        boardStarted = true;
        board.enabled = true;
    }

    public void SetOver()
    {
        board.enabled = false;
    }

    private void Update()
    {
        if (!board.enabled || Tetris.instance == null)
        {
            return;
        }

        // Seconds per fall drop by 0.05 a step from 1, so each step is one speed level.
        int speedLevel = Mathf.RoundToInt((1f - board.FallSpeed) / 0.05f) + 1;
        if (speedLevel != lastSpeedLevel)
        {
            lastSpeedLevel = speedLevel;
            Tetris.instance.SetSpeedLevel(speedLevel);
        }

        if (board.Score != lastScore)
        {
            lastScore = board.Score;
            var gameModel = GameArchitecture.Interface.GetModel<GameModel>();
            if (lastScore > gameModel.MaxTetrisScore.Value)
            {
                gameModel.MaxTetrisScore.Value = lastScore;
            }
            Tetris.instance.SetScore(lastScore);
        }

        if (board.IsOver)
        {
            SetOver();
        }
    }
}
