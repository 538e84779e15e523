/*
 * Shows a reward popup with gold, a formatted time line, and the remaining score and exchanged
 * coin appended after their localized labels. Init fills the texts and activates the popup, and
 * the close button hides it again. GetNumberString shortens large numbers according to the current
 * language.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FruitGetReward : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI txtGold;
    [SerializeField]
    private TextMeshProUGUI txtTime;
    [SerializeField]
    private TextMeshProUGUI txtLeftScore;
    [SerializeField]
    private TextMeshProUGUI txtExchangeCoin;
    [SerializeField]
    private Button close;

    private void Awake()
    {
        close.onClick.AddListener(() => { transform.SetActive(false); });
    }

    public void Init(int gold, int time, int leftScore, int exchangeCoin)
    {
        txtGold.text = gold.ToString();
        txtTime.text = string.Format(LocalizationManager.Instance.Get(57, txtTime, null, time.ToString()), time);
        txtLeftScore.text = LocalizationManager.Instance.Get(8109, txtLeftScore, GetNumberString(leftScore),null) + GetNumberString(leftScore);
        txtExchangeCoin.text = LocalizationManager.Instance.Get(8110, txtExchangeCoin, GetNumberString(exchangeCoin),null) + GetNumberString(exchangeCoin);
        transform.SetActive(true);
    }

    private string GetNumberString(int number)
    {
        var language = LocalizationManager.Instance.GetLanguage();
        if (language is SystemLanguage.Chinese or SystemLanguage.ChineseSimplified or SystemLanguage.ChineseTraditional)
        {
            if (number >= 10000)
            {
                // Chinese languages use units of ten thousand with integer division, so 25000
                // shows as "2w", and values below 10000 print in full.
                return $"{number / 10000}w";
            }
        }
        else
        {
            if (number >= 1000000)
            {
                var m = number / 1000000f;
                // Other languages keep one decimal place, so 1500000 shows as "1.5M" and 2500 as
                // "2.5K". Values below 1000 print in full.
                return $"{m:0.0}M";
            }
            if (number >= 1000)
            {
                var k = number / 1000f;
                return $"{k:0.0}K";
            }
        }

        return number.ToString();
    }
    
}
