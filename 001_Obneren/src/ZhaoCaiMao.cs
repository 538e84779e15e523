/*
 * Shows a theme-dependent two-state sprite that reacts to presses. Each time the theme id changes,
 * both state sprites are reloaded for that id and the normal one is shown. Pressing shows the
 * pressed sprite and plays the click sound chosen by clickObjType; releasing restores the normal
 * sprite and opens the cat luck panel.
 */
using QFramework;
using UnityEngine;

public class ZhaoCaiMao : NormalQController {
  [SerializeField]
  private SpriteRenderer spriteRenderer;

  [SerializeField]
  private EM_ClickObjType clickObjType;

  private Sprite normalSprite;
  private Sprite pressedSprite;

  void Start() {
    this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id => {
      this.normalSprite = ResManager.Instance.Load<Sprite>($"Icon/场景/招财猫/招财猫手抬起{id}");
      this.pressedSprite = ResManager.Instance.Load<Sprite>($"Icon/场景/招财猫/招财猫手放下{id}");
      this.spriteRenderer.sprite = this.normalSprite;
    }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
  }

  private void OnMouseDown() {
    if (GameManager.Instance.IsUIOverlay())
    {
      return;
    }
    
    if (this.pressedSprite != null) {
      if (this.clickObjType == EM_ClickObjType.Zhaocaimao) {
        // The sound is not restarted while it is still playing, so rapid clicks don't stack it.
        if (!AudioManager.Instance.IsPlaying(AudioType.ClickCat)) {
          AudioManager.Instance.PlayAudio(AudioType.ClickCat);
        }
      } else if (this.clickObjType == EM_ClickObjType.Customer) {
        if (!AudioManager.Instance.IsPlaying(AudioType.ClickCustomer)) {
          AudioManager.Instance.PlayAudio(AudioType.ClickCustomer);
        }
      }

      this.spriteRenderer.sprite = this.pressedSprite;
    }
  }

  private void OnMouseUp() {
    if (GameManager.Instance.IsUIOverlay())
    {
      return;
    }
    
    // Both handlers do nothing under a UI overlay or while their sprite is still null.
    if (this.normalSprite != null) {
      this.spriteRenderer.sprite = this.normalSprite;
      UIManager.Instance.OpenPanelOutBack(UIManager.Instance.CatLuckPanel);
    }
  }
}
