/*
 * Each Awake overwrites the static instance; it also holds a serialized sprite array.
 */
using UnityEngine;

public class MonoUtils : MonoBehaviour
{
    public static MonoUtils instance;
    public Sprite[] difficultySprites;
    
    void Awake()
    {
        instance = this;
    }
}
