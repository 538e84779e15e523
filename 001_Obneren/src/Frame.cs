/*
 * Swaps this object's sprite for the frame image of the active theme, once at start and again on
 * each theme change, until the object is destroyed.
 */
using QFramework;
using UnityEngine;
using UnityEngine.Serialization;

public class Frame : NormalQController
{
    private void Start()
    {
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            this.GetComponent<SpriteRenderer>().sprite =
                ResManager.Instance.Load<Sprite>($"Icon/场景/框架/框架{id}");
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
    }
}
