using QFramework;
using UnityEngine;

/// <summary>
/// A scene behaviour that is a controller of GameArchitecture, so it can read the game's models.
/// </summary>
public class NormalQController : MonoBehaviour, IController
{
    public IArchitecture GetArchitecture()
    {
        return GameArchitecture.Interface;
    }

    public T GetModel<T>() where T : class, IModel
    {
        return GameArchitecture.Interface.GetModel<T>();
    }
}
