/*
 * Fills one progress row from ThemeModel: the item icon when the item id is positive, a
 * current/max label and a float fill ratio, so 3 of 10 gives 0.3.
 */
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThemeProgress : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private Image progressFill;
    [SerializeField] private TextMeshProUGUI progressText;

    public void Init(ThemeConfig config, int index)
    {
        var curProgress = this.GetModel<ThemeModel>().GetThemeProgress(config, index, out var maxProgress, out var itemID);
        if (itemID > 0)
        {
            Util.SetImage(icon.transform,  ConfigLoader.GetConfig<ItemConfig>(itemID).IconPath);
        }

        progressText.text = $"{curProgress}/{maxProgress}";
        progressFill.fillAmount = (float)curProgress / maxProgress;
    }
}
