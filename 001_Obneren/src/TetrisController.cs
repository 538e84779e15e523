/*
 * Runs a falling-block game on a 10 by 20 board drawn as a grid of UI Images, with row 0 at the
 * top and pieces falling toward larger y. Start builds the cell Images once, caches their laid-out
 * anchored positions, then starts a round. Update applies input and a timed gravity step to the
 * current Tetromino. When a downward move fails, the piece is written into the grid array, full
 * rows are removed and scored, and the queued preview piece becomes the current one. Tetromino
 * objects call back into IsValidPosition, RotatePosition, GetShape, GetColor and GetCellPosition,
 * so collision rules and coordinates live here while pieces only hold a position and a rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TetrisController : MonoBehaviour
{
    [Header("UI References")]
    public RectTransform gridLayoutParent;  // GridLayoutGroup parent
    public RectTransform gameLogicParent;   // Non-grid parent for gameplay
    public RectTransform nextPieceParent;
    public Image cellPrefab;
    public Text scoreText;
    public GameObject gameOverPanel;
    public Button restartButton;

    public const int WIDTH = 10;
    public const int HEIGHT = 20;
    
    /// <summary>
    /// Square matrices indexed [row, column]; callers take GetLength(0) as the size of both sides.
    /// IsValidPosition and the Tetromino methods feed a cell at row r, column c in as offset (r,
    /// c), so a matrix row becomes an x offset and a column a y offset before rotation.
    /// </summary>
    private Dictionary<TetrominoType, int[,]> tetrominoShapes = new Dictionary<TetrominoType, int[,]>
    {
        {
            TetrominoType.I, new int[,]
            {
                { 0,0,0,0 },
                { 1,1,1,1 },
                { 0,0,0,0 },
                { 0,0,0,0 }
            }
        },
        {
            TetrominoType.O, new int[,]
            {
                { 1,1 },
                { 1,1 }
            }
        },
        {
            TetrominoType.T, new int[,]
            {
                { 0,1,0 },
                { 1,1,1 },
                { 0,0,0 }
            }
        },
        {
            TetrominoType.J, new int[,]
            {
                { 1,0,0 },
                { 1,1,1 },
                { 0,0,0 }
            }
        },
        {
            TetrominoType.L, new int[,]
            {
                { 0,0,1 },
                { 1,1,1 },
                { 0,0,0 }
            }
        },
        {
            TetrominoType.S, new int[,]
            {
                { 0,1,1 },
                { 1,1,0 },
                { 0,0,0 }
            }
        },
        {
            TetrominoType.Z, new int[,]
            {
                { 1,1,0 },
                { 0,1,1 },
                { 0,0,0 }
            }
        }
    };

    /// <summary>
    /// Colors serve both falling cells and locked grid cells; ClearLines looks them up again from
    /// the stored grid value minus one.
    /// </summary>
    private Dictionary<TetrominoType, Color> tetrominoColors = new Dictionary<TetrominoType, Color>
    {
        { TetrominoType.I, Color.cyan },
        { TetrominoType.O, Color.yellow },
        { TetrominoType.T, new Color(0.8f, 0f, 0.8f) },
        { TetrominoType.J, Color.blue },
        { TetrominoType.L, new Color(1f, 0.5f, 0f) },
        { TetrominoType.S, Color.green },
        { TetrominoType.Z, Color.red }
    };

    /// <summary>
    /// Filled once by InitializeGrid after layout and then only read, so falling pieces can be
    /// placed on the same spots as the board Images.
    /// </summary>
    private Vector2[,] cellAnchoredPositions = new Vector2[WIDTH, HEIGHT];
    private Image[,] gridCells = new Image[WIDTH, HEIGHT];
    /// <summary>
    /// 0 means empty; a locked cell holds its TetrominoType as an int plus one, so no locked value
    /// equals the empty value.
    /// </summary>
    private int[,] grid = new int[WIDTH, HEIGHT];
    private Tetromino currentTetromino;
    private Tetromino nextTetromino;
    private int score;
    /// <summary>
    /// Seconds between gravity steps; it starts at 1 and shrinks by 0.05 when a score award crosses
    /// a thousand-point boundary, down to 0.1.
    /// </summary>
    private float fallSpeed = 1f;
    private float lastFallTime;
    private bool isGameOver;
    private Vector2 gridOffset;

    public int Score => score;
    public float FallSpeed => fallSpeed;
    public bool IsOver => isGameOver;

    /// <summary>
    /// The grid must be built before InitializeGame, which recolors every entry of gridCells.
    /// </summary>
    void Start()
    {
        restartButton.onClick.AddListener(RestartGame);
        InitializeGrid();
        InitializeGame();
    }

    /// <summary>
    /// Builds the 200 cell Images under the layout parent in row-major order from the top row, so
    /// child order runs left to right, top to bottom; RestartGame does not call this again.
    /// </summary>
    void InitializeGrid()
    {
        // Clear existing cells
        foreach (Transform child in gridLayoutParent)
        {
            Destroy(child.gameObject);
        }
        
        // Create grid cells
        for (int y = 0; y < HEIGHT; y++)
        {
            for (int x = 0; x < WIDTH; x++)
            {
                Image cell = Instantiate(cellPrefab, gridLayoutParent);
                cell.name = $"Cell_{x}_{y}";
                
                // Set the pivot and anchors to match our coordinate system
                cell.rectTransform.anchorMin = new Vector2(0, 1);
                cell.rectTransform.anchorMax = new Vector2(0, 1);
                // With top-left anchors and a centered pivot, each cached anchoredPosition is the
                // cell's center measured from the parent's top-left corner.
                cell.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                
                gridCells[x, y] = cell;
            }
        }
        
        // Force layout rebuild
        Canvas.ForceUpdateCanvases();
        // Layout groups position children during a layout pass, so without this forced rebuild the
        // positions read below would not yet reflect the grid layout.
        LayoutRebuilder.ForceRebuildLayoutImmediate(gridLayoutParent);
        
        // Get and store anchored positions
        for (int y = 0; y < HEIGHT; y++)
        {
            for (int x = 0; x < WIDTH; x++)
            {
                RectTransform cellRT = gridCells[x, y].GetComponent<RectTransform>();
                cellAnchoredPositions[x, y] = cellRT.anchoredPosition;
                Debug.Log($"Cell_{x}_{y} pos: {cellRT.anchoredPosition}");
            }
        }
    }

    /// <summary>
    /// Resets board state and round counters, then spawns; it runs from Start and from RestartGame,
    /// and in both cases nextTetromino is null, so SpawnNewTetromino creates both pieces fresh.
    /// </summary>
    void InitializeGame()
    {
        // Clear grid
        for (int x = 0; x < WIDTH; x++)
        {
            for (int y = 0; y < HEIGHT; y++)
            {
                grid[x, y] = 0;
                // Dark translucent gray marks an empty cell; ClearLines uses the same color.
                gridCells[x, y].color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
            }
        }

        score = 0;
        fallSpeed = 1f;
        isGameOver = false;
        gameOverPanel.SetActive(false);

        SpawnNewTetromino();
        UpdateScore();
        // Resetting the timer here gives the first piece a full fallSpeed interval before gravity
        // acts.
        lastFallTime = Time.time;
    }

    void SpawnNewTetromino()
    {
        // Spawn x is 10 / 2 - 1 = 4 and y is -4, so the piece's box starts above the board, where
        // IsValidPosition skips collision checks.
        Vector2Int spawnPosition = new Vector2Int(Mathf.FloorToInt((float)WIDTH / 2) - 1, -4);

        // The queued preview piece is moved from the preview parent into the play area and
        // initialized at the spawn position; only the first spawn of a round creates the current
        // piece directly.
        if (nextTetromino != null)
        {
            currentTetromino = nextTetromino;
            currentTetromino.transform.SetParent(gameLogicParent, false);
            currentTetromino.Initialize(this, currentTetromino.Type, spawnPosition);
        }
        else
        {
            currentTetromino = CreateTetromino(GetRandomType(), gameLogicParent);
            currentTetromino.Initialize(this, currentTetromino.Type, spawnPosition);
        }

        // One step down from the spawn must be valid; if it hits filled cells the round ends and
        // no new preview is made.
        if (!currentTetromino.Move(Vector2Int.down))
        {
            GameOver();
            return;
        }

        nextTetromino = CreateTetromino(GetRandomType(), nextPieceParent);
        // The preview is positioned with the board's cached positions for box offset (1, 1), but
        // inside nextPieceParent.
        nextTetromino.Initialize(this, nextTetromino.Type, new Vector2Int(1, 1));
    }

    TetrominoType GetRandomType()
    {
        // The integer overload of Random.Range excludes its upper bound, so this yields 0 to 6,
        // one value per shape entry.
        return (TetrominoType)Random.Range(0, 7);
    }

    /// <summary>
    /// Type is set here because SpawnNewTetromino reads it back when calling Initialize.
    /// </summary>
    Tetromino CreateTetromino(TetrominoType type, Transform parent)
    {
        GameObject go = new GameObject($"Tetromino_{type}");
        go.transform.SetParent(parent, false);
        
        // Center the tetromino object in its parent
        RectTransform rt = go.AddComponent<RectTransform>();
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        
        Tetromino tetromino = go.AddComponent<Tetromino>();
        tetromino.Type = type;
        return tetromino;
    }

    void Update()
    {
        if (isGameOver) return;

        HandleInput();

        // Gravity runs once more than fallSpeed seconds have passed; the timer resets whether or
        // not the piece moved, so a piece locks on the first gravity step that cannot move it.
        if (Time.time - lastFallTime > fallSpeed)
        {
            if (!currentTetromino.Move(Vector2Int.down))
            {
                LockTetromino();
                ClearLines();
                SpawnNewTetromino();
                
                // Checks the newly spawned piece against the top row.
                if (IsGameOver())
                {
                    GameOver();
                }
            }
            lastFallTime = Time.time;
        }
    }

    void HandleInput()
    {
        // Only one key is handled per frame, in this priority order, and only on the frame it is
        // pressed.
        if (Input.GetKeyDown(KeyCode.LeftArrow)) currentTetromino.Move(Vector2Int.left);
        else if (Input.GetKeyDown(KeyCode.RightArrow)) currentTetromino.Move(Vector2Int.right);
        else if (Input.GetKeyDown(KeyCode.DownArrow)) currentTetromino.Move(Vector2Int.down);
        else if (Input.GetKeyDown(KeyCode.UpArrow)) currentTetromino.Rotate();
        else if (Input.GetKeyDown(KeyCode.Space)) HardDrop();
    }

    void HardDrop()
    {
        // Moves until the first invalid step, then locks at once instead of waiting for the
        // gravity timer.
        while (currentTetromino.Move(Vector2Int.down)) { }
        LockTetromino();
        ClearLines();
        SpawnNewTetromino();
        
        if (IsGameOver())
        {
            GameOver();
        }
    }

    void LockTetromino()
    {
        foreach (var pos in currentTetromino.GetCells())
        {
            // Cells still above the board (negative y) are dropped rather than stored.
            if (pos.y >= 0 && pos.y < HEIGHT)
            {
                grid[pos.x, pos.y] = (int)currentTetromino.Type + 1;
                gridCells[pos.x, pos.y].color = tetrominoColors[currentTetromino.Type];
            }
        }
    }

    void ClearLines()
    {
        int linesCleared = 0;
        
        // Row y is the top of the board because pieces move toward larger y. Clearing a row moves
        // the rows with smaller y, which are above it, one row down.
        for (int y = 0; y < HEIGHT; y++)
        {
            bool isLineFull = true;
            for (int x = 0; x < WIDTH; x++)
            {
                if (grid[x, y] == 0)
                {
                    isLineFull = false;
                    break;
                }
            }

            if (isLineFull)
            {
                // Clear the line
                for (int x = 0; x < WIDTH; x++)
                {
                    grid[x, y] = 0;
                    gridCells[x, y].color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
                }
                
                // Move lines above down
                for (int moveY = y; moveY > 0; moveY--)
                {
                    for (int x = 0; x < WIDTH; x++)
                    {
                        // Each row takes the contents of the row above it and that source is then
                        // emptied. As a result, the top row (0) ends up empty.
                        grid[x, moveY] = grid[x, moveY - 1];
                        gridCells[x, moveY].color = grid[x, moveY] == 0 
                            ? new Color(0.2f, 0.2f, 0.2f, 0.5f) 
                            : tetrominoColors[(TetrominoType)(grid[x, moveY] - 1)];
                        grid[x, moveY - 1] = 0;
                    }
                }
                
                linesCleared++;
                y--; // Check the same line index again
            }
        }

        if (linesCleared > 0)
        {
            // Points grow with the square of the rows cleared together: 1 gives 100, 2 gives 400,
            // 3 gives 900, 4 gives 1600.
            score += linesCleared * linesCleared * 100;
            UpdateScore();
            
            // Compares thousands before and after this award: going from 900 to 1300 gives 1 > 0,
            // so fallSpeed drops from 1 to 0.95; one award lowers it by a single step even if it
            // crosses more than one thousand.
            if (score / 1000 > (score - linesCleared * linesCleared * 100) / 1000)
            {
                fallSpeed = Mathf.Max(0.1f, fallSpeed - 0.05f);
            }
        }
    }

    void UpdateScore()
    {
        scoreText.text = $"Score: {score}";
    }

    /// <summary>
    /// True when any cell of the current piece is at or above row 0 while row 0 of that cell's
    /// column is filled; it reads the column's top cell, not the piece's own cell.
    /// </summary>
    bool IsGameOver()
    {
        foreach (var pos in currentTetromino.GetCells())
        {
            if (pos.y <= 0 && grid[pos.x, 0] != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Setting isGameOver makes Update return early, which stops input and gravity until
    /// RestartGame.
    /// </summary>
    void GameOver()
    {
        isGameOver = true;
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Destroys both piece objects and clears nextTetromino so SpawnNewTetromino builds a new
    /// current and preview pair; the board Images from InitializeGrid are kept and only recolored.
    /// </summary>
    public void RestartGame()
    {
        // Clear existing tetrominoes
        if (currentTetromino != null) Destroy(currentTetromino.gameObject);
        if (nextTetromino != null) Destroy(nextTetromino.gameObject);
        nextTetromino = null;

        // Reinitialize the game without recreating the grid
        InitializeGame();
    }

    /// <summary>
    /// Coordinates off the board, including the negative rows a spawning piece occupies, return
    /// Vector2.zero instead of throwing.
    /// </summary>
    public Vector2 GetCellAnchoredPosition(int x, int y)
    {
        if (x < 0 || x >= WIDTH || y < 0 || y >= HEIGHT) return Vector2.zero;
        return cellAnchoredPositions[x, y];
    }

    /// <summary>
    /// Same lookup as GetCellAnchoredPosition; Tetromino.UpdateVisual uses this one.
    /// </summary>
    public Vector2 GetCellPosition(int x, int y)
    {
        if (x < 0 || x >= WIDTH || y < 0 || y >= HEIGHT) return Vector2.zero;
        return cellAnchoredPositions[x, y];
    }

    /// <summary>
    /// Tests a candidate position and rotation without changing the piece, so Move and Rotate
    /// commit only on success. Cells above the board (negative y) pass as long as their column is
    /// in range, since there is no top boundary.
    /// </summary>
    public bool IsValidPosition(Tetromino tetromino, Vector2Int position, int rotation)
    {
        var shape = tetrominoShapes[tetromino.Type];
        int size = shape.GetLength(0);

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                if (shape[y, x] != 0)
                {
                    // The offset (row, column) is rotated inside the size-by-size box and then
                    // added to the box's board position.
                    var rotatedPos = RotatePosition(new Vector2Int(y, x), size, rotation);
                    var worldPos = position + rotatedPos;

                    // Check horizontal boundaries and bottom boundary
                    if (worldPos.x < 0 || worldPos.x >= WIDTH || worldPos.y >= HEIGHT)
                    {
                        return false;
                    }

                    // Check for collisions with existing blocks
                    if (worldPos.y >= 0 && grid[worldPos.x, worldPos.y] != 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Rotates an offset a quarter turn per step inside a size-by-size box. For size 3, rotation 1
    /// maps (0, 1) to (3 - 1 - 1, 0) = (1, 0). A negative rotation would fall to the default and
    /// return pos unchanged.
    /// </summary>
    public Vector2Int RotatePosition(Vector2Int pos, int size, int rotation)
    {
        switch (rotation % 4)
        {
            case 1: return new Vector2Int(size - 1 - pos.y, pos.x);
            case 2: return new Vector2Int(size - 1 - pos.x, size - 1 - pos.y);
            case 3: return new Vector2Int(pos.y, size - 1 - pos.x);
            default: return pos;
        }
    }

    public int[,] GetShape(TetrominoType type) => tetrominoShapes[type];
    public Color GetColor(TetrominoType type) => tetrominoColors[type];
}
