/*
 * Keeps this object's sprite on the lawn image of the active theme, updating at start and on every
 * theme change until destroyed.
 */
using QFramework;
using UnityEngine;

public class Grass : NormalQController
{
    private void Start()
    {
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            this.GetComponent<SpriteRenderer>().sprite =
                ResManager.Instance.Load<Sprite>($"Icon/场景/草坪/环境{id}");
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
    }
}
