/// <summary>
/// A park hotspot that reports task parameter 5 and opens the LittleGamePoker panel through
/// SceneClickable.
/// </summary>
public class ParkPoker : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 5;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGamePoker);
    }
}
