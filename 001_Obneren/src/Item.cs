/*
 * Drives one item card in the item panels. Init stores the item's data and click callback, loads
 * the icon and, on cards that have one, the customer art. It then decides whether a theme hide
 * item is still hidden and grays it, sets the star count and lock overlay, and writes the effect
 * texts. For tables, seats and operations, the star, score and some effect figures come from
 * ItemModel at the card's slot index, so the index given to Init must match that slot; other types
 * use the flat values on ItemInfo. The button raises the stored callback with the card itself, so
 * a click before Init does nothing beyond the sound.
 */
using System;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Item : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private Image characterIcon; // 物品可能对应的顾客形象
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private Star star;
    public Button btn;
    /// <summary>
    /// Shown when the item is unlocked. It is optional, and UpdateLock skips it when it is not
    /// assigned.
    /// </summary>
    [SerializeField] protected GameObject unlock;
    /// <summary>
    /// Shown while the item is locked. Unlike unlock, this must be assigned, because UpdateLock
    /// calls it without a null check.
    /// </summary>
    [SerializeField] protected GameObject lockTran;

    public ItemInfo Info { get; private set; }
    /// <summary>
    /// Reset to false on every Init and set only for theme hide items that ThemeModel says cannot
    /// be shown yet. ItemPanelBase.OnClickItem reads it to open the hide page instead of unlock or
    /// upgrade.
    /// </summary>
    public bool IsHide { get; set; }
    public bool IsUsing { get; protected set; }

    /// <summary>
    /// effectTxt carries the score line and effectTxt1 the single effect line. Either may be left
    /// unassigned, and every writer below skips a missing one.
    /// </summary>
    [SerializeField] protected TextMeshProUGUI effectTxt;
    [SerializeField] protected TextMeshProUGUI effectTxt1;
    [Header("物品类型")] [SerializeField] private Classification classificationType;

    /// <summary>
    /// The listener is added once and reads _onClick at click time, so a later Init with another
    /// callback retargets the button without stacking listeners.
    /// </summary>
    protected virtual void Awake()
    {
        btn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            _onClick?.Invoke(this);
        });
        // Cleared so the prefab text never shows before Init writes the score.
        if (effectTxt != null)
        {
            effectTxt.text = string.Empty;
        }
    }

    private UnityEngine.Events.UnityAction<Item> _onClick;
    /// <summary>
    /// Slot index from Init. It is the key into the ItemModel unlock dictionaries and the star
    /// lookups, and it defaults to -1.
    /// </summary>
    private int _index = -1;

    /// <summary>
    /// dontShowUnlock skips UpdateLock. ItemPanelBase.UpgradeItemInit passes true for its preview
    /// card, so that card's lock overlay is left as the prefab has it.
    /// </summary>
    public virtual void Init(ItemInfo info, UnityEngine.Events.UnityAction<Item> onClick,
        bool dontShowUnlock = false, int index = -1)
    {
        Info = info;
        _onClick = onClick;
        _index = index;
        Util.SetImage(icon.transform, info.ItemConfig.IconPath);
        if (characterIcon != null)
        {
            // FishingCustomers is parsed as an integer customer config ID. int.Parse throws on an
            // empty or non-numeric value, so any item shown on a card with a character image needs
            // a valid one.
            var config = ConfigLoader.GetConfig<CustomerConfig>(int.Parse(info.ItemConfig.FishingCustomers));
            // Reset first so gray from an earlier Init does not carry over; the hide check below
            // may gray it again.
            characterIcon.material = null;
            Util.SetImage(characterIcon.transform, config.ArtPath, true);
        }

        IsHide = false;
        // HideType 2 also grays the customer image, on cards that have one.
        if (info.ItemConfig.HideType == 2 && info.ItemConfig.ThemeType > 0)
        {
            // IsHide is the inverse of CanHideItemShow, and the check runs only for HideType 2 or
            // 4 with a positive ThemeType.
            IsHide = !this.GetModel<ThemeModel>().CanHideItemShow(info.ItemConfig.ID);
            if (characterIcon != null)
            {
                characterIcon.material = IsHide ? Util.GrayMat : null;
            }
        }
        else if (info.ItemConfig.HideType == 4 && info.ItemConfig.ThemeType > 0)
        {
            IsHide = !this.GetModel<ThemeModel>().CanHideItemShow(info.ItemConfig.ID);
        }

        // Runs on every Init, after the hide branch, so a reused card loses its gray when the new
        // item is not hidden.
        icon.material = IsHide ? Util.GrayMat : null;
        if (nameTxt != null)
        {
            nameTxt.text = LocalizationManager.Instance.Get(info.ItemConfig.Name, nameTxt);
        }

        // Slot-based types replace info.Star with the model's per-slot star. For example, a table
        // card at index 2 shows GetTableStar(2, info.ID).
        var starRe = info.Star;
        if (info.ItemType == ItemType.Table)
        {
            starRe = this.GetModel<ItemModel>().GetTableStar(index, info.ID);
        }
        else if (info.ItemType == ItemType.Seat)
        {
            starRe = this.GetModel<ItemModel>().GetSeatStar(index, info.ID);
        }
        else if (info.ItemType == ItemType.Operation)
        {
            starRe = this.GetModel<ItemModel>().GetOperationStar(index, info.ID);
        }

        star.Init(starRe);

        if (!dontShowUnlock)
        {
            UpdateLock();
        }

        // The same three slot-based types get per-slot figures through SetEffectTxtSpecial; all
        // other types get the flat ItemInfo values.
        if (info.ItemType == ItemType.Table || info.ItemType == ItemType.Seat || info.ItemType == ItemType.Operation)
        {
            SetEffectTxtSpecial(effectTxt, effectTxt1);
        }
        else
        {
            SetEffectTxt(effectTxt, effectTxt1);
        }
    }

    /// <summary>
    /// Writes at most one effect line: MakeEffect takes priority over DecOrderTime, and when
    /// neither is positive effectTxt1 is left as it was. A per-slot value replaces the config value
    /// only when the model holds an unlock record for _index.
    /// </summary>
    private void SetEffectTxtSpecial(TextMeshProUGUI effectTxt, TextMeshProUGUI effectTxt1)
    {
        var model = this.GetModel<ItemModel>();
        if (Info.MakeEffect > 0)
        {
            if (effectTxt1 != null)
            {
                var percent = Info.MakeEffect;
                // Only operations have a per-slot make effect; a table or seat with MakeEffect
                // keeps the ItemInfo value.
                if (Info.ItemType == ItemType.Operation &&
                    model.UnlockOperationInfos.TryGetValue(_index, out var info))
                {
                    percent = info.GetMakeEffectPercent(Info.ID);
                }

                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(403, effectTxt1, null, percent.ToString()), percent);
            }
        }
        else if (Info.ItemConfig.DecOrderTime > 0)
        {
            if (effectTxt1 != null)
            {
                var percent = Info.ItemConfig.DecOrderTime;
                // These two checks are separate ifs, but an item has a single ItemType, so at most
                // one of them replaces the percent.
                if (Info.ItemType == ItemType.Table && model.UnlockTableInfos.TryGetValue(_index, out var info))
                {
                    percent = info.GetDecOrderTimePercent(Info.ID);
                }

                if (Info.ItemType == ItemType.Seat && model.UnlockSeatInfos.TryGetValue(_index, out var info1))
                {
                    percent = info1.GetDecOrderTimePercent(Info.ID);
                }

                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(411, effectTxt1, null, percent.ToString()), percent);
            }
        }

        if (effectTxt != null)
        {
            // The score starts from Info.Score and is replaced by the per-slot score when the
            // matching unlock record exists.
            var score = Info.Score;
            if (Info.ItemType == ItemType.Table && model.UnlockTableInfos.TryGetValue(_index, out var info))
            {
                score = info.GetScore(Info.ID);
            }
            else if (Info.ItemType == ItemType.Seat && model.UnlockSeatInfos.TryGetValue(_index, out var info1))
            {
                score = info1.GetScore(Info.ID);
            }
            else if (Info.ItemType == ItemType.Operation && model.UnlockOperationInfos.TryGetValue(_index, out var info2))
            {
                score = info2.GetScore(Info.ID);
            }
            effectTxt.text = string.Format(LocalizationManager.Instance.Get(408, effectTxt, null, score.ToString()), score);
        }
    }

    /// <summary>
    /// Checks the effect fields in a fixed priority and writes only the first positive one. For
    /// example, TipPerMinute 5 with MaxTip 20 shows only the tip-per-minute line. It is public so
    /// ItemPanelBase.UpdateUnlockInfo can fill its own detail labels with flat values.
    /// </summary>
    public void SetEffectTxt(TextMeshProUGUI effectTxt, TextMeshProUGUI effectTxt1)
    {
        if (Info.TipPerMinute > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(404, effectTxt1, null, Info.TipPerMinute.ToString()), Info.TipPerMinute);
            }
        }
        else if (Info.DecCustomerEatTime > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(409, effectTxt1, null, Info.DecCustomerEatTime.ToString()), Info.DecCustomerEatTime);
            }
        }
        else if (Info.MaxTip > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(406, effectTxt1, null, Info.MaxTip.ToString()), Info.MaxTip);
            }
        }
        else if (Info.MakeEffect > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(403, effectTxt1, null, Info.MakeEffect.ToString()), Info.MakeEffect);
            }
        }
        else if (Info.ItemConfig.DecOrderTime > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(411, effectTxt1, null, Info.ItemConfig.DecOrderTime.ToString()), Info.ItemConfig.DecOrderTime);
            }
        }
        else if (Info.DecCustomerShowTime > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(410, effectTxt1, null, Info.DecCustomerShowTime.ToString()), Info.DecCustomerShowTime);
            }
        }
        else if (Info.UpCustomerWaitTime > 0)
        {
            if (effectTxt1 != null)
            {
                effectTxt1.text = string.Format(LocalizationManager.Instance.Get(412, effectTxt1, null, Info.UpCustomerWaitTime.ToString()), Info.UpCustomerWaitTime);
            }
        }

        // The score line is written even when no effect field is positive.
        if (effectTxt != null)
        {
            effectTxt.text = string.Format(LocalizationManager.Instance.Get(408, effectTxt, null, Info.Score.ToString()), Info.Score);
        }
    }

    /// <summary>
    /// Virtual. ItemPanelBase.UnlockItemSuccess calls it after a purchase to flip the card's
    /// overlays without running Init again.
    /// </summary>
    public virtual void UpdateLock()
    {
        if (unlock != null)
        {
            unlock.SetActive(Info.IsUnlocked);
        }

        lockTran.SetActive(!Info.IsUnlocked);
    }
}
