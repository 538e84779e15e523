/*
 * Lists every employee in a grid and shows a detail area for the clicked one, with an unlock
 * section or an upgrade section chosen by IsEmployeeUnlocked. Unlocking and upgrading go through
 * EmployeeModel, and on success the sections change in place instead of the grid being rebuilt.
 * The virtual methods let derived panels change the unlock check, add detail through
 * UpdateNormalInfo and alter each step. The grid is rebuilt on every OnEnable, so reopening the
 * panel reflects model changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeePanel : UIPanel
{
    [SerializeField] protected Button closeBtn;
    [SerializeField] protected GameObject employeeGrid;
    [SerializeField] protected GameObject employeeTemplate;
    
    [SerializeField] protected GameObject employeeInfo;
    //未解锁
    [SerializeField] protected TextMeshProUGUI unlockCost;
    [SerializeField] protected Button unlockBtn;
    [SerializeField] protected GameObject unlockInfo;
    [SerializeField] protected TextMeshProUGUI unlockConditionDesc;
    [SerializeField] protected TextMeshProUGUI skillDesc;
    //已解锁
    [SerializeField] protected GameObject upgradeInfo;
    [SerializeField] protected Button upgradeBtn;
    //消耗
    [SerializeField] protected TextMeshProUGUI upgradeCost;
    //更新信息
    [SerializeField] protected EmployeeShow upgradeEmployee;
    //描述
    [SerializeField] protected List<TextMeshProUGUI> levelDescribes;
    [SerializeField] protected List<TextMeshProUGUI> levelNames;
    //测试用，强制解锁不验证条件
    [SerializeField] protected bool test;

    /// <summary>
    /// The tile last clicked; the unlock and upgrade buttons act on it, so they rely on a click
    /// having happened first.
    /// </summary>
    protected EmployeeShow _employee;
    
    protected virtual void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        // The detail area stays hidden until an employee is clicked.
        employeeInfo.SetActive(false);
        unlockBtn.onClick.AddListener(OnClickUnlock);
        upgradeBtn.onClick.AddListener(OnClickUpgrade);
    }

    protected virtual void OnEnable()
    {
        RefreshEmployeeGrid();
    }

    protected void RefreshEmployeeGrid()
    {
        // Tiles are named by index and reused; hiding them all first keeps any tiles beyond the
        // current count hidden.
        foreach (Transform child in employeeGrid.transform)
        {
            child.gameObject.SetActive(false);
        }

        var infos = this.GetModel<EmployeeModel>().EmployeeInfos;
        var index = 0;
        foreach (var info in infos)
        {
            Transform child = employeeGrid.transform.Find($"{index}");
            if (child == null)
            {
                child = Util.Clone(employeeTemplate.transform, employeeGrid.transform, index);
            }

            child.GetComponent<EmployeeShow>().Init(info.Value, OnClickEmployee);
            child.gameObject.SetActive(true);
            index++;
        }
    }

    protected virtual void OnClickEmployee(EmployeeShow item)
    {
        _employee = item;
        employeeInfo.SetActive(true);
        var isUnlock = IsEmployeeUnlocked(item);
        unlockInfo.SetActive(!isUnlock);
        upgradeInfo.SetActive(isUnlock);

        if (!isUnlock)
        {
            UpdateUnlockInfo(item);
        }
        else
        {
            UpgradeInfo(item);
        }
        // Runs in both states after the section-specific update; it is empty here and exists for
        // overrides.
        UpdateNormalInfo(item);
    }

    protected virtual bool IsEmployeeUnlocked(EmployeeShow item)
    {
        return item.Info.IsUnlocked;
    }

    protected virtual void UpdateNormalInfo(EmployeeShow item)
    {
        
    }
    
    protected virtual void UpdateUnlockInfo(EmployeeShow item)
    {
        var config = item.Info.Config;
        unlockCost.text = config.UnlockMoney.ToString();
        // Goes through the overridable check, so a derived panel's unlock rule also decides
        // whether the button shows.
        unlockBtn.SetActive(!IsEmployeeUnlocked(item));
        
        unlockConditionDesc.text = LocalizationManager.Instance.Get(config.ConditionDes, unlockConditionDesc);
        // For condition 4 the localized text is used as a format string filled with
        // ConditionValue; for any other condition it is shown as it is.
        if (config.Condition == 4)
        {
            unlockConditionDesc.text =string.Format(LocalizationManager.Instance.Get(config.ConditionDes, unlockConditionDesc), config.ConditionValue);
        }
        skillDesc.text = LocalizationManager.Instance.Get(config.Describe, skillDesc);
    }

    protected virtual void OnClickUnlock()
    {
        test = false;
        if (this.GetModel<EmployeeModel>().TryUnlockEmployee(_employee.Info, test, out var failTip))
        {
            UnlockItemSuccess(_employee.Info);
        }
        else
        {
            Debug.Log($"解锁失败 {failTip}");
            GameManager.Instance.ShowFailTip(failTip);
        }
    }

    protected virtual void UnlockItemSuccess(EmployeeInfo info)
    {
        unlockBtn.SetActive(false);
        // Refreshes the clicked tile's lock overlays so the grid matches without being rebuilt.
        _employee.UpdateLock();
        unlockInfo.SetActive(false);
        upgradeInfo.SetActive(true);
        UpgradeInfo(_employee);
    }

    protected virtual void UpgradeInfo(EmployeeShow item)
    {
        // dontShowUnlock is true, so this preview tile's lock overlays are left as they are.
        // Clicking it calls OnClickEmployee with the preview tile, which then becomes _employee.
        upgradeEmployee.Init(item.Info, OnClickEmployee, true);

        upgradeBtn.SetActive(!item.Info.IsMaxLevel);

        upgradeCost.text = item.Info.UpgradeCost.ToString();
        
        // Every child of the button follows the max-level state, txtMax included, so the txtMax
        // line must come after this loop to take effect.
        foreach (Transform child in upgradeBtn.transform)
        {
            child.SetActive(!item.Info.IsMaxLevel);
        }
        upgradeBtn.transform.Find("txtMax").SetActive(item.Info.IsMaxLevel);

        var level = item.Info.Star;
        // All rows are reset to gray first so the black colouring of a previously shown employee
        // with more stars does not carry over.
        foreach (var describe in levelDescribes)
        {
            describe.color = Color.gray;
        }
        foreach (var describe in levelNames)
        {
            describe.color = Color.gray;
        }
        // Rows up to the current star are drawn black and the rest gray; e.g. at star 2, rows 0
        // and 1 are black. Row index shows star index + 1 (an employee's star configs start at star
        // 0). This assumes levelNames has at least as many entries as levelDescribes.
        for (var index = 0; index < levelDescribes.Count; index++)
        {
            if (index + 1 <= level)
            {
                levelDescribes[index].color = Color.black;
                levelNames[index].color = Color.black;
            }
            
            // Each row takes the first positive effect field, in the same order as the info panel,
            // and a row whose config has none stays empty.
            levelDescribes[index].text = string.Empty;
            var config = item.Info.StarEffectConfigs.Find(x => x.Star == index + 1);
            if (config.UpRating > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(401, levelDescribes[index]), config.UpRating);
            }
            else if (config.UpPrice > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(402, levelDescribes[index]), config.UpPrice);
            }
            else if (config.UpProductivity > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(403, levelDescribes[index]), config.UpProductivity);
            }
            else if (config.UpTip > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(404, levelDescribes[index]), config.UpTip);
            }
            else if (config.UpEatSpeed > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(405, levelDescribes[index]), config.UpEatSpeed);
            }
            else if (config.UpMaxTip > 0)
            {
                levelDescribes[index].text = string.Format(LocalizationManager.Instance.Get(406, levelDescribes[index]), config.UpMaxTip);
            }
            else if (config.EmployeeEffectID > 0)
            {
                levelDescribes[index].text = LocalizationManager.Instance.Get(ConfigLoader.GetConfig<CharacterEffectConfig>(config.EmployeeEffectID).TranslateID, levelDescribes[index]);
            }
        }
    }

    protected virtual void OnClickUpgrade()
    {
        // After a successful upgrade both the upgrade section and the extra-info method are
        // refreshed.
        if (this.GetModel<EmployeeModel>().TryUpgradeEmployee(_employee.Info, out var failTip))
        {
            UpgradeInfo(_employee);
            UpdateNormalInfo(_employee);
        }
        else
        {
            GameManager.Instance.ShowFailTip(failTip);
        }
    }
}
