using UnityEngine;

/// <summary>
/// Sound effects of the tetris panel, played through the game's AudioManager.
/// </summary>
public class Sound : MonoBehaviour
{
    public static Sound instance;

    public enum Others
    {
        EndGame,
    }

    private void Awake()
    {
        instance = this;
    }

    public void Play(Others sound)
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayAudio(AudioType.SmallGameWin);
        }
    }
}
