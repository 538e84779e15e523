/*
 * Plays a pooled money pop-up: it resets position and scale, shows the amount, rises 1 unit in 0.5
 * s, shrinks to zero in 0.5 s, then goes back to GameManager through DespawnMoney.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Money : MonoBehaviour
{
    [SerializeField] private TextMeshPro moneyCount;
    private Vector3 _originalScale;
    private void Awake()
    {
        // Saved once, so a reused instance that ended at scale 0 returns to its true size.
        _originalScale = transform.localScale;
    }

    public void ShowMoney(int amount)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = _originalScale;
        moneyCount.text = amount.ToString();
        transform.DOLocalMoveY(1f, 0.5f).OnComplete(() =>
        {
            transform.DOScale(0f, 0.5f).OnComplete(() =>
            {
                GameManager.Instance.DespawnMoney(gameObject);
            });
        });;
    }
}
