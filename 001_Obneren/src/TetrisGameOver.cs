/*
 * Fills the game-over panel with the gold and time reward and a title. The title is text 8120 when
 * the top score ended the run and text 60 otherwise. Tetris activates the panel before calling
 * Init.
 */
using TMPro;
using UnityEngine;

public class TetrisGameOver : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtGold;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private TextMeshProUGUI txtTitle;

    public void Init(int gold, int time, bool isHighest = false)
    {
        txtGold.text = gold.ToString();
        txtTime.text = string.Format(LocalizationManager.Instance.Get(57, txtTime, null, time.ToString()), time);
        if (isHighest)
        {
            txtTitle.text = LocalizationManager.Instance.Get(8120, txtTitle);
        }
        else
        {
            txtTitle.text = LocalizationManager.Instance.Get(60, txtTitle);
        }
    }
}
