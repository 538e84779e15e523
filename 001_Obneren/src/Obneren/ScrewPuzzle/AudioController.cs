using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// The puzzle's sounds, played through the game's AudioManager.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        public static class AudioClips
        {
            public const global::AudioType levelComplete = global::AudioType.SmallGameWin;
        }

        public static void PlaySound(global::AudioType sound)
        {
            AudioManager.Instance.PlayAudio(sound);
        }
    }
}
