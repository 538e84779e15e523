using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A rich visitor: walks its path and, for EffectConfig.Time seconds, drops Attr2 coins every
/// Attr1 seconds; then walks back to the spawn point and leaves.
/// </summary>
public class RichCustomer : MonoBehaviour
{
    protected CustomerInfo Info;
    private float _moveSpeed;
    private Coroutine _dropCoroutine;

    /// <summary>
    /// Must run before Start, which reads these fields.
    /// </summary>
    public void Init(CustomerInfo info)
    {
        Info = info;
        // As for BoostCustomer, this is each move's duration in seconds.
        _moveSpeed = 2 * info.MoveSpeed;
        transform.position = CustomerManager.Instance.SpawnPos.transform.position;
    }

    private void Start()
    {
        StartCoroutine(Visit());
    }

    protected virtual List<GameObject> Paths
    {
        get { return CustomerManager.Instance.RichCustomerPaths; }
    }

    protected virtual void StartEffect()
    {
        _dropCoroutine = StartCoroutine(DropCoins());
    }

    protected virtual void EndEffect()
    {
        StopCoroutine(_dropCoroutine);
    }

    private IEnumerator DropCoins()
    {
        while (true)
        {
            yield return new WaitForSeconds(Info.EffectConfig.Attr1);
            GameManager.Instance.ShowMoney(Info.EffectConfig.Attr2, transform);
        }
    }

    private IEnumerator Visit()
    {
        StartEffect();
        float endTime = Time.time + Info.EffectConfig.Time;
        foreach (var target in Paths)
        {
            transform.DOMove(target.transform.position, _moveSpeed);
            yield return new WaitForSeconds(_moveSpeed);
        }

        while (Time.time < endTime)
        {
            yield return null;
        }

        EndEffect();
        transform.DOMove(CustomerManager.Instance.SpawnPos.transform.position, _moveSpeed)
            .OnComplete(() => Destroy(gameObject));
    }
}
