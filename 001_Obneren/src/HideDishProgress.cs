/*
 * Fills one progress row toward unlocking a hidden dish. The target comes from the item's
 * HideDishInfo and the current value from ThemeModel, and the index selects both the config
 * segment and which theme count is read.
 */
using QFramework;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideDishProgress : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private Image progressFill;
    [SerializeField] private TextMeshProUGUI progressText;
    /// <summary>
    /// Returns the current count and passes the target out through targetCount. When HideDishInfo
    /// is empty, it logs an error, both values are 0 and the row is left untouched.
    /// </summary>
    public int Init(ItemConfig config, int index,out int targetCount)
    {
        int currentCount = 0;
        targetCount = 0;
        if (string.IsNullOrEmpty(config.HideDishInfo))
        {
            Debug.LogError("物品表 隐藏菜品解锁配置为空，物品id："+config.ID);
            return targetCount;
        }
        else
        {
             // HideDishInfo is split into segments by Util.splitStrs[1], and the segment at index
             // is parsed as ints. Element 0 is the item whose icon is shown and element 1 is the
             // target count.
             List<int> list = Util.ParseStringToIntList(Util.ParseStringToStringList(config.HideDishInfo, Util.splitStrs[1])[index]);

            switch (index)
            {
                case 0:
                    currentCount = this.GetModel<ThemeModel>().GetThemeRestaurantCount(config.ThemeType, 0);
                    break;
                case 1:
                    currentCount = this.GetModel<ThemeModel>().GetThemeKitchenCount(config.ThemeType, 0);
                    break;
                case 2:
                    currentCount = this.GetModel<ThemeModel>().GetThemeFrontCount(config.ThemeType, 0);
                    break;
                // Any index other than 0, 1 or 2 keeps the current count at 0.
                default:
                    break;    
            }

            Util.SetImage(icon.transform, ConfigLoader.GetConfig<ItemConfig>(list[0]).IconPath);
            targetCount = list[1];
            progressText.text = $"{currentCount}/{targetCount}";
            // For example, a current count of 3 and a target of 5 gives the text "3/5" and a fill
            // of 0.6.
            progressFill.fillAmount = (float)currentCount / targetCount;
        }
        return currentCount;

    }
}
