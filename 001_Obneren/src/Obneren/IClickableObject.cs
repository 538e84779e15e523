/*
 * Click receiver with no position, unlike the ScrewPuzzle variant, which gets one.
 */
namespace Obneren
{
    public interface IClickableObject
    {
        void OnObjectClicked();
    }
}
