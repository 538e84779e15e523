using UnityEngine;

/// <summary>
/// Loads assets from Resources by path.
/// </summary>
public class ResManager
{
    private static ResManager _instance;

    public static ResManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResManager();
            }
            return _instance;
        }
    }

    public T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
