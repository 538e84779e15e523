/*
 * Displays a fruit's type name and count from its serialized fields, set once in Awake. The
 * highlight starts hidden and ShowHighlight toggles it.
 */
using TMPro;
using UnityEngine;

public class FruitItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI countTxt;
    [SerializeField]
    private TextMeshProUGUI nameTest;
    [SerializeField]
    private Transform _highlight;
    public int count;
    public FruitType type;

    private void Awake()
    {
        _highlight.SetActive(false);
        nameTest.text = type.ToString();
        // Later changes to count or type are not reflected, because the texts are written only
        // here.
        countTxt.text = count.ToString();
    }

    public void ShowHighlight(bool isShow)
    {
        _highlight.SetActive(isShow);
    }
}
