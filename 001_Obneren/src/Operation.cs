/*
 * Runs one cooking station. SetUnlock shows or hides it and sets its icon from the ItemModel
 * unlock entry. The SetProgress coroutine stacks dish sprites for the ordered count and fills a
 * progress bar over a make time that item effects and speed-ups shorten. ClearProgress empties the
 * station and asks CustomerManager for a waiting order, both at Start and after each finished
 * dish.
 */
using System.Collections;
using QFramework;
using UnityEngine;
using UnityEngine.Serialization;

public class Operation : NormalQController
{
    [SerializeField] private SpriteRenderer progressFill;
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private Transform dishParent;
    /// <summary>
    /// Set by SpeedUpCookPercent and applied to every later SetProgress until it is changed.
    /// </summary>
    private float _speedUpPercent;
    /// <summary>
    /// Key into UnlockOperationInfos; set by SetUnlock and used by SetSprite and SetProgress.
    /// </summary>
    private int _index;
    public bool IsTaken { get; set; }
    public bool IsUnlock { get; private set; }

    private void Start()
    {
        ClearProgress();
    }

    public void SetUnlock(bool unlock, int index)
    {
        IsUnlock = unlock;
        _index = index;
        gameObject.SetActive(unlock);
        SetSprite(_index);
    }

    public void SetSprite(int index)
    {
        // Locked stations, and indices with no unlock entry, keep their current sprite.
        if (!IsUnlock) return;
        if (this.GetModel<ItemModel>().UnlockOperationInfos.TryGetValue(index, out var info))
        {
            var itemConfig = ConfigLoader.GetConfig<ItemConfig>(info.UsedItemId);
            sprite.sprite = ResManager.Instance.Load<Sprite>(itemConfig.IconPath);
        }
    }

    public IEnumerator SetProgress(ItemInfo info, int count)
    {
        // The child named "0" is the base dish; copies are named by their stack position.
        var dish = dishParent.Find(0.ToString()).GetComponent<SpriteRenderer>();
        dish.transform.SetActive(true);
        dish.sprite = ResManager.Instance.Load<Sprite>(info.ItemConfig.IconPath);

        var unlockInfo = this.GetModel<ItemModel>().UnlockOperationInfos[_index];
        if (count > 1)
        {
            SetMultipleDish(dish, dishParent, count);
        }

        float timer = 0f;
        float customTime = info.MakeTime;
        // Item effect first: 10 seconds with a 20 percent effect gives 8, and the speed-up below
        // then applies on top.
        customTime *= 1f - unlockInfo.GetMakeEffectPercent(info.ID) / 100f;
        if (_speedUpPercent > 0)
        {
            // A positive speed-up percent shortens the time by that percent, e.g. 8 seconds with
            // 25 gives 6.
            customTime *= 1f - _speedUpPercent / 100;
        }

        // The bar width goes from 0 to 1 over the computed time; a time of zero or less skips the
        // loop and leaves the bar unchanged.
        while (timer < customTime)
        {
            timer += Time.deltaTime;
            float progressValue = Mathf.Clamp01(timer / customTime);
            progressFill.size = new Vector2(progressValue, 1f);
            yield return null;
        }
    }

    private void SetMultipleDish(SpriteRenderer dish, Transform dishParent, int count)
    {
        // Builds copies 1 through count-1: each sits 0.12 higher with a sorting order one above
        // the base; count 3 puts copies at 0.12 and 0.24 with orders +1 and +2.
        for (int i = 1; i < count; i++)
        {
            Transform d = null;
            if (dish.transform.childCount > i)
            {
                d = dishParent.Find(i.ToString());
            }

            if (d == null)
            {
                // When no child with that name is reused, a clone of the base dish is made under
                // dishParent.
                d = Util.Clone(dish.transform, dishParent, i, false);
            }

            d.localPosition = (Vector3.zero + i * 0.12f * Vector3.up);
            d.localScale = Vector3.one;
            SpriteRenderer spriteRenderer = d.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = dish.sortingOrder + i;
            spriteRenderer.sprite = dish.sprite;
        }
    }

    public void SpeedUpCookPercent(int percent)
    {
        _speedUpPercent = percent;
    }

    public void ClearProgress()
    {
        // Vector2.up is (0,1): zero width and full height, so the bar reads as empty.
        progressFill.size = Vector2.up;
        IsTaken = false;
        // Hides every dish child, copies included, so the next order starts from a clean stack.
        foreach (Transform t in dishParent)
        {
            t.SetActive(false);
        }

        // Done last, so the station is already marked free when it asks for the next order.
        CustomerManager.Instance.GetWaitCustomerOrder(this);
    }
}
