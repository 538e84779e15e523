/*
 * A park hotspot that reports task parameter 1 and opens the LittleGameFruit panel when clicked.
 */
using UnityEngine;

public class ParkFruit : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 1;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGameFruit);
    }
}
