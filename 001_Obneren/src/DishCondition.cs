/*
 * Shows progress toward making a required number of one dish, refreshing whenever ItemModel
 * reports that a dish was made.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DishCondition : NormalQController
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private TextMeshProUGUI progressTxt;
    [SerializeField] private Image progressFill;

    private int _id;
    private int _needCount;

    private void Start()
    {
        // Registered in Start, so updates arrive only after the first frame; Init calls
        // UpdateProgress itself to cover the time before that.
        this.GetModel<ItemModel>().OnMadeDish
            .Register(UpdateProgress)
            .UnRegisterWhenGameObjectDestroyed(gameObject);
    }

    public void Init(int id, int needCount)
    {
        _id = id;
        _needCount = needCount;

        var config = ConfigLoader.GetConfig<ItemConfig>(id);
        Util.SetImage(icon.transform, config.IconPath);
        nameTxt.SetActive(false);

        UpdateProgress();
    }

    private void UpdateProgress()
    {
        int madeNum = this.GetModel<ItemModel>().GetMadeDishCount(_id);

        progressTxt.text = $"{madeNum}/{_needCount}";
        // Making 3 of 5 shows 3/5 and a fill of 0.6. The float cast avoids integer division, which
        // would give 0.
        progressFill.fillAmount = madeNum / (float)_needCount;
    }
}
