/// <summary>
/// A park hotspot that reports task parameter 7 and opens the LittleGame21Point panel through
/// SceneClickable.
/// </summary>
public class Park21Point : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 7;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.LittleGame21Point);
    }
}
