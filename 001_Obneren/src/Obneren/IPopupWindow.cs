/*
 * Lets callers ask whether a popup window is open.
 */
namespace Obneren
{
    public interface IPopupWindow
    {
        public bool IsOpened { get; }
    }
}
