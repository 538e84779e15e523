/*
 * Shows one employee's details. Init fills the fixed name, job, description and icon, then
 * UpgradeInfo fills the stars, costs, max marker and current and next skill text. The upgrade
 * button asks EmployeeModel to upgrade the stored employee. On success UpgradeInfo reruns so the
 * same panel shows the new star; on failure the model's fail tip is shown.
 */
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EmployeeInfoPanel : UIPanel
{
    [SerializeField] protected Button closeBtn;

    [SerializeField] private Image icon;
    [SerializeField] private Star star;
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private TextMeshProUGUI jobTxt;
    [SerializeField] private TextMeshProUGUI describeTxt;
    [SerializeField] private TextMeshProUGUI skillLv1Txt;
    [SerializeField] private TextMeshProUGUI skillDesc1Txt;
    [SerializeField] private TextMeshProUGUI skillLv2Txt;
    [SerializeField] private TextMeshProUGUI skillDesc2Txt;
    [SerializeField] private TextMeshProUGUI scoreCostTxt;
    [SerializeField] private TextMeshProUGUI coinCostTxt;
    [SerializeField] private Transform max;
    [SerializeField] protected Button upgradeBtn;

    /// <summary>
    /// Set by Init and used by UpgradeInfo and OnClickUpgrade, so Init must run before the upgrade
    /// button is pressed.
    /// </summary>
    private EmployeeInfo _info;

    protected virtual void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        upgradeBtn.onClick.AddListener(OnClickUpgrade);
    }

    public void Init(EmployeeInfo info)
    {
        _info = info;

        Util.SetImage(icon.transform, info.Config.ArtPath);
        nameTxt.text = LocalizationManager.Instance.Get(info.Config.Name, nameTxt);
        jobTxt.text = LocalizationManager.Instance.Get(info.Config.Job, jobTxt);
        describeTxt.text = LocalizationManager.Instance.Get(info.Config.Describe, describeTxt);
        
        UpgradeInfo();
    }

    private void UpgradeInfo()
    {
        this.star.Init(_info.Star);
        coinCostTxt.text = _info.UpgradeCost.ToString();
        scoreCostTxt.text = _info.ScoreAsked.ToString();
        
        max.SetActive(_info.IsMaxLevel);
        
        var star = _info.Star;
        skillLv1Txt.text = $"{LocalizationManager.Instance.Get(61, skillLv1Txt)} Lv.{star}";
        UpdateSkillTxt(skillDesc1Txt, _info.StarEffectConfigs.Find(x => x.Star == star));
        // The config count is taken as one past the highest star. For example, with 4 configs for
        // stars 0 to 3, star 2 shows Lv.3 as next, and star 3 puts Max in both next fields.
        if (star + 1 < _info.StarEffectConfigs.Count)
        {
            skillLv2Txt.text = $"{LocalizationManager.Instance.Get(61, skillLv2Txt)} Lv.{star + 1}";
            UpdateSkillTxt(skillDesc2Txt, _info.StarEffectConfigs.Find(x => x.Star == star + 1));
        }
        else
        {
            skillLv2Txt.text = "Max";
            skillDesc2Txt.text = "Max";
        }
    }

    private void UpdateSkillTxt(TextMeshProUGUI skillDescTxt, StarEffectConfig config)
    {
        // Cleared first so that a config with no positive field leaves the label empty instead of
        // keeping the old text.
        skillDescTxt.text = string.Empty;
        // Only the first positive field in this order is described, even when a config sets
        // several. For example, UpRating 5 with UpTip 3 shows only the rating text. The effect id
        // is checked last, and its text comes from CharacterEffectConfig's translation id.
        if (config.UpRating > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(401, skillDescTxt), config.UpRating);
        }
        else if (config.UpPrice > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(402, skillDescTxt), config.UpPrice);
        }
        else if (config.UpProductivity > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(403, skillDescTxt), config.UpProductivity);
        }
        else if (config.UpTip > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(404, skillDescTxt), config.UpTip);
        }
        else if (config.UpEatSpeed > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(405, skillDescTxt), config.UpEatSpeed);
        }
        else if (config.UpMaxTip > 0)
        {
            skillDescTxt.text = string.Format(LocalizationManager.Instance.Get(406, skillDescTxt), config.UpMaxTip);
        }
        else if (config.EmployeeEffectID > 0)
        {
            skillDescTxt.text = LocalizationManager.Instance.Get(ConfigLoader.GetConfig<CharacterEffectConfig>(config.EmployeeEffectID).TranslateID, skillDescTxt);
        }
    }

    private void OnClickUpgrade()
    {
        // failTip is filled by the model and shown only when the upgrade is refused.
        if (this.GetModel<EmployeeModel>().TryUpgradeEmployee(_info, out var failTip))
        {
            UpgradeInfo();
        }
        else
        {
            GameManager.Instance.ShowFailTip(failTip);
        }
    }
}
