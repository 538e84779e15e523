/*
 * Switches the window between two scale modes with one button and keeps the drag handle and window
 * position in step. Mode 1 shows the main and task panels and restores the saved WindowPos. Mode 2
 * hides them, reinitializes the UI, shows the drag canvas and move image and moves the window to
 * the saved DragPos. When a drag ends, the window position is written back to DragPos.
 */
using Kirurobo;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenScalePanel : UIPanel
{
    [SerializeField] private Button scaleButton;
    [SerializeField] private TextMeshProUGUI scaleButtonText;
    [SerializeField] private GameObject dragMoveCanvas;
    [SerializeField] private UniWindowMoveHandle moveHandle;
    [SerializeField] private GameObject moveImg;

    /// <summary>
    /// Starts at 1, the mode in which the main and task panels are shown.
    /// </summary>
    private int _scaleIndex = 1;

    public override void Start()
    {
        ShowText(_scaleIndex);
        dragMoveCanvas.SetActive(false);
        moveImg.SetActive(false);
        scaleButton.onClick.AddListener(() =>
        {
            _scaleIndex++;
            // Cycles 1 to 2 and back: from 2 the increment gives 3, which wraps to 1.
            if (_scaleIndex > 2) _scaleIndex = 1;
            GameManager.Instance.SetScreenScale(_scaleIndex);
            UIManager.Instance.MainPanel.SetActive(_scaleIndex == 1);
            UIManager.Instance.TaskPanel.SetActive(_scaleIndex == 1);
            ShowText(_scaleIndex);

            dragMoveCanvas.SetActive(!(_scaleIndex == 1));
            moveImg.SetActive(!(_scaleIndex == 1));

            if (_scaleIndex == 1)
            {
                UIManager.Instance.SetWinPos(GetModel<GameModel>().WindowPos.Value);
            }
            else
            {
                UIManager.Instance.InitUI();
                UniWindowController.current.windowPosition = GetModel<GameModel>().DragPos.Value;
            }
        });
        // The position is saved only when a drag ends, not while dragging.
        moveHandle.EndDragCallback += EndDragCallback;
    }

    void EndDragCallback()
    {
        // Kept in GameModel, so the next switch into mode 2 returns the window here.
        GetModel<GameModel>().DragPos.Value = UniWindowController.current.windowPosition;
    }

    void ShowText(int index)
    {
        scaleButtonText.text = LocalizationManager.Instance.Get(index == 1 ? 106 : 111, scaleButtonText);
    }
}
