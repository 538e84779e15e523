/*
 * Runs a short-lived boost customer. Init copies speed and effect settings from a CustomerInfo and
 * puts it at the spawn point, then Start runs three coroutines. Move tweens it along the boost
 * path points, one every 2 seconds. Generate spawns normal customers from a group at a fixed
 * interval. Life waits out the duration, tweens back to spawn, then stops the other two coroutines
 * and destroys the object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostCustomer : MonoBehaviour
{
    private float _moveSpeed;
    private Coroutine _moveCoroutine;
    private Coroutine _generateCoroutine;

    private int _interval;
    private int _duration;
    private int _generateCountOnce;
    private int _generateGroupID;
    public void Init(CustomerInfo info)
    {
        // The doubled value is passed to DOMove as a duration in seconds, so a larger MoveSpeed
        // makes each leg take longer.
        _moveSpeed = 2 * info.MoveSpeed;
        _duration = info.EffectConfig.Time;
        _interval = info.EffectConfig.Attr1;
        _generateCountOnce = info.EffectConfig.Attr2;
        _generateGroupID = info.EffectConfig.Attr3;

        transform.position = CustomerManager.Instance.SpawnPos.transform.position;
    }

    private void Start()
    {
        _moveCoroutine = StartCoroutine(Move());
        StartCoroutine(Life());
        _generateCoroutine = StartCoroutine(Generate());
    }

    private IEnumerator Generate()
    {
        while (true)
        {
            yield return new WaitForSeconds(_interval);
            for (int i = 0; i < _generateCountOnce; i++)
            {
                // SpawnCustomer may return null; the null-conditional then skips starting that
                // customer's move.
                CustomerManager.Instance.SpawnCustomer(CustomerType.Normal, _generateGroupID)?.GetComponent<Customer>().StartMove(true);
            }
        }
    }

    private IEnumerator Move()
    {
        var boostCustomerPaths = CustomerManager.Instance.BoostCustomerPaths;

        foreach (var targetPos in boostCustomerPaths)
        {
            transform.DOMove(targetPos.transform.position, _moveSpeed);
            yield return new WaitForSeconds(2f);
        }
    }

    private IEnumerator Life()
    {
        // Counts whole seconds: a Time of 5 waits five 1-second yields before the return trip
        // starts.
        for (float timer = 0; timer < _duration; timer++)
        {
            yield return new WaitForSeconds(1f);
        }

        // 持续时间结束后返回出生点并移除自己
        transform.DOMove(CustomerManager.Instance.SpawnPos.transform.position, _moveSpeed).OnComplete(() =>
        {
            StopCoroutine(_moveCoroutine);
            StopCoroutine(_generateCoroutine);
            Destroy(gameObject);
        });
    }
}
