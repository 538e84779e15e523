/*
 * Fills a placeable item's display from its config: the localized name goes on the label, and
 * every listed renderer gets the same sprite.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class PlaceableItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private List<SpriteRenderer> sprite;

    public void Init(ItemConfig config)
    {
        itemName.text = LocalizationManager.Instance.Get(config.Name, itemName);
        foreach (SpriteRenderer s in sprite)
        {
            // SpritePath is used unless it is null, empty or whitespace; then IconPath is used
            // instead.
            s.sprite = ResManager.Instance.Load<Sprite>(string.IsNullOrWhiteSpace(config.SpritePath) ? config.IconPath : config.SpritePath);
        }
    }
}
