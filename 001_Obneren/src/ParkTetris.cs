/*
 * A park hotspot that reports task parameter 4 and opens the LittleGameTetris panel when clicked.
 */
using UnityEngine;

public class ParkTetris : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 4;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGameTetris);
    }
}
