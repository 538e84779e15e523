/*
 * Shows two item grids, one for tables and one for seats, each tied to a slot picked with a
 * toggle. Switching on a table toggle, or a seat toggle whose slot is unlocked, stores the slot in
 * _curTableIndex or _curOtherIndex and in the base _index. It then rebuilds that grid and clicks
 * the item in use for the slot, else the first item, else hides the detail view. The use, unlock,
 * upgrade, star and max-level overrides choose the ItemModel call by item type and pass the
 * current slot, so they depend on the last toggle switched on. Seat toggles are grayed by table
 * unlocks and refreshed whenever UnlockTableCount changes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

public class RestaurantPanel : ItemPanelBase
{
    /// <summary>
    /// A toggle's position in this list is the table slot index passed to ItemModel.
    /// </summary>
    [SerializeField] private List<Toggle> tableToggles;
    [SerializeField] private List<Toggle> otherToggles;

    [SerializeField] protected GameObject otherGrid;
    [SerializeField] protected GameObject otherTemplate;

    /// <summary>
    /// Slot indices read by every per-type override below; they start at 0 and change only when a
    /// toggle is switched on.
    /// </summary>
    private int _curTableIndex = 0;
    private int _curOtherIndex = 0;

    /// <summary>
    /// Rebuilt on each grid refresh to hold the cells shown, in display order, for auto-selection
    /// and in-use refresh.
    /// </summary>
    private List<NormalItem> _tableItems = new List<NormalItem>();
    private List<NormalItem> _seatItems = new List<NormalItem>();

    protected override void Awake()
    {
        base.Awake();
        foreach (var tgl in tableToggles)
        {
            tgl.onValueChanged.AddListener((val) =>
            {
                // Toggles also report being switched off; only the switch-on event changes the
                // slot.
                if (!val) return;
                _curTableIndex = tableToggles.IndexOf(tgl);
                _index = _curTableIndex;
                RefreshTableItemGrid();

                ItemModel Model = GetModel<ItemModel>();
                // With unlock info, the cell whose item ID equals UsedItemId is clicked; if that
                // item was filtered out of the grid, Find returns null and nothing is clicked.
                if (Model.UnlockTableInfos.TryGetValue(_curTableIndex, out var info))
                {
                    _tableItems.Find(item => item.Info.ID == info.UsedItemId)?.btn.onClick.Invoke();
                }
                else
                {
                    // A slot with no unlock info falls back to the first shown item, and an empty
                    // grid hides the detail view.
                    if (_tableItems.Count > 0)
                    {
                        _tableItems[0].btn.onClick.Invoke();
                    }
                    else
                    {
                        itemInfo.SetActive(false);
                    }
                }
            });
        }

        foreach (var tgl in otherToggles)
        {
            tgl.onValueChanged.AddListener((val) =>
            {
                if (!val) return;
                var UnlockSeatInfos = GetModel<ItemModel>().UnlockSeatInfos;
                // The unlock check uses the toggle's sibling index in the hierarchy, while the
                // stored slot uses its position in otherToggles; the two agree only when list
                // order matches sibling order.
                int index = tgl.transform.GetSiblingIndex();
                if (UnlockSeatInfos.ContainsKey(index))
                {
                    _curOtherIndex = otherToggles.IndexOf(tgl);
                    _index = _curOtherIndex;
                    RefreshSeatItemGrid();
                    ItemModel Model = GetModel<ItemModel>();
                    if (Model.UnlockSeatInfos.TryGetValue(_curOtherIndex, out var info))
                    {
                        _seatItems.Find(item => item.Info.ID == info.UsedItemId)?.btn.onClick.Invoke();
                    }
                    else
                    {
                        if (_seatItems.Count > 0)
                        {
                            _seatItems[0].btn.onClick.Invoke();
                        }
                        else
                        {
                            itemInfo.SetActive(false);
                        }
                    }
                }
                else
                {
                    // A locked seat slot only shows a localized tip, leaving the current slot and
                    // grid as they were.
                    TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6000), true);
                }
            });
        }
    }

    public override void Start()
    {
        base.Start();
        // RegisterWithInitValue runs the callback once at once, so seat toggles are grayed on
        // first show; the registration ends with the GameObject.
        GetModel<ItemModel>().UnlockTableCount.RegisterWithInitValue( value => { RefreshSeatBtns(); }).UnRegisterWhenGameObjectDestroyed(gameObject);
    }

    void RefreshSeatBtns()
    {
        var unlockTableInfos = GetModel<ItemModel>().UnlockTableInfos;
        for (int i = 0; i < otherToggles.Count; i++)
        {
            // Toggle i is grayed when no table is unlocked at index i; with tables 0 and 1
            // unlocked and three toggles, only toggle 2 is grayed.
            Util.GrayImg(otherToggles[i].transform, !unlockTableInfos.ContainsKey(i));
        }
    }

    protected override void OnClickUse(Item item)
    {
        // The item is recorded as used for the current slot of its type, then each cell of that
        // grid re-reads its in-use state.
        if (item.Info.ItemType == ItemType.Table)
        {
            GetModel<ItemModel>().SetTableUse(_curTableIndex, item.Info.ID);
            foreach (var it in _tableItems)
            {
                it.UpdateUsing();
            }
        }

        if (item.Info.ItemType == ItemType.Seat)
        {
            GetModel<ItemModel>().SetSeatUse(_curOtherIndex, item.Info.ID);
            foreach (var it in _seatItems)
            {
                it.UpdateUsing();
            }
        }
    }

    protected override void RefreshItemGrid()
    {
        // Both grids are rebuilt, each for its own current slot.
        RefreshTableItemGrid();
        RefreshSeatItemGrid();
    }

    protected override bool IsItemUnlocked(Item item)
    {
        if (item.Info.ItemType == ItemType.Table)
        {
            return GetModel<ItemModel>().IsTableItemUnlocked(_curTableIndex, item.Info.ID);
        }

        if (item.Info.ItemType == ItemType.Seat)
        {
            return GetModel<ItemModel>().IsSeatItemUnlocked(_curOtherIndex, item.Info.ID);
        }

        // Items that are neither tables nor seats use the base rule.
        return base.IsItemUnlocked(item);
    }

    private void RefreshTableItemGrid()
    {
        // All cells are hidden first, so cells left over from a longer earlier list stay hidden.
        foreach (Transform item in itemGrid.transform)
        {
            item.gameObject.SetActive(false);
        }

        _tableItems.Clear();
        var infos = GetModel<ItemModel>().TableInfos;
        int index = 0;
        foreach (var pair in infos)
        {
            // A positive _curThemeId keeps only that theme; zero or below keeps all themes. Items
            // whose theme is locked are skipped either way.
            if (_curThemeId > 0 && _curThemeId != pair.Value.ItemConfig.ThemeType) continue;
            if (!GetModel<ThemeModel>().IsThemeUnlocked(pair.Value.ItemConfig.ThemeType)) continue;
            // Cells are named by display position, so cell "3" is reused when present and
            // otherwise cloned from the template with index 3.
            var obj = itemGrid.transform.Find(index.ToString());
            if (obj == null)
            {
                obj = Util.Clone(itemTemplate.transform, itemGrid.transform, index);
            }

            // Each cell is given the selected table slot, not its grid position.
            obj.GetComponent<NormalItem>()
                .Init(pair.Value, OnClickItem, OnClickUse, index: _curTableIndex);
            _tableItems.Add(obj.GetComponent<NormalItem>());
            obj.gameObject.SetActive(true);
            index++;
        }
    }

    protected override void UpgradeItemInit(Item item)
    {
        if (item.Info.ItemType == ItemType.Table)
        {
            upgradeItem.Init(item.Info, OnClickItem, true, _curTableIndex);
        }


        if (item.Info.ItemType == ItemType.Seat)
        {
            upgradeItem.Init(item.Info, OnClickItem, true, _curOtherIndex);
        }
    }

    protected override bool IsMaxLevel(Item item)
    {
        // Stays false when the current slot has no unlock info or the item is neither a table nor
        // a seat.
        bool b = false;
        if (item.Info.ItemType == ItemType.Table)
        {
            var unlockTableInfos = GetModel<ItemModel>().UnlockTableInfos;
            if (unlockTableInfos.TryGetValue(_curTableIndex, out var info))
            {
                b = info.IsMaxStar(item.Info.ID);
            }
        }


        if (item.Info.ItemType == ItemType.Seat)
        {
            var unlockSeatInfos = GetModel<ItemModel>().UnlockSeatInfos;
            if (unlockSeatInfos.TryGetValue(_curOtherIndex, out var info))
            {
                b = info.IsMaxStar(item.Info.ID);
            }
        }

        return b;
    }

    protected override int GetItemStar(Item item)
    {
        if (item.Info.ItemType == ItemType.Table)
        {
            return GetModel<ItemModel>().GetTableStar(_curTableIndex, item.Info.ID);
        }


        if (item.Info.ItemType == ItemType.Seat)
        {
            return GetModel<ItemModel>().GetSeatStar(_curOtherIndex, item.Info.ID);
        }

        // Items of other types report zero stars.
        return 0;
    }

    private void RefreshSeatItemGrid()
    {
        // Same steps as the table grid, using otherGrid, otherTemplate, SeatsInfos and the seat
        // slot.
        foreach (Transform item in otherGrid.transform)
        {
            item.gameObject.SetActive(false);
        }

        _seatItems.Clear();
        var infos = GetModel<ItemModel>().SeatsInfos;
        int index = 0;
        foreach (var pair in infos)
        {
            if (_curThemeId > 0 && _curThemeId != pair.Value.ItemConfig.ThemeType) continue;
            if (!GetModel<ThemeModel>().IsThemeUnlocked(pair.Value.ItemConfig.ThemeType)) continue;
            var obj = otherGrid.transform.Find(index.ToString());
            if (obj == null)
            {
                obj = Util.Clone(otherTemplate.transform, otherGrid.transform, index);
            }

            obj.GetComponent<NormalItem>()
                .Init(pair.Value, OnClickItem, OnClickUse, index: _curOtherIndex);
            _seatItems.Add(obj.GetComponent<NormalItem>());
            obj.gameObject.SetActive(true);
            index++;
        }
    }

    protected override bool TryUpgradeItem(Item item)
    {
        if (item.Info.ItemType == ItemType.Table)
        {
            return GetModel<ItemModel>().TryUpgradeItem(item.Info, _curTableIndex);
        }

        if (item.Info.ItemType == ItemType.Seat)
        {
            return GetModel<ItemModel>().TryUpgradeItem(item.Info, _curOtherIndex);
        }

        // Other item types use the base upgrade.
        return base.TryUpgradeItem(item);
    }

    protected override void UnlockItemSuccess(ItemInfo item)
    {
        if (item.ItemType == ItemType.Table)
        {
            // Tables are unlocked with the whole ItemInfo, seats with only its ID, both for the
            // current slot; then the selected cell _item redraws its lock.
            GetModel<ItemModel>().UnlockTable(item, _curTableIndex);
            _item.UpdateLock();
        }
        else if (item.ItemType == ItemType.Seat)
        {
            GetModel<ItemModel>().UnlockSeat(item.ID, _curOtherIndex);
            _item.UpdateLock();
        }

        // Both grids re-read their in-use state after any unlock, whatever its type, before the
        // base class finishes.
        foreach (var it in _tableItems)
        {
            it.UpdateUsing();
        }

        foreach (var it in _seatItems)
        {
            it.UpdateUsing();
        }

        base.UnlockItemSuccess(item);
    }
}
