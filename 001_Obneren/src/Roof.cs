/*
 * Keeps this object's sprite on the roof image of the active theme, updating at start and on every
 * theme change until destroyed.
 */
using QFramework;
using UnityEngine;

public class Roof : NormalQController
{
    private void Start()
    {
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            this.GetComponent<SpriteRenderer>().sprite =
                ResManager.Instance.Load<Sprite>($"Icon/场景/屋顶/屋顶{id}");
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
    }
}
