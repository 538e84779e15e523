/*
 * Lists the themes and shows the details of the selected one. Each enable rebuilds the grid and
 * re-selects the last clicked tile. Tiles report clicks through OnClickItem, which fills the name,
 * progress rows, bonus rows, unlock cost and use state. Unlocking and using go through ThemeModel
 * and then refresh the grid or the use markers. UpdateUse, OnClickUnlock and OnClickUse read
 * _clickTheme, which only OnClickItem sets.
 */
using System;
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class ThemePanel : UIPanel
{
    [SerializeField] private Button closeBtn;
    [SerializeField] private GameObject themeGrid;
    [SerializeField] private GameObject themeTemplate;
    [SerializeField] private TextMeshProUGUI themeName;
    [SerializeField] private List<ThemeProgress> progressList;
    [SerializeField] private List<ThemeEffect> effects;
    [SerializeField] private Button unlockBtn;
    [SerializeField] private Button useBtn;
    [SerializeField] private GameObject usingGo;
    [SerializeField] private TextMeshProUGUI unlockCost;
    [SerializeField] private GameObject unlockInfo;

    /// <summary>
    /// Passed as the third argument of TryUnlockTheme.
    /// </summary>
    [SerializeField] private bool test;
    private Theme _clickTheme;
    private bool _isCheck;
    
    private void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        unlockBtn.onClick.AddListener(OnClickUnlock);
        useBtn.onClick.AddListener(OnClickUse);
        // The details stay hidden until a tile is clicked.
        unlockInfo.SetActive(false);
    }

    private void OnEnable()
    {
        RefreshThemeGrid();
        // Unity's bool check on the stored tile is false if it was never set or has been
        // destroyed.
        if (_clickTheme)
        {
            OnClickItem(_clickTheme);
        }
    }

    /// <summary>
    /// Children are named by position. Each slot reuses the child with that name or clones the
    /// template, so existing tiles are reused and surplus ones stay hidden. Themes without their
    /// DLC get no slot, so the indexes stay contiguous.
    /// </summary>
    private void RefreshThemeGrid()
    {
        foreach (Transform item in themeGrid.transform)
        {
            item.gameObject.SetActive(false);
        }
        var themeConfigs = this.GetModel<ThemeModel>().ThemeConfigs;
        var index = 0;
        foreach (var keyValuePair in themeConfigs)
        {
            if (!this.GetModel<ThemeModel>().HadDlc(keyValuePair.Value))
            {
                continue;
            }
            var go = themeGrid.transform.Find(index.ToString());
            if (go == null)
            {
                go = Util.Clone(themeTemplate.transform, themeGrid.transform, index);
            }
            go.GetComponent<Theme>().Init(keyValuePair.Value, OnClickItem);
            go.gameObject.SetActive(true);
            index++;
        }
    }

    private void OnClickItem(Theme theme)
    {
        unlockInfo.SetActive(true);
        _clickTheme = theme;
        themeName.text = LocalizationManager.Instance.Get(theme.ThemeConfig.Name, themeName);
        for (var i = 0; i < progressList.Count; i++)
        {
            // Each progress row gets its own index, which it passes with the config to ThemeModel.
            progressList[i].Init(theme.ThemeConfig, i);
        }

        // One unlock flag drives the check marks on every bonus row.
        _isCheck = this.GetModel<ThemeModel>().IsThemeItemEffectUnlocked(theme.ThemeConfig.ID);
        // Effects fill slots in order, skipping zero values, so a slot's meaning depends on which
        // bonuses the theme has; slots left over are hidden. The first three writes need at least
        // three slots.
        var themeEffectIndex = 0;
        effects.ForEach(effect => effect.SetActive(false));
        if (theme.ThemeConfig.BoostCount > 0)
        {
            effects[themeEffectIndex].Init((int)ThemeEffect.EffectType.StolenLimit, theme.ThemeConfig.BoostCount, false, _isCheck);
            themeEffectIndex++;
        }

        if (theme.ThemeConfig.BoostTicketLimit > 0)
        {
            effects[themeEffectIndex].Init((int)ThemeEffect.EffectType.BonusLimit, theme.ThemeConfig.BoostTicketLimit, false, _isCheck);
            themeEffectIndex++;
        }

        if (theme.ThemeConfig.BoostTicketRatio > 0)
        {
            effects[themeEffectIndex].Init((int)ThemeEffect.EffectType.BonusTicket, theme.ThemeConfig.BoostTicketRatio, true, _isCheck);
            themeEffectIndex++;
        }

        // The board bonus is written only if a slot is left after the first three.
        if (themeEffectIndex < effects.Count)
        {
            if (theme.ThemeConfig.BoostBoardRatio > 0)
            {
                effects[themeEffectIndex]
                    .Init((int)ThemeEffect.EffectType.BoardBonus, theme.ThemeConfig.BoostBoardRatio, true, _isCheck);
            }
        }

        unlockCost.text = theme.ThemeConfig.UnlockMoney.ToString();
        UpdateUse();
    }

    private void UpdateUse()
    {
        useBtn.SetActive(this.GetModel<ThemeModel>().IsThemeUnlocked(_clickTheme.ThemeConfig.ID));
        usingGo.SetActive(this.GetModel<ThemeModel>().IsThemeUsing(_clickTheme.ThemeConfig.ID));
    }

    private void OnClickUnlock()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        FailTip failTip;
        if (this.GetModel<ThemeModel>().TryUnlockTheme(_clickTheme.ThemeConfig.ID, out failTip, test))
        {
            // The grid is rebuilt so the tile's lock overlay shows the unlock.
            RefreshThemeGrid();
            UpdateUse();
        }
        else
        {
            GameManager.Instance.ShowFailTip(failTip);
        }
    }

    private void OnClickUse()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        this.GetModel<ThemeModel>().UseTheme(_clickTheme.ThemeConfig.ID);
        UpdateUse();
    }
}
