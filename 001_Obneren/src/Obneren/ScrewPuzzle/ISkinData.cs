/*
 * Declares a single read-only flag telling whether a skin is unlocked.
 */
namespace Obneren.ScrewPuzzle
{
    public interface ISkinData
    {
        bool IsUnlocked { get; }
    }
}
