/*
 * Holds references to the reward popup's gold and boost-ticket displays, count texts, close button
 * and description text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : UIPanel
{
    public GameObject rewardGold;
    public TextMeshProUGUI rewardGoldCountText;
    public GameObject rewardBoostTicket;
    public TextMeshProUGUI rewardBoostTicketCountText;
    public Button rewardCloseBtn;
    public TextMeshProUGUI rewardDescribe;
}
