/*
 * Extends the item panel with two grids of front items, an "other" grid and a "down" grid, each
 * filtered by its own row of type toggles and by theme. Picking a toggle rebuilds that grid and
 * auto-clicks the item in use for that type, or else the first item. In demo or playtest builds,
 * selecting a locked item that allows wishlist unlocking opens the store wishlist page and starts
 * a six-second timer. When the timer ends, or the panel is disabled first, the remembered item is
 * unlocked and the grids are rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using UnityEngine.Events;

public class FrontPanel : ItemPanelBase
{
    [SerializeField]
    private List<ItemTypeToggle> otherToggles;
    [SerializeField] protected GameObject otherGrid;
    [SerializeField] protected GameObject otherTemplate;

    [SerializeField]
    private List<ItemTypeToggle> downToggles;
    [SerializeField] protected GameObject downGrid;
    [SerializeField] protected GameObject downTemplate;

    private List<NormalItem> _otherItems = new List<NormalItem>();
    private List<NormalItem> _downItems = new List<NormalItem>();
    [SerializeField]
    private Image lockItemIcon;
    [SerializeField]
    private Button wishListUnlockBtn;

    /// <summary>
    /// Each holds the ItemType of its grid's active toggle, stored as an int. Each starts at its
    /// first toggle's type.
    /// </summary>
    private int _curOtherIndex;
    private int _curDownIndex;

    /// <summary>
    /// This is non-null only while a wishlist reward timer is pending, and it doubles as the guard
    /// against starting a second one.
    /// </summary>
    private Coroutine _getRewardCoroutine;
    /// <summary>
    /// The item the pending reward is for. It is captured at timer start, so changing the selection
    /// afterwards does not change what is granted.
    /// </summary>
    private ItemInfo _rewardInfo;
    
    protected override void Awake()
    {
        base.Awake();
        _curOtherIndex = (int)otherToggles[0].GetItemType();
        foreach (var toggle in otherToggles)
        {
            toggle.Init(itemType =>
            {
                _curOtherIndex = (int)itemType;
                RefreshOtherItemGrid();
                var itemModel = this.GetModel<ItemModel>();
                // If the in-use item was filtered out of the grid by theme, Find returns null and
                // nothing is clicked, so the detail pane keeps its previous item.
                if (itemModel.ItemUsingDic.TryGetValue(itemType, out int itemId))
                {
                    var item = _otherItems.Find(item => item.Info.ID == itemId);
                    item?.btn.onClick.Invoke();
                }
                else if (_otherItems.Count > 0)
                    _otherItems[0].btn.onClick.Invoke();
                else
                    itemInfo.SetActive(false);
            });
        }
        
        _curDownIndex = (int)downToggles[0].GetItemType();
        foreach (var toggle in downToggles)
        {
            toggle.Init(itemType =>
            {
                _curDownIndex = (int)itemType;
                RefreshDownItemGrid();
                var itemModel = this.GetModel<ItemModel>();
                if (itemModel.ItemUsingDic.TryGetValue(itemType, out int itemId))
                {
                    var item = _downItems.Find(item => item.Info.ID == itemId);
                    item?.btn.onClick.Invoke();
                }
                else if (_downItems.Count > 0)
                    _downItems[0].btn.onClick.Invoke();
                else
                    itemInfo.SetActive(false);
            });
        }

        wishListUnlockBtn.onClick.AddListener(OnClickWishListUnlock);
    }

    /// <summary>
    /// The item in use may be in either grid, so both grids refresh their in-use markers.
    /// </summary>
    protected override void OnClickUse(Item item)
    {
        base.OnClickUse(item);
        foreach (var otherItem in _otherItems)
        {
            otherItem.UpdateUsing();
        }
        foreach (var otherItem in _downItems)
        {
            otherItem.UpdateUsing();
        }
    }

    protected override void RefreshItemGrid()
    {
        RefreshOtherItemGrid();
        RefreshDownItemGrid();
    }

    private void RefreshOtherItemGrid()
    {
        foreach (Transform trans in otherGrid.transform)
        {
            trans.gameObject.SetActive(false);
        }
        var dic = this.GetModel<ItemModel>().FrontInfos;
        List<ItemInfo> items = new List<ItemInfo>();
        foreach (var pair in dic)
        {
            // A _curThemeId of 0 or less shows every unlocked theme. A positive value, such as 3,
            // keeps only items of theme 3, and only if that theme is unlocked.
            if ((int) pair.Value.ItemType == _curOtherIndex)
            {
                items.Add(pair.Value);
            }
        }
        _otherItems.Clear();
        var count = 0;
        foreach (var itemInfo in items)
        {
            if(_curThemeId > 0 && _curThemeId != itemInfo.ItemConfig.ThemeType)
                continue;
            if(!this.GetModel<ThemeModel>().IsThemeUnlocked(itemInfo.ItemConfig.ThemeType))
                continue;
            // Slots are reused by child name, as in the other grid. Because count advances only
            // for shown items, filtered items leave no gaps.
            var item = otherGrid.transform.Find(count.ToString());
            if (item == null)
            {
                item = Util.Clone(otherTemplate.transform, otherGrid.transform, count);
            }
            item.GetComponent<NormalItem>().Init(itemInfo, OnClickItem, OnClickUse, false, _curOtherIndex);
            _otherItems.Add(item.GetComponent<NormalItem>());
            item.gameObject.SetActive(true);
            count++;
        }
    }
    
    private void RefreshDownItemGrid()
    {
        foreach (Transform trans in downGrid.transform)
        {
            trans.gameObject.SetActive(false);
        }
        // This is the same routine as RefreshOtherItemGrid, but it is fed from FrontOtherInfos and
        // compares against _curDownIndex.
        var dic = this.GetModel<ItemModel>().FrontOtherInfos;
        List<ItemInfo> items = new List<ItemInfo>();
        foreach (var pair in dic)
        {
            if (pair.Value.ItemType == (ItemType)_curDownIndex)
            {
                items.Add(pair.Value);
            }
        }
        _downItems.Clear();
        var count = 0;
        foreach (var itemInfo in items)
        {
            if(_curThemeId > 0 && _curThemeId != itemInfo.ItemConfig.ThemeType)
                continue;
            if(!this.GetModel<ThemeModel>().IsThemeUnlocked(itemInfo.ItemConfig.ThemeType))
                continue;
            var item = downGrid.transform.Find(count.ToString());
            if (item == null)
            {
                item = Util.Clone(downTemplate.transform, downGrid.transform, count);
            }
            item.GetComponent<NormalItem>().Init(itemInfo, OnClickItem, OnClickUse, false, _curDownIndex);
            _downItems.Add(item.GetComponent<NormalItem>());
            item.gameObject.SetActive(true);
            count++;
        }
    }

    protected override void UnlockItemSuccess(ItemInfo item)
    {
        base.UnlockItemSuccess(item);
        foreach (var lockItem in _otherItems)
        {
            lockItem.UpdateUsing();
        }
        foreach (var lockItem in _downItems)
        {
            lockItem.UpdateUsing();
        }
    }

    protected override void OnClickItem(Item item)
    {
        base.OnClickItem(item);

        Util.SetImage(lockItemIcon.transform, item.Info.ItemConfig.IconPath);
        // All three conditions must hold. In a full build, or for an already unlocked item, the
        // button stays hidden.
        bool isWishListUnlock = (GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest) &&
                                (item as NormalItem).CanUnlockByWishlist() && !item.Info.IsUnlocked;
        wishListUnlockBtn.gameObject.SetActive(isWishListUnlock);
        if (isWishListUnlock)
        {
            unlockInfo.SetActive(true);
            hideInfo.SetActive(false);
            // Merely selecting an eligible item opens the store page and starts the reward timer,
            // without a second click.
            OnClickWishListUnlock();
        }
    }

    private void OnDisable()
    {
        // Leaving the panel grants a pending reward at once instead of waiting out the timer. The
        // field is cleared first so a later click can start a new timer.
        if (_getRewardCoroutine != null)
        {
            _getRewardCoroutine = null;
            OnGetReward();
        }
    }

    private void OnClickWishListUnlock()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        Application.OpenURL($"steam://store/{SteamManager.WishID}?utm_source=game&utm_medium=wishlist");
        // The timer rewards the item it was started for. A click while it runs starts no second
        // one, so the reward is granted once.
        if (_getRewardCoroutine == null)
        {
            _rewardInfo = _item.Info;
            _getRewardCoroutine = StartCoroutine(GetReward());
        }
    }

    private IEnumerator GetReward()
    {
        // WaitForSeconds counts scaled game time, so a time scale of 0 would stall the reward.
        yield return new WaitForSeconds(6);
        _getRewardCoroutine = null;
        OnGetReward();
    }

    private void OnGetReward()
    {
        // The unlock result is not checked; the success refresh runs either way, on the detail
        // view only while it still shows the rewarded item.
        this.GetModel<ItemModel>().TryUnlockItem(_rewardInfo, out var failTip, true);
        if (_item.Info == _rewardInfo)
        {
            UnlockItemSuccess(_rewardInfo);
        }
        // Both grids are rebuilt whether or not the detail view matched, so the unlocked state
        // shows in the lists.
        RefreshItemGrid();
    }
}
