/*
 * Shows one theme bonus row: Init maps the type to a localised label, appends the count, sets the
 * check mark and shows the row.
 */
using TMPro;
using UnityEngine;

public class ThemeEffect : MonoBehaviour
{
    public enum EffectType { StolenLimit, BonusLimit, BonusTicket, BoardBonus }
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private TextMeshProUGUI countTxt;
    [SerializeField] private GameObject check;
    public void Init(int type, int count, bool isRatio, bool isCheck)
    {
        var textID = 0;
        
        switch (type)
        {
            case (int)EffectType.StolenLimit:
                textID = 7003;
                break;
            case (int)EffectType.BonusLimit:
                textID = 7005;
                break;
            case (int)EffectType.BonusTicket:
                textID = 7006;
                break;
            case (int)EffectType.BoardBonus:
                textID = 7007;
                break;
        }

        // Example: count 15 with isRatio gives "+15%" and without it "+15"; a type outside the
        // enum keeps textID 0.
        var value = $"+{count}{(isRatio ? "%" : string.Empty)}";
        nameTxt.text = LocalizationManager.Instance.Get(textID, nameTxt, value) + value;
        check.SetActive(isCheck);
        gameObject.SetActive(true);
    }
}
