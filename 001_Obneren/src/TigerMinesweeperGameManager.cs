using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The minesweeper panel: lays out the grid of cells, places the mines, counts each cell's
/// adjacent mines, tracks the remaining mines and the face, and ends the game on a mine or when
/// every safe cell is open. A win adds one to the current run of passes; the best run is kept in
/// GameModel.MaxTigerMinesPass.
/// </summary>
public class TigerMinesweeperGameManager : UIPanel
{
    public static TigerMinesweeperGameManager Instance;

    [SerializeField] private Button closeBtn;
    [SerializeField] private Button faceBtn;
    [SerializeField] private TigerMinesFace face;
    [SerializeField] private Text txtRemainingMines;
    [SerializeField] private Transform gridParent;
    [SerializeField] private Cell cellPrefab;
    [SerializeField] private int width = 9;
    [SerializeField] private int height = 9;
    [SerializeField] private int mineCount = 10;

    private Cell[,] cells;
    private Dictionary<Cell, Vector2Int> cellPositions = new Dictionary<Cell, Vector2Int>();
    private int remainingMines;
    private bool isStarted;
    private bool isGameOver;
    private int passCount;

    private void Awake()
    {
        Instance = this;
        closeBtn.onClick.AddListener(Hide);
        faceBtn.onClick.AddListener(NewGame);
    }

    private void OnEnable()
    {
        NewGame();
    }

    /// <summary>
    /// Builds the grid on first use, then hides every cell and places the mines anew.
    /// </summary>
    private void NewGame()
    {
        if (cells == null)
        {
            cells = new Cell[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Cell cell = Instantiate(cellPrefab, gridParent);
                    cell.name = $"Cell_{x}_{y}";
                    cells[x, y] = cell;
                    cellPositions[cell] = new Vector2Int(x, y);
                }
            }
        }

        foreach (Cell cell in cells)
        {
            cell.isMine = false;
            cell.adjacentMines = 0;
            cell.ResetCell();
        }

        int placed = 0;
        while (placed < mineCount)
        {
            Cell cell = cells[Random.Range(0, width), Random.Range(0, height)];
            if (!cell.isMine)
            {
                cell.isMine = true;
                placed++;
            }
        }

        foreach (var pair in cellPositions)
        {
            int count = 0;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if ((dx != 0 || dy != 0) && IsPositionValid(pair.Value.x + dx, pair.Value.y + dy) &&
                        cells[pair.Value.x + dx, pair.Value.y + dy].isMine)
                    {
                        count++;
                    }
                }
            }
            pair.Key.adjacentMines = count;
        }

        isStarted = false;
        isGameOver = false;
        remainingMines = mineCount;
        txtRemainingMines.text = remainingMines.ToString();
        SetFace((int)TigerMinesFace.EM_Face.Normal);
    }

    /// <summary>
    /// Called on every reveal click; only the first one of a game counts as the start.
    /// </summary>
    public void StartGame()
    {
        if (!isStarted)
        {
            isStarted = true;
            AudioManager.Instance.PlayAudio(AudioType.GameStart);
        }
    }

    public void SetFace(int emFace)
    {
        face.SetFace(emFace);
    }

    public void GameOver(bool isWin)
    {
        if (isGameOver)
        {
            return;
        }
        isGameOver = true;
        if (isWin)
        {
            passCount++;
            var gameModel = this.GetModel<GameModel>();
            if (passCount > gameModel.MaxTigerMinesPass.Value)
            {
                gameModel.MaxTigerMinesPass.Value = passCount;
            }
            SetFace((int)TigerMinesFace.EM_Face.Win);
            AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
        }
        else
        {
            passCount = 0;
            foreach (Cell cell in cells)
            {
                if (cell.isMine)
                {
                    cell.mineImage.gameObject.SetActive(true);
                }
            }
            SetFace((int)TigerMinesFace.EM_Face.Dead);
            AudioManager.Instance.PlayAudio(AudioType.SmallGameLose);
        }
    }

    public void CheckWinCondition()
    {
        foreach (Cell cell in cells)
        {
            if (!cell.isMine && !cell.isRevealed)
            {
                return;
            }
        }
        GameOver(true);
    }

    public bool IsGameOver()
    {
        return isGameOver;
    }

    public void UpdateRemainingMines(int change)
    {
        remainingMines += change;
        txtRemainingMines.text = remainingMines.ToString();
    }

    public Vector2Int GetCellPosition(Cell cell)
    {
        return cellPositions[cell];
    }

    public bool IsPositionValid(int x, int y)
    {
        return x >= 0 && x < width && y >= 0 && y < height;
    }

    public Cell GetCell(int x, int y)
    {
        return cells[x, y];
    }
}
