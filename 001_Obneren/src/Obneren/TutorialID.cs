/*
 * Tutorial IDs for this namespace: None or FirstLevel.
 */
namespace Obneren
{
    public enum TutorialID
    {
        None,
        FirstLevel
    }
}
