using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a short tip text for a few seconds and logs it. A mini-game's tip shows on the given
/// part of that game's panel.
/// </summary>
public class TipsManager : MonoBehaviour
{
    public static TipsManager instance;

    [SerializeField] private GameObject tip;
    [SerializeField] private TextMeshProUGUI tipText;
    [SerializeField] private GameObject littleGameTip;
    [SerializeField] private TextMeshProUGUI littleGameTipText;
    [SerializeField] private float showTime = 2f;

    private Coroutine _tipCoroutine;
    private Coroutine _littleGameTipCoroutine;

    private void Awake()
    {
        instance = this;
        tip.SetActive(false);
        littleGameTip.SetActive(false);
    }

    /// <summary>
    /// onTop brings the tip in front of the panels open beside it.
    /// </summary>
    public void ShowTip(string text, bool onTop = false)
    {
        Debug.Log("Tip: " + text);
        tipText.text = text;
        if (onTop)
        {
            tip.transform.SetAsLastSibling();
        }
        _tipCoroutine = Show(tip, _tipCoroutine);
    }

    public void ShowLittleGameTip(string text, Transform parent)
    {
        Debug.Log("Tip: " + text);
        littleGameTipText.text = text;
        littleGameTip.transform.SetParent(parent, false);
        littleGameTip.transform.SetAsLastSibling();
        _littleGameTipCoroutine = Show(littleGameTip, _littleGameTipCoroutine);
    }

    private Coroutine Show(GameObject tipObj, Coroutine running)
    {
        // A new tip replaces the one showing and gets the full time.
        if (running != null)
        {
            StopCoroutine(running);
        }
        tipObj.SetActive(true);
        return StartCoroutine(HideLater(tipObj));
    }

    private IEnumerator HideLater(GameObject tipObj)
    {
        yield return new WaitForSeconds(showTime);
        tipObj.SetActive(false);
    }
}
