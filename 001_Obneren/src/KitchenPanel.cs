/*
 * A kitchen item panel with two grids: operation items that belong to the pot chosen by a pot
 * toggle, and other items filtered by the item type chosen by a type toggle. Switching a toggle
 * rebuilds its grid from the ItemModel kitchen dictionaries, leaving out items of a locked theme
 * and, when a theme filter is set, items of another theme. It then clicks the item recorded as in
 * use, or else the first item. For operation items, use, unlock, upgrade, star and max-level
 * checks go to ItemModel keyed by the current pot index, and other items fall back to the base
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KitchenPanel : ItemPanelBase {
    [SerializeField] private List<Toggle> potToggles;
    [SerializeField] private List<ItemTypeToggle> otherToggles;
    [SerializeField] protected GameObject otherGrid;
    [SerializeField] protected GameObject otherTemplate;

    /// <summary>
    /// Position of the active toggle in potToggles. It is the pot key for UnlockOperationInfos and
    /// for every per-pot ItemModel call.
    /// </summary>
    private int _curOperationIndex;
    /// <summary>
    /// Holds an ItemType cast to int, not a position in otherToggles.
    /// </summary>
    private int _curOtherIndex;

    private List<NormalItem> _operationItems = new();
    private List<NormalItem> _otherItems = new();

    protected override void Awake() {
        base.Awake();
        foreach(var tgl in potToggles) {
            tgl.onValueChanged.AddListener(val => {
                // A toggle fires both when it switches off and when it switches on, so only the
                // toggle switching on does any work.
                if(!val) return;
                _curOperationIndex = potToggles.IndexOf(tgl);
                _index = _curOperationIndex;

                RefreshOperationItemGrid();
                if(this.GetModel<ItemModel>().UnlockOperationInfos.TryGetValue(_curOperationIndex, out UnlockOperationInfo unlockOperationInfo)) {
                    // If the pot has an unlock record, the cell whose ID matches UsedItemId is
                    // clicked. If no visible cell matches, for example because the theme filter
                    // hid it, nothing is clicked and the info view stays as it was.
                    _operationItems.Find(item => item.Info.ID == unlockOperationInfo.UsedItemId)?.btn.onClick.Invoke();
                } else {
                    if(_operationItems.Count > 0) {
                        _operationItems[0].btn.onClick.Invoke();
                    } else {
                        // With an empty grid there is nothing to select, so the info view is
                        // hidden.
                        itemInfo.SetActive(false);
                    }
                }
            });
        }

        // The starting type is taken from the first toggle, so at least one toggle must exist.
        _curOtherIndex = (int)otherToggles[0].GetItemType();
        foreach(var tgl in otherToggles) {
            tgl.Init(itemType => {
                _curOtherIndex = (int)itemType;
                RefreshOtherItemGrid();
                // ItemUsingDic maps each item type to the ID of its in-use item.
                if(this.GetModel<ItemModel>().ItemUsingDic.TryGetValue(itemType, out int itemId)) {
                    _otherItems.Find(item => item.Info.ID == itemId)?.btn.onClick.Invoke();
                } else {
                    if(_otherItems.Count > 0) {
                        _otherItems[0].btn.onClick.Invoke();
                    } else {
                        itemInfo.SetActive(false);
                    }
                }
            });
        }
    }

    protected override void OnClickUse(Item item) {
        // Operation usage is stored per pot, so every operation cell refreshes its in-use mark.
        // Other items are handled by the base panel.
        if(item.Info.ItemType == ItemType.Operation) {
            this.GetModel<ItemModel>().SetOperationUse(_curOperationIndex, item.Info.ID);
            foreach(var temp in _operationItems) {
                temp.UpdateUsing();
            }
        } else {
            base.OnClickUse(item);
            foreach(var temp in _otherItems) {
                temp.UpdateUsing();
            }
        }
    }

    protected override void RefreshItemGrid() {
        RefreshOperationItemGrid();
        RefreshOtherItemGrid();
    }

    protected override bool IsItemUnlocked(Item item) {
        if(item.Info.ItemType == ItemType.Operation) {
            return this.GetModel<ItemModel>().IsOperationItemUnlocked(_curOperationIndex, item.Info.ID);
        }

        return base.IsItemUnlocked(item);
    }

    private void RefreshOperationItemGrid() {
        // Every cell is hidden first, so cells left over from a longer earlier list stay hidden.
        foreach(Transform child in itemGrid.transform) {
            child.gameObject.SetActive(false);
        }
        _operationItems.Clear();
        Dictionary<int, ItemInfo> operationInfos = this.GetModel<ItemModel>().KitchenOperationInfos;
        int index = 0;
        foreach(var info in operationInfos) {
            // A _curThemeId of zero or below means no theme filter.
            if(_curThemeId > 0 && _curThemeId != info.Value.ItemConfig.ThemeType) continue;
            if(!this.GetModel<ThemeModel>().IsThemeUnlocked(info.Value.ItemConfig.ThemeType)) continue;

            // Cells are reused by the name of their position. With three visible items, cells "0",
            // "1" and "2" are found or cloned, and an older "3" stays hidden.
            Transform newChild = itemGrid.transform.Find(index.ToString());
            if(newChild == null) {
                newChild = Util.Clone(itemTemplate.transform, itemGrid.transform, index);
            }
            // The index argument is the pot index, not the cell position.
            newChild.GetComponent<NormalItem>().Init(info.Value, OnClickItem, OnClickUse, index: _curOperationIndex);
            _operationItems.Add(newChild.GetComponent<NormalItem>());
            newChild.gameObject.SetActive(true);
            index++;
        }
    }

    protected override void UpgradeItemInit(Item item) {
        if(item.Info.ItemType == ItemType.Operation) {
            upgradeItem.Init(item.Info, OnClickItem, true, index: _curOperationIndex);
        } else {
            base.UpgradeItemInit(item);
        }
    }

    protected override bool IsMaxLevel(Item item) {
        bool res = false;
        // If the pot has no unlock record, an operation item falls through to the base check.
        if(item.Info.ItemType == ItemType.Operation && this.GetModel<ItemModel>().UnlockOperationInfos.TryGetValue(_curOperationIndex, out UnlockOperationInfo info)) {
            res = info.IsMaxStar(item.Info.ID);
        } else {
            res = base.IsMaxLevel(item);
        }
        return res;
    }

    protected override int GetItemStar(Item item) {
        if(item.Info.ItemType == ItemType.Operation) {
            return this.GetModel<ItemModel>().GetOperationStar(_curOperationIndex, item.Info.ID);
        }

        return base.GetItemStar(item);
    }

    protected override bool TryUpgradeItem(Item item) {
        if(item.Info.ItemType == ItemType.Operation) {
            return this.GetModel<ItemModel>().TryUpgradeItem(item.Info, _curOperationIndex);
        }
        return base.TryUpgradeItem(item);
    }

    private void RefreshOtherItemGrid() {
        foreach(Transform child in otherGrid.transform) {
            child.gameObject.SetActive(false);
        }
        Dictionary<int, ItemInfo> otherInfos = this.GetModel<ItemModel>().KitchenOtherInfos;
        List<ItemInfo> curInfos = new();
        foreach(var info in otherInfos) {
            // Items are filtered by the selected type before the theme filters run.
            if((int)info.Value.ItemType == _curOtherIndex) {
                curInfos.Add(info.Value);
            }
        }

        _otherItems.Clear();
        int index = 0;
        foreach(var info in curInfos) {
            if(_curThemeId > 0 && _curThemeId != info.ItemConfig.ThemeType) continue;
            if(!this.GetModel<ThemeModel>().IsThemeUnlocked(info.ItemConfig.ThemeType)) continue;
            Transform newChild = otherGrid.transform.Find(index.ToString());
            if(newChild == null) {
                newChild = Util.Clone(otherTemplate.transform, otherGrid.transform, index);
            }
            // For these cells the index argument is the type value.
            newChild.GetComponent<NormalItem>().Init(info, OnClickItem, OnClickUse, index: _curOtherIndex);
            _otherItems.Add(newChild.GetComponent<NormalItem>());
            newChild.gameObject.SetActive(true);
            index++;
        }
    }

    protected override void UnlockItemSuccess(ItemInfo item) {
        if(item.ItemType == ItemType.Operation) {
            // The unlock is recorded for the current pot. The selected item is then cast to
            // NormalItem to refresh its lock display.
            this.GetModel<ItemModel>().UnlockKitchenOperation(item, _curOperationIndex);
            ((NormalItem)_item).UpdateLock();
        }
        // Both grids refresh their in-use marks whatever the item type, before the base unlock
        // handling runs.
        foreach(var temp in _operationItems) {
            temp.UpdateUsing();
        }
        foreach(var temp in _otherItems) {
            temp.UpdateUsing();
        }
        base.UnlockItemSuccess(item);
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnClickItem(Item item) {
        base.OnClickItem(item);
    }
}
