/*
 * Mail/ad panel that alternates between two ad views each time it opens and runs a reward cooldown
 * from a stored timestamp. OnEnable picks the ad and compares gm.ADTime with the current time in
 * seconds. It then either starts the per-second countdown coroutine or shows the reward. The
 * reward button grants items only after the timestamp has passed, then restarts the countdown.
 * Setting IsOpen forwards the state to PostMail. Disabling the panel clears that state and stops
 * the countdown, so the remaining time is recomputed on the next open.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ADPanel1 : UIPanel
{
    public Button btnWish;
    public Button Close;

    [SerializeField] private Button btnReward;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private TextMeshProUGUI txtReward;
    [SerializeField] private Transform rewardicon;

    [SerializeField] private TextMeshProUGUI txtReward2;
    [SerializeField] private Transform rewardicon2;

    private GameModel gm;

    private bool isOpen = false;
    [HideInInspector]
    public bool IsOpen
    {
        get => isOpen;
        set
        {
            isOpen = value;

            PostMail.Instance.SetIsOpen(isOpen);
        }
    }

    public Transform ad1;
    public Transform ad2;

    /// <summary>
    /// Holds 0 or 1. OnEnable toggles it each time and OnWishClick reads it, so the store page
    /// matches the visible ad. From the initial 0, the first open shows ad2 and sets 1.
    /// </summary>
    private int nADIndex;

    private void Awake()
    {
        IsOpen = false;
        Close.onClick.AddListener(() =>
        {
            IsOpen = false;
            gameObject.SetActive(false);
        });
        btnWish.onClick.AddListener(OnWishClick);
        btnReward.onClick.AddListener(OnRewardClick);

        nADIndex = 0;
    }

    private void OnDisable()
    {
        IsOpen = false;
        // Stopping the coroutine means the countdown does not run while the panel is hidden;
        // OnEnable restarts it from ADTime.
        StopAllCoroutines();
    }

    private void Start()
    {
        gm = this.GetModel<GameModel>();
    }

    private void OnEnable()
    {
        if (nADIndex == 0)
        {
            nADIndex = 1;

            ad2.SetActive(true);
            ad1.SetActive(false);
        }
        else
        {
            nADIndex = 0;

            ad2.SetActive(false);
            ad1.SetActive(true);
        }

        // OnEnable runs before Start on the first activation, so gm may still be null here.
        if(gm == null)
        {
            gm = this.GetModel<GameModel>();
        }

        // DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds, the scale
        // ADTime is compared in. If ADTime is 1,030 and now is 1,000, timeLeft is 30 and the
        // countdown runs 30 one-second steps.
        long timeNow = System.DateTime.Now.Ticks / 10000000;
        int timeLeft = (int)(gm.ADTime.Value - timeNow);
        if (timeLeft > 0)
        {
            StartCoroutine(CO_Time(timeLeft));
        }
        else
        {
            txtTime.SetActive(false);
            txtReward.SetActive(true);
            rewardicon.SetActive(true);
            txtReward.text = "x" + ConfigLoader.GetConfig<ConstConfig>(31).Value;

            rewardicon2.SetActive(true);
            txtReward2.text = string.Format(LocalizationManager.Instance.Get(57, txtReward2, null, ConfigLoader.GetConfig<ConstConfig>(33).Value.ToString()), ConfigLoader.GetConfig<ConstConfig>(33).Value);
        }
    }

    private IEnumerator CO_Time(int time)
    {
        Util.Check(time > 0, "检查为何倒计时是负数还能走这来");
        // Each pass redraws the time and hides the reward before waiting one second. The label
        // counts down to 1, then the loop exits to the reward view.
        while (time > 0)
        {
            txtTime.SetActive(true);
            txtReward.SetActive(false);
            rewardicon.SetActive(false);
            txtTime.text = string.Format(LocalizationManager.Instance.Get(63, txtTime, null, Util.GetTimeString(time)), Util.GetTimeString(time));

            rewardicon2.SetActive(false);

            yield return new WaitForSeconds(1f);
            time--;
        }
        txtTime.SetActive(false);
        txtReward.SetActive(true);
        rewardicon.SetActive(true);
        txtReward.text = "x" + ConfigLoader.GetConfig<ConstConfig>(31).Value;

        rewardicon2.SetActive(true);
    }

    private void OnRewardClick()
    {
        long timeNow = System.DateTime.Now.Ticks / 10000000;
        int timeLeft = (int)(gm.ADTime.Value - timeNow);
        if (timeLeft <= 0)
        {
            // ReSetADTime decides whether the grant happens, but the countdown restarts from
            // config 32 either way. Config 31 is added as tickets. Config 33 is multiplied by 60
            // into BoostTime, so a value of 5 adds 300.
            if (GameManager.Instance.ReSetADTime())
            {
                this.GetModel<FishingModel>().BoostTicket.Value += (int)ConfigLoader.GetConfig<ConstConfig>(31).Value;

                this.GetModel<GameModel>().BoostTime.Value += (int)ConfigLoader.GetConfig<ConstConfig>(33).Value * 60;
            }

            StartCoroutine(CO_Time((int)ConfigLoader.GetConfig<ConstConfig>(32).Value));
        }

        // Counted on every click, including clicks made during the countdown.
        this.GetModel<TaskModel>().TaskProgress(TaskType.ClickMail, 1);
    }

    private void OnWishClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);

        // Index 0 and 1 map to the two wish IDs; any other value opens nothing.
        if (nADIndex == 0)
        {
            Application.OpenURL("steam://store/" + SteamManager.ADWishID1.ToString());
            return;
        }

        if (nADIndex == 1)
        {
            Application.OpenURL("steam://store/" + SteamManager.ADWishID2.ToString());
            return;
        }
    }
}
