namespace Obneren.ScrewPuzzle
{
    public class InitSettings
    {
    }
}
