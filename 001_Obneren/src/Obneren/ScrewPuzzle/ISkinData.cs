namespace Obneren.ScrewPuzzle
{
    public interface ISkinData
    {
    }
}
