/*
 * A park hotspot that reports task parameter 2 and opens the LittleGameTigerMines panel when
 * clicked.
 */
using UnityEngine;

public class ParkTigerMines : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 2;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGameTigerMines);
    }
}
