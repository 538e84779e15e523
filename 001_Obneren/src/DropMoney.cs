/*
 * Drives one dropped coin from spawn to pickup. Init either places it quietly near its source or
 * picks a coin sprite and plays a hop, fall and bounce tween, after which it becomes collectable,
 * and it files the coin into a grid area against GameManager's marker lists. Hovering a
 * collectable coin asks GameManager to gather drop money, and GetMoney flies the coin to the money
 * label before GameManager despawns it.
 */
using System;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.Events;

public class DropMoney : NormalQController
{
    private readonly string _goldPath = "Icon/金币/金币";
    private readonly string _silverPath = "Icon/金币/银币";
    private readonly string _copperPath = "Icon/金币/金币";

    /// <summary>
    /// Lowest world y a landing point may have; targets below it are clamped up to it.
    /// </summary>
    private float _minY = -6.718f;
    private bool _canClick;
    private SpriteRenderer _sprite;

    private int _positionXIndex;
    private int _positionYIndex;

    public int Money { get; set; }
    public bool CanClick => _canClick;
    public int Area { get; private set; }

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    public void Init(int amount, GameObject fromGo, bool showAnim = true, int coinSpriteIndex = -1, bool bIsBalcony = false)
    {
        Money = amount;
        // Without the animation the coin is collectable at once and keeps its current sprite and
        // Area 0.
        _canClick = !showAnim;
        Area = 0;
        transform.position = fromGo.transform.position;
        if (!showAnim)
        {
            transform.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f),
                UnityEngine.Random.Range(-0.1f, 0.1f), 0);
            return;
        }

        // These checks run in order and later ones overwrite: index 0 or below, or an amount of 1,
        // gets the copper path, but index 1 still gives silver and 2 gold even when the amount is
        // 1.
        if (amount == 1 || coinSpriteIndex <= 0)
        {
            _sprite.sprite = ResManager.Instance.Load<Sprite>(_copperPath);
        }

        if (coinSpriteIndex == 1)
        {
            _sprite.sprite = ResManager.Instance.Load<Sprite>(_silverPath);
        }

        if (coinSpriteIndex == 2)
        {
            _sprite.sprite = ResManager.Instance.Load<Sprite>(_goldPath);
        }

        float x = UnityEngine.Random.Range(-0.5f, 0.5f);

        Vector3 pos;
        if (bIsBalcony)
        {
            pos = this.transform.position + new Vector3(x, -0.14f, 0);
        }
        else
        {
            pos = this.transform.position + new Vector3(x, -UnityEngine.Random.Range(0.5f, 1.5f), 0);
        }
        
        if (pos.y < _minY)
        {
            pos = new Vector3(pos.x, _minY, pos.z);
        }

        float referY = UnityEngine.Random.Range(0.5f, 1f);
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOMoveY(transform.position.y + referY, 0.5f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOMove(pos, 1f).SetEase(Ease.InQuad));
        // Integer Range excludes its maximum, so there are 2 or 3 bounces, of heights 0.5, 0.25
        // and about 0.17, each taking 0.4 seconds.
        var count = UnityEngine.Random.Range(2, 4);
        for (int i = 0; i < count; i++)
        {
            var targetY = 0.5f / (i + 1);
            sequence.Append(transform.DOMoveY(pos.y + targetY, 0.2f).SetEase(Ease.OutQuad));
            sequence.Append(transform.DOMoveY(pos.y, 0.2f).SetEase(Ease.InQuad));
        }

        sequence.OnComplete(() => { _canClick = true; });
        sequence.Play();
        SetAreaIndex();
    }

    void OnMouseOver()
    {
        // Pickup triggers on hover, not click, and is ignored while UI covers the game.
        if (!_canClick) return;
        if (GameManager.Instance.IsUIOverlay()) return;

        AudioManager.Instance.PlayAudio(AudioType.CustomerPay);

        GameManager.Instance.GetAllDropMoneys(transform);
    }

    /// <summary>
    /// Clears _canClick first so hovering cannot start a second flight; after the 1-second flight
    /// the coin is despawned with its Money before onGetMoney runs.
    /// </summary>
    public void GetMoney(UnityAction onGetMoney, bool changeSave)
    {
        _canClick = false;
        Vector3 target = UIManager.Instance.MainPanel.GetComponent<MainPanel>().GetMoneyTxtPos();
        Vector3 vector3 = Camera.main.ScreenToWorldPoint(target);
        transform.DOMove(vector3, 1f).SetEase(Ease.Linear).OnComplete(() =>
        {
            GameManager.Instance.DespawnDropMoney(this.gameObject, Money, changeSave);
            onGetMoney?.Invoke();
        });
    }

    /// <summary>
    /// Each index ends as one more than the last marker the coin is beyond, so with ascending
    /// markers it counts the markers to its left or below; e.g. x index 2 and y index 1 give Area
    /// 13.
    /// </summary>
    private void SetAreaIndex()
    {
        _positionXIndex = 0;
        _positionYIndex = 0;
        var xList = GameManager.Instance.DropMoneyCollectPostionsX;
        var yList = GameManager.Instance.DropMoneyCollectPostionsY;
        for (int i = 0; i < xList.Count; i++)
        {
            if (transform.localPosition.x > xList[i].localPosition.x)
            {
                _positionXIndex = i + 1;
            }
        }

        for (int i = 0; i < yList.Count; i++)
        {
            if (transform.localPosition.y > yList[i].localPosition.y)
            {
                _positionYIndex = i + 1;
            }
        }

        Area = _positionXIndex + 10 + _positionYIndex;
    }
}
