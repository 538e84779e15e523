namespace Obneren.ScrewPuzzle
{
    public class UIMainMenu : UIPage
    {
    }
}
