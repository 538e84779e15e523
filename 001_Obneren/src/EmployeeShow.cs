/*
 * Draws a grid tile for one employee with icon, name and stars, plus lock and unlock overlays that
 * follow Info.IsUnlocked. The click listener is added once in Awake and reads _onClick at click
 * time, so calling Init again swaps the callback without stacking listeners.
 */
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EmployeeShow : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private Star star;
    [SerializeField] private Button btn;
    [SerializeField] protected GameObject unlock;
    [SerializeField] protected GameObject lockTran;

    private UnityAction<EmployeeShow> _onClick;
    public EmployeeInfo Info { get; private set; }

    private void Awake()
    {
        btn.onClick.AddListener(() => { _onClick?.Invoke(this); });
    }

    public virtual void Init(EmployeeInfo info, UnityAction<EmployeeShow> onClick, bool dontShowUnlock = false, int tableIndex = -1)
    {
        Info = info;
        _onClick = onClick;

        Util.SetImage(icon.transform, info.Config.ArtPath);
        nameTxt.text = LocalizationManager.Instance.Get(info.Config.Name, nameTxt);
        star.Init(info.Star);

        // Callers pass true to leave the lock overlays as they are.
        if (!dontShowUnlock)
        {
            UpdateLock();   
        }
    }

    public virtual void UpdateLock()
    {
        unlock.SetActive(Info.IsUnlocked);
        lockTran.SetActive(!Info.IsUnlocked);
    }
}
