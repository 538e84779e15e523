/*
 * Per-item save record: ID, unlock flag and star count; constructor sets ID only.
 */
using UnityEngine;

[ES3Serializable]
public class SaveItemInfo
{
    public int ID;
    public bool IsUnlocked;
    public int Star;

    public SaveItemInfo(int id)
    {
        ID = id;
    }
}
