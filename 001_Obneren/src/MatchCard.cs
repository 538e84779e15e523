using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One card of the sheep match. It has a kind and a layer of the board; a click on it asks the
/// board to pick it. A card is covered while one of the cards above it (CoveredBy) is still on
/// the board.
/// </summary>
public class MatchCard : MonoBehaviour, IPointerClickHandler
{
    public int Kind { get; private set; }
    public int Layer { get; private set; }

    /// <summary>
    /// The cards of higher layers that overlap this one.
    /// </summary>
    public List<MatchCard> CoveredBy { get; } = new List<MatchCard>();

    private Image _icon;
    private Action<MatchCard> _onClick;

    private void Awake()
    {
        _icon = GetComponent<Image>();
    }

    public void Init(int kind, int layer, Sprite sprite, Action<MatchCard> onClick)
    {
        Layer = layer;
        _onClick = onClick;
        SetKind(kind, sprite);
    }

    public void SetKind(int kind, Sprite sprite)
    {
        Kind = kind;
        _icon.sprite = sprite;
    }

    /// <summary>
    /// A covered card is shown darker.
    /// </summary>
    public void SetCovered(bool covered)
    {
        _icon.color = covered ? Color.gray : Color.white;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _onClick?.Invoke(this);
    }
}
