/*
 * Displays the current cat luck from GameModel as a localized description and a tier sprite. It
 * refreshes when the luck id changes and when the language changes, and both listeners are removed
 * when the object is destroyed.
 */
using QFramework;
using TMPro;
using UnityEngine;

public class ZhaoCaiMaoLuck : NormalQController {
  [SerializeField]
  private Animator animator;

  [SerializeField]
  private TextMeshPro text;

  [SerializeField]
  private SpriteRenderer spriteRenderer;

  [SerializeField]
  private Sprite noLuckSprite;

  [SerializeField]
  private Sprite specialSprite;

  [SerializeField]
  private Sprite smallLuckSprite;

  [SerializeField]
  private Sprite middleLuckSprite;

  [SerializeField]
  private Sprite bigLuckSprite;

  private void Start() {
    this.GetModel<GameModel>().CatLuckId.RegisterWithInitValue(this.UpdateShow)
      .UnRegisterWhenGameObjectDestroyed(this.gameObject);
    LocalizationManager.Instance.OnChangeLanguage.Register(() => {
      this.UpdateShow((int)this.GetModel<GameModel>().CatLuckId);
    }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
  }

  private void UpdateShow(int id) {
    // Zero or negative ids mean no luck: text is cleared, the no-luck sprite shown and the
    // animation stopped.
    if (id <= 0) {
      this.text.text = string.Empty;
      this.spriteRenderer.sprite = this.noLuckSprite;
      this.animator.enabled = false;
      return;
    }

    this.animator.enabled = true;
    LuckConfig config = ConfigLoader.GetConfig<LuckConfig>(id);
    this.text.text = LocalizationManager.Instance.Get(config.Describe, this.text);

    // Type 0 and any unknown type share the special sprite; 1 to 3 pick small, middle and big.
    switch (config.Type) {
      case 0:
      default:
        this.spriteRenderer.sprite = this.specialSprite;
        break;
      case 1:
        this.spriteRenderer.sprite = this.smallLuckSprite;
        break;
      case 2:
        this.spriteRenderer.sprite = this.middleLuckSprite;
        break;
      case 3:
        this.spriteRenderer.sprite = this.bigLuckSprite;
        break;
    }
  }
}
