/*
 * Reward popup that, on Init, shows gold and time amounts, adds them to the shared game model,
 * plays a payment sound, and hides when closed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using QFramework;

public class PokeRewardPanel : UIPanel
{
  [SerializeField] private TextMeshProUGUI txtGold;
  [SerializeField] private TextMeshProUGUI txtTime;
  [SerializeField] private Button close;
  void Awake()
  {
    close.onClick.AddListener(OnClockClick);
  }
  public void Init(int gold, int time)
  {
    transform.SetActive(true);
    txtGold.text = "" + gold;
    txtTime.text = "" + time;
    this.GetModel<GameModel>().Money.Value += gold;
    // Time is scaled by 60 before adding, so Init(g, 5) shows 5 but adds 300 to BoostTime; each
    // Init call credits again.
    this.GetModel<GameModel>().BoostTime.Value += time*60;
    AudioManager.Instance.PlayAudio(AudioType.CustomerPay);
  }

  private void OnClockClick()
  {
    transform.SetActive(false);
  }
}
