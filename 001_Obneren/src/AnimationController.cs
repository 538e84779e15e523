/*
 * Swaps the GIF shown by the attached GifPlayer for the one stored in gifDic under an
 * AnimationType key; RequireComponent ensures the GifPlayer is present for that lookup.
 */
using GifImporter;
using UnityEngine;

[RequireComponent(typeof(GifPlayer))]
public class AnimationController : MonoBehaviour
{
    public SerializableDictionary<AnimationType, Gif> gifDic = new SerializableDictionary<AnimationType, Gif>();

    public SerializableDictionary<AnimationType, string> gifPathDic = new SerializableDictionary<AnimationType, string>();

    private string _persistentDataPath;
    
    private void Awake()
    {
        _persistentDataPath = Application.persistentDataPath;
    }

    public void SetAnimation(AnimationType animationType)
    {
        GetComponent<GifPlayer>().Gif = gifDic[animationType];
    }
}
