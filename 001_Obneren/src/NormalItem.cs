/*
 * Extends the base Item with a use button, an in-use marker and an optional wishlist badge. Table,
 * seat and operation items check unlock and use per slot, passed in as index, through ItemModel;
 * other types use the base lock display and a per-type use check. Init stores the info, slot and
 * use callback before the base setup, then refreshes the use and lock state. UpdateLock always
 * ends by refreshing the in-use marker.
 */
using QFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NormalItem : Item
{
    [SerializeField,Header("使用信息")]
    private GameObject usingIcon;

    [SerializeField]
    private Button usingBtn;

    [SerializeField]
    private GameObject wishList;
    private int _curIndex;
    private ItemInfo _itemInfo = null;
    /// <summary>
    /// Receives this item when the use button is clicked; it may be null.
    /// </summary>
    private UnityAction<Item> _onClickUse;

    protected override void Awake()
    {
        base.Awake();
        usingBtn.onClick.AddListener(OnClickUse);
    }

    public void Init(ItemInfo info, UnityAction<Item> onClick, UnityAction<Item> onClickUse, bool dontShowUnlock = false, int index = -1)
    {
        _itemInfo = info;
        _curIndex = index;
        _onClickUse = onClickUse;
        base.Init(info, onClick, dontShowUnlock, index);
        // The marker is hidden first, so it stays off when dontShowUnlock skips UpdateUsing.
        usingIcon.SetActive(false);
        if(!dontShowUnlock)
            UpdateUsing();
        // Slot-based types need their lock state checked against _curIndex.
        if(info.ItemType == ItemType.Table || info.ItemType == ItemType.Seat || info.ItemType == ItemType.Operation)
        {
            UpdateLock();
        }

        if (wishList != null)
        {
            //DemoVersion
            var showWishList = (GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest) && CanUnlockByWishlist() && !Info.IsUnlocked;
            wishList.SetActive(showWishList);

            if (showWishList)
            {
                lockTran.SetActive(false);
            }
        }

    }

    protected virtual void OnClickUse()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        _onClickUse?.Invoke(this);
    }

    public void UpdateUsing()
    {
        // A locked item never shows as in use, whatever ItemModel reports.
        IsUsing = false;
        switch(Info.ItemType)
        {
            case ItemType.Table:
                IsUsing = Info.IsUnlocked && this.GetModel<ItemModel>().IsTableItemUsed(_curIndex, _itemInfo.ID);
                break;
            case ItemType.Seat:
                IsUsing = Info.IsUnlocked && this.GetModel<ItemModel>().IsSeatItemUsed(_curIndex, _itemInfo.ID);
                break;
            case ItemType.Operation:
                IsUsing = Info.IsUnlocked && this.GetModel<ItemModel>().IsOperationItemUsed(_curIndex, _itemInfo.ID);
                break;
            default:
                IsUsing = Info.IsUnlocked && this.GetModel<ItemModel>().IsItemUsed(_itemInfo.ItemType, _itemInfo.ID);
                break;
        }
        usingIcon.SetActive(IsUsing);
    }

    public override void UpdateLock()
    {
        // For the three slot-based types, the unlock icon, the lock icon and the use button all
        // follow the slot's unlock state. Other types take the base lock display and show the use
        // button only when unlocked.
        if(Info.ItemType == ItemType.Table)
        {
            var unlocked = this.GetModel<ItemModel>().IsTableItemUnlocked(_curIndex, _itemInfo.ID);
            if (null != unlock)
            {
                unlock.SetActive(unlocked);
            }
            lockTran.SetActive(!unlocked);

            usingBtn.SetActive(unlocked);
        }
        else if (Info.ItemType == ItemType.Seat)
        {
            var unlocked =this.GetModel<ItemModel>().IsSeatItemUnlocked(_curIndex, _itemInfo.ID);
            if (null != unlock)
            {
                unlock.SetActive(unlocked);
            }
            lockTran.SetActive(!unlocked);

            usingBtn.SetActive(unlocked);
        }
        else if (Info.ItemType == ItemType.Operation)
        {
            var unlocked = this.GetModel<ItemModel>().IsOperationItemUnlocked(_curIndex, _itemInfo.ID);
            if (null != unlock)
            {
                unlock.SetActive(unlocked);
            }
            lockTran.SetActive(!unlocked);

            usingBtn.SetActive(unlocked);
        }
        else
        {
            base.UpdateLock();
            usingBtn.SetActive(Info.IsUnlocked);
        }
        UpdateUsing();
    }

    public bool CanUnlockByWishlist()
    {
        // Accepts exactly one fixed item ID.
        return Info.ID == 4252;
    }
}
