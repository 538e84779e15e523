/*
 * Separates audio into music and sound, with Music as the zero default.
 */
namespace Obneren
{
    public enum AudioType
    {
        Music = 0,
        Sound = 1
    }
}
