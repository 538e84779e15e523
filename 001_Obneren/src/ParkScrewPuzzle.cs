/// <summary>
/// A park hotspot that reports task parameter 6 and opens ScrewPuzzlePanel, passing false as the
/// second argument.
/// </summary>
public class ParkScrewPuzzle : SceneClickable
{
    protected override int GetTaskParam()
    {
        return 6;
    }

    protected override void OpenPanel()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.ScrewPuzzlePanel, false);
    }
}
