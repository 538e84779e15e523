/*
 * Plays, stops, pauses and sets the volume of the scene's AudioSources, looked up by AudioType
 * from a serialized dictionary. The one instance is reached through a static field that Awake
 * sets. Sound effects and BGM have separate volume setters, and the three ground sources are
 * turned on and off as the window gains and loses focus. The BGM count and index bounds depend on
 * demo mode and on whether the Steam DLC is installed.
 */
using QFramework;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever instance woke last; it stays null until then.
    /// </summary>
    public static AudioManager Instance;

    public SerializableDictionary<AudioType, AudioSource> audioSources = new SerializableDictionary<AudioType, AudioSource>();

    private readonly int _demoBgmCount = 5;
    private readonly int _bgmCount = 21;
    private readonly int _dlcBgmCount = 6;

    private void Awake()
    {
        Instance = this;
    }

    public int GetBGMCount()
    {
        // The DLC tracks are added even in demo mode, e.g. demo with DLC gives 5 + 6 = 11, full
        // with DLC 21 + 6 = 27.
        var count = GameManager.Instance.IsDemo ? _demoBgmCount : _bgmCount;
        if (SteamManager.IsDlcInstalled())
        {
            count += _dlcBgmCount;
        }

        return count;
    }

    /// <summary>
    /// Uses a strict greater-than, so an index equal to the count is still in range: full game with
    /// DLC, 27 is in and 28 is out.
    /// </summary>
    public bool IsBgmIndexOut(int index)
    {
        // In demo mode the DLC check is skipped, so the bound stays at 5.
        if (GameManager.Instance.IsDemo)
        {
            return index > _demoBgmCount;
        }

        if (!SteamManager.IsDlcInstalled())
        {
            return index > _bgmCount;
        }

        return index > _bgmCount + _dlcBgmCount;
    }

    public void SetSoundVolum(float value)
    {
        // BGM is left alone here and set only through SetBGMVolum.
        foreach (var item in audioSources)
        {
            if (item.Key != AudioType.BGM)
            {
                switch (item.Key)
                {
                    case AudioType.Ground1:
                    case AudioType.Ground2:
                    case AudioType.Ground3:
                    case AudioType.FruitMove:
                        // The ground and fruit-move sources play at 60% of the setting, e.g. 0.5
                        // becomes 0.3.
                        item.Value.volume = value * 0.6f;
                        break;
                    default:
                        item.Value.volume = value;
                        break;
                }
            }
        }
    }

    public void PlayAudio(AudioType type)
    {
        if (audioSources.TryGetValue(type, out var source) && source != null)
        {
            source.Play();
        }
    }

    public void StopAudio(AudioType type)
    {
        if (audioSources.TryGetValue(type, out var source) && source != null)
        {
            source.Stop();
        }
    }

    public void SetVolume(AudioType type, float volume)
    {
        if (audioSources.TryGetValue(type, out var source) && source != null)
        {
            source.volume = volume;
        }
    }

    /// <summary>
    /// Turns the three ground source objects on or off with window focus; other sources keep
    /// running.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (audioSources.TryGetValue(AudioType.Ground1, out var source) && source != null)
        {
            source.transform.SetActive(focus);
        }

        if (audioSources.TryGetValue(AudioType.Ground2, out var source2) && source2 != null)
        {
            source2.transform.SetActive(focus);
        }

        if (audioSources.TryGetValue(AudioType.Ground3, out var source3) && source3 != null)
        {
            source3.transform.SetActive(focus);
        }
    }

    public void SetBGMVolum(float value)
    {
        if (audioSources.TryGetValue(AudioType.BGM, out var source) && source != null)
        {
            source.volume = value;
        }
    }

    public AudioSource GetAudioSource(AudioType type)
    {
        // A key present with a null value returns null, the same as a missing key.
        if (audioSources.TryGetValue(type, out var source))
        {
            return source;
        }

        return null;
    }

    public bool IsPlaying(AudioType type)
    {
        return audioSources.TryGetValue(type, out var source) && source != null && source.isPlaying;
    }

    public void PauseAudio(AudioType type)
    {
        if (audioSources.TryGetValue(type, out var source) && source != null)
        {
            source.Pause();
        }
    }

    public void PauseAllAudio()
    {
        foreach (var item in audioSources)
        {
            // Only sources that are playing now are paused, so stopped ones stay stopped.
            if (item.Value != null && item.Value.isPlaying)
            {
                item.Value.Pause();
            }
        }
    }

    public void UnPauseAllAudio()
    {
        foreach (var item in audioSources)
        {
            // Calls UnPause on every source that is not playing, not just the ones PauseAllAudio
            // paused.
            if (item.Value != null && !item.Value.isPlaying)
            {
                item.Value.UnPause();
            }
        }
    }
}
