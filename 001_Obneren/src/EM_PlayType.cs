/// <summary>
/// Two playback states for music: playing (0) or paused (1).
/// </summary>
public enum EM_PlayType
{
    Play = 0,
    Pause = 1,
}
