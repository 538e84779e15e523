/*
 * Holds one minesweeper cell's state and turns pointer events into its moves. A left press records
 * whether the cell was already open and shows the pressed face. The left release reveals a covered
 * cell, and the click that follows either chords a number that was open before the press or, for a
 * right click, toggles a flag. TigerMinesweeperGameManager owns the grid: it maps a cell to its
 * position, validates and returns neighbours, and tracks the remaining mine count, the face and
 * game over. Revealing a zero cell reveals its neighbours in turn, so a connected empty region
 * opens in one move.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class Cell : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
{
    public bool isMine;
    public bool isRevealed;
    public bool isFlagged;
    public int adjacentMines;
    public Action action;

    [Header("UI References")]
    public Image cellImage;      // 背景图片
    public Text numberText;      // 数字显示
    public Image flagImage;      // 旗帜图片
    public Image mineImage;      // 地雷图片

    private Button cellButton;
    private bool wasRevealed; // 按下时是否已翻开
    /// <summary>
    /// GetNumberColor stores its argument here, so after a numbered reveal it equals adjacentMines.
    /// </summary>
    public int num;
    private void Awake()
    {
        // Read only by OnPointerDown, which shows the pressed face only while this button is
        // interactable.
        cellButton = GetComponent<Button>();
        ResetCell();
    }

    /// <summary>
    /// Covers the cell and hides every overlay; isMine and adjacentMines keep their values.
    /// </summary>
    public void ResetCell()
    {
        isRevealed = false;
        isFlagged = false;
        Color normalColor;
        
        ColorUtility.TryParseHtmlString("#C0AA9D", out normalColor);// 重置颜色
        cellImage.color = normalColor; 
        numberText.gameObject.SetActive(false);
        flagImage.gameObject.SetActive(false);
        mineImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called from OnPointerUp. StartGame runs before every reveal of a covered, unflagged cell.
    /// Releasing over a flagged or open cell only restores face 0 after the pressed face set in
    /// OnPointerDown.
    /// </summary>
    void OnLeftClick()
    {
        if (!isFlagged && !isRevealed)
        {
            TigerMinesweeperGameManager.Instance.StartGame();
            Reveal();
        }
        else
        {
            TigerMinesweeperGameManager.Instance.SetFace(0);
        }
    }

    public void OnRightClick()
    {
        if (!isRevealed)
        {
            ToggleFlag();
        }
    }

    public void Reveal()
    {
        // isRevealed is set before any recursion, so the flood fill never comes back to this cell,
        // and flagged cells stop it.
        if (isRevealed || isFlagged) return;

        isRevealed = true;
        cellImage.color = Color.white; // 设置为白色背景

        Debug.Log("点击方块", this);

        if (isMine)
        {
            mineImage.gameObject.SetActive(true);
            // A mine ends the game as a loss, and no win check or face reset follows.
            TigerMinesweeperGameManager.Instance.GameOver(false); // 游戏结束，玩家失败
        }
        else
        {
            if (adjacentMines > 0)
            {
                numberText.text = adjacentMines.ToString();
                numberText.gameObject.SetActive(true);
                numberText.color = GetNumberColor(adjacentMines);
            }
            else
            {
                // A zero cell has no mine nearby, so its neighbours open too; each one runs this
                // method again and may spread further.
                RevealAdjacentCells();
            }

            // 检查是否达成胜利条件
            TigerMinesweeperGameManager.Instance.CheckWinCondition();
            // The win check runs on every non-mine reveal, including each one inside a flood fill;
            // if it ends the game, the face it set is kept.
            if (!TigerMinesweeperGameManager.Instance.IsGameOver())//游戏没有结束-就正常表情
            {
                TigerMinesweeperGameManager.Instance.SetFace(0);
            }
            
        }
    }

    /// <summary>
    /// Maps a count from 1 to 8 to a text colour; any other value gives black.
    /// </summary>
    Color GetNumberColor(int number)
    {
        num = number;
        switch (number)
        {
            case 1: return Color.blue;
            case 2:
                Color color; // 创建Color变量
                ColorUtility.TryParseHtmlString("#14C86E", out color);
                return  color;
            case 3: return Color.red;
            case 4: return Color.magenta;
            case 5: return Color.yellow;
            case 6: return Color.cyan;
            case 7: return Color.black;
            case 8: return Color.gray;
            default: return Color.black;
        }
    }

    /// <summary>
    /// Flagging lowers the remaining-mine counter by one and unflagging raises it by one, so every
    /// toggle changes the counter exactly once.
    /// </summary>
    public void ToggleFlag()
    {
        isFlagged = !isFlagged;
        flagImage.gameObject.SetActive(isFlagged);
        AudioManager.Instance.PlayAudio(AudioType.ClickBell);
        // 更新剩余地雷数
        TigerMinesweeperGameManager.Instance.UpdateRemainingMines(isFlagged ? -1 : 1);
    }

    /// <summary>
    /// Opens the surrounding cells that are in bounds, covered and unflagged; IsPositionValid drops
    /// positions off the board.
    /// </summary>
    void RevealAdjacentCells()
    {
        Vector2Int pos = TigerMinesweeperGameManager.Instance.GetCellPosition(this);
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0) continue;

                int checkX = pos.x + x;
                int checkY = pos.y + y;

                if (TigerMinesweeperGameManager.Instance.IsPositionValid(checkX, checkY))
                {
                    Cell adjacentCell = TigerMinesweeperGameManager.Instance.GetCell(checkX, checkY);
                    if (!adjacentCell.isRevealed && !adjacentCell.isFlagged)
                    {
                        adjacentCell.Reveal();
                    }
                }
            }
        }
    }

    /// <summary>
    /// On a left release over a revealed number, OnPointerUp also fires, but there it only resets
    /// the face. Only a number already revealed when pressed chords, not one this click revealed.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (wasRevealed && isRevealed && !isMine && adjacentMines > 0 && eventData.button == PointerEventData.InputButton.Left)
        {
            OnNumberClick();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            OnRightClick();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (TigerMinesweeperGameManager.Instance.IsGameOver())
        {
            return;
        }
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftClick();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Captured before the release is handled, so OnPointerClick can tell a number that was
        // already open from one this press opened.
        wasRevealed = isRevealed;
        if (eventData.button == PointerEventData.InputButton.Left && cellButton.interactable && !TigerMinesweeperGameManager.Instance.IsGameOver())
        {
            TigerMinesweeperGameManager.Instance.SetFace(1);
        }
    }

    /// <summary>
    /// Chording on an open number. The unrevealed count includes flagged neighbours, and
    /// unFlaggedCells holds every covered neighbour, flagged or not.
    /// </summary>
    public void OnNumberClick()
    {
        if (TigerMinesweeperGameManager.Instance.IsGameOver())
        {
            return;
        }
        if (!isRevealed || isMine || adjacentMines == 0) return;

        // 获取周围格子
        List<Cell> adjacentCells = GetAdjacentCells();
        int unrevealedCount = 0;
        int flaggedCount = 0;
        List<Cell> unFlaggedCells = new List<Cell>();
        // 计算周围未翻开的格子数量和已标记的格子数量
        foreach (var cell in adjacentCells)
        {
            if (!cell.isRevealed)
            {
                unrevealedCount++;
                
                unFlaggedCells.Add(cell);
                if (cell.isFlagged)
                {
                    flaggedCount++;
                }
            }
        }

        // 情况一：未翻开的格子数量等于数字
        if (unrevealedCount == adjacentMines)
        {
            // 自动标旗子到剩余的未标记格子
            foreach (var cell in unFlaggedCells)
            {
                // Example: a 2 with exactly two covered neighbours, one of them flagged, flags the
                // other, and the counter drops by one.
                if (!cell.isFlagged)
                {
                    cell.ToggleFlag();
                }
            }
        }
        // 情况二：已标记的旗子数量等于数字
        else if (flaggedCount == adjacentMines)
        {
            // 自动翻开剩余的未翻开的格子
            foreach (var cell in unFlaggedCells)
            {
                // Example: a 1 with three covered neighbours, one of them flagged, opens the other
                // two; if the flag sits on a safe cell, one of them can be a mine and end the
                // game.
                if (!cell.isFlagged)
                {
                    cell.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Uses the same neighbour walk as RevealAdjacentCells but only collects the in-bounds cells,
    /// open or not, into a new list of at most eight.
    /// </summary>
    List<Cell> GetAdjacentCells()
    {
        List<Cell> adjacentCells = new List<Cell>();
        Vector2Int pos = TigerMinesweeperGameManager.Instance.GetCellPosition(this);
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0) continue;

                int checkX = pos.x + x;
                int checkY = pos.y + y;

                if (TigerMinesweeperGameManager.Instance.IsPositionValid(checkX, checkY))
                {
                    adjacentCells.Add(TigerMinesweeperGameManager.Instance.GetCell(checkX, checkY));
                }
            }
        }
        return adjacentCells;
    }
}
