/*
 * A park hotspot that reports task parameter 3 and opens the LittleGameBigPizza panel when
 * clicked.
 */
using UnityEngine;

public class ParkPizza : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 3;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGameBigPizza);
    }
}
