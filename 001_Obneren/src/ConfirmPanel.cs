/*
 * Reusable yes/no dialog: Init sets the message and rebinds both buttons so each runs its optional
 * callback and then hides the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmPanel : UIPanel
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Button confirmBtn;
    [SerializeField] private Button cancelBtn;

    /// <summary>
    /// UI初始化
    /// </summary>
    public void Init(string text, UnityAction onConfirm,UnityAction onCancel)
    {
        this.text.text = text;
        // Clearing first keeps callbacks from an earlier Init from firing again on a reused panel.
        confirmBtn.onClick.RemoveAllListeners();
        confirmBtn.onClick.AddListener(() =>
        {
            onConfirm?.Invoke();
            Hide();
        });
        cancelBtn.onClick.RemoveAllListeners();
        cancelBtn.onClick.AddListener(() =>
        {
            onCancel?.Invoke();
            Hide();
        });
    }
}
