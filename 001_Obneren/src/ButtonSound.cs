/*
 * Holds a serialized array of audio clips and a two-value Type enum.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public AudioClip[] audioClips;

    public enum Type
    {
        Def,
        Gratz,
    }
}
