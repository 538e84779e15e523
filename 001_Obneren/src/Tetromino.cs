/*
 * Holds one piece's board position, rotation and the Image cells that draw it, and defers every
 * rule to the TetrisController passed to Initialize. Board y grows downward and position is the
 * top-left corner of the shape's box. Each Image is matched to a shape cell by scan order, so
 * Initialize and UpdateVisual must walk the shape the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Tetromino : MonoBehaviour
{
    public TetrominoType Type { get; set; }
    private TetrisController game;
    private List<Image> cells = new List<Image>();
    /// <summary>
    /// Board coordinates of the shape box's corner; y can be negative while the piece is above the
    /// board.
    /// </summary>
    private Vector2Int position;
    private int rotation;

    /// <summary>
    /// Must run before the other methods, since they all go through game.
    /// </summary>
    public void Initialize(TetrisController game, TetrominoType type, Vector2Int spawnPosition)
    {
        this.game = game;
        Type = type;
        position = spawnPosition;
        rotation = 0;

        var shape = game.GetShape(type);
        int size = shape.GetLength(0);

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Images are added in row-major order of the unrotated shape; UpdateVisual pairs
                // cellIndex with shape cells in this same order.
                if (shape[y, x] == 1)
                {
                    Image cell = Instantiate(game.cellPrefab, transform);
                    cell.color = game.GetColor(type);
                    cell.raycastTarget = false; // Make tetromino cells non-interactable
                    cells.Add(cell);
                }
            }
        }

        UpdateVisual();
    }

    public bool Move(Vector2Int direction)
    {
        // Vector2Int.down has y = -1, but board y grows downward, so a downward request becomes +1
        // y; left and right pass through unchanged.
        Vector2Int newPosition = position + (direction == Vector2Int.down ? Vector2Int.up : direction);
        if (game.IsValidPosition(this, newPosition, rotation))
        {
            position = newPosition;
            UpdateVisual();
            return true;
        }
        return false;
    }

    public void Rotate()
    {
        // No other placement is tried: if the turned shape does not fit where it is, rotation
        // stays as it was.
        int newRotation = (rotation + 1) % 4;
        if (game.IsValidPosition(this, position, newRotation))
        {
            rotation = newRotation;
            UpdateVisual();
        }
    }

    public void UpdateVisual()
    {
        var shape = game.GetShape(Type);
        int size = shape.GetLength(0);
        int cellIndex = 0;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                if (shape[y, x] == 1)
                {
                    var rotated = game.RotatePosition(new Vector2Int(y, x), size, rotation);
                    Vector2Int cellPos = position + rotated;
                    
                    // Use anchored position directly from game grid
                    RectTransform cellRT = cells[cellIndex].GetComponent<RectTransform>();
                    // Cells off the board, such as those above row 0 after spawning, are placed at
                    // Vector2.zero.
                    cellRT.anchoredPosition = game.GetCellPosition(cellPos.x, cellPos.y);
                    cellIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Returns the board coordinates of the occupied cells for the lock and game-over checks;
    /// entries can have negative y.
    /// </summary>
    public List<Vector2Int> GetCells()
    {
        List<Vector2Int> cells = new List<Vector2Int>();
        var shape = game.GetShape(Type);
        int size = shape.GetLength(0);

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                if (shape[y, x] == 1)
                {
                    Vector2Int rotated = game.RotatePosition(new Vector2Int(y, x), size, rotation);
                    cells.Add(position + rotated);
                }
            }
        }
        return cells;
    }
}
