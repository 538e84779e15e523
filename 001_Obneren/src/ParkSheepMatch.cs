/// <summary>
/// A park hotspot that reports task parameter 8 and opens SheepMatchPanel when clicked through
/// SceneClickable.
/// </summary>
public class ParkSheepMatch : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 8;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.SheepMatchPanel);
    }
}
