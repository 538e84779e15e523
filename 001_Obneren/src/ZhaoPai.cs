/*
 * Keeps this object's sprite set to the sign image for the current theme id, updating it on every
 * theme change.
 */
using QFramework;
using UnityEngine;

public class ZhaoPai : NormalQController {
  private void Start() {
    this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id => {
      this.GetComponent<SpriteRenderer>().sprite =
        ResManager.Instance.Load<Sprite>($"Icon/场景/招牌/招牌{id}");
    }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
  }
}
