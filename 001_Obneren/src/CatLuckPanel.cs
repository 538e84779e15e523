/*
 * Draws a random luck reward from a cat, with a cooldown between draws. Clicking starts GetLuck,
 * which sets the cooldown in GameModel and waits for the open animation. It then picks a luck
 * entry, stores its ID, fades in its text, grants its rewards and shows the reward page. Until the
 * ClickCat task is complete the entry is fixed by the task; after that it is weighted random,
 * without DLC entries when the DLC is missing. A CatCoolDownTime listener updates the timer label
 * on every change, and reaching 0 returns the panel to the clickable cat. OnEnable restores the
 * opened state and stored text while the cooldown runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 猫咪好运功能面板
/// </summary>
public class CatLuckPanel : UIPanel
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    [SerializeField] private Button closeBtn;
    /// <summary>
    /// 交互按钮
    /// </summary>
    [SerializeField] private Button btn;
    /// <summary>
    /// 锁定状态动画组件
    /// </summary>
    [SerializeField] private Animator lockAnim;
    /// <summary>
    /// 打开状态动画组件
    /// </summary>
    [SerializeField] private Animator openAnim;
    /// <summary>
    /// 猫对象
    /// </summary>
    [SerializeField] private GameObject cat;
    /// <summary>
    /// 好运描述文本
    /// </summary>
    [SerializeField] private TextMeshProUGUI descTxt;
    /// <summary>
    /// 倒计时文本
    /// </summary>
    [SerializeField] private TextMeshProUGUI timeTxt;
    /// <summary>
    /// 时间倒计时底板
    /// </summary>
    [SerializeField] private GameObject timeBg;
    [Header("获得奖励页面")]
    /// <summary>
    /// 获得奖励页面
    /// </summary>
    [SerializeField] private GameObject rewardPanel;
    /// <summary>
    /// 关闭奖励面板按钮
    /// </summary>
    [SerializeField] private Button closeRewardBtn;
    /// <summary>
    /// 获得奖励页面-数量
    /// </summary>
    [SerializeField] private TextMeshProUGUI rewardCountTxt;
    /// <summary>
    /// 获得奖励页面-金币图片
    /// </summary>
    [SerializeField] private GameObject goldImg;
    /// <summary>
    /// 获得奖励页面-时间图片
    /// </summary>
    [SerializeField] private GameObject timeImg;
    /// <summary>
    /// 获得奖励页面-奖券图片
    /// </summary>
    [SerializeField] private GameObject ticketImg;
    /// <summary>
    /// 猫咪按钮冷却时间
    /// </summary>
    private int _coolDownTime;

    private GameModel GameModel => this.GetModel<GameModel>();
    private void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        closeRewardBtn.onClick.AddListener(() => { rewardPanel.SetActive(false); });
        btn.onClick.AddListener(OnClickBtn);
        // Read once from config 101. It is in seconds, since UpdateCoolDownTime formats
        // CatCoolDownTime as minutes and seconds.
        _coolDownTime = (int)ConfigLoader.GetConfig<ConstConfig>(101).Value;
        // RegisterWithInitValue calls UpdateCoolDownTime at once with the current value, so the
        // label is correct before OnEnable runs.
        GameModel.CatCoolDownTime.RegisterWithInitValue(UpdateCoolDownTime).UnRegisterWhenGameObjectDestroyed(gameObject);

        rewardPanel.SetActive(false);
    }

    private void OnEnable()
    {
        if (GameModel.CatCoolDownTime.Value > 0)
        {
            lockAnim.gameObject.SetActive(false);
            // The Animator stays disabled, so the open animation is not played again when the
            // panel reopens during the cooldown.
            openAnim.GetComponent<Animator>().enabled = false;
            openAnim.gameObject.SetActive(true);
            cat.SetActive(false);

            if (GameModel.CatLuckId.Value > 0)
            {
                var luckConfig = ConfigLoader.GetConfig<LuckConfig>(GameModel.CatLuckId.Value);
                descTxt.text = LocalizationManager.Instance.Get(luckConfig.Describe);
                descTxt.text = ShowSingleColumTxt(descTxt.text);
            }
        }
        else
        {
            CanClickShow();
        }
    }

    private void CanClickShow()
    {
        lockAnim.gameObject.SetActive(true);
        lockAnim.GetComponent<Animator>().enabled = true;
        openAnim.gameObject.SetActive(false);
        descTxt.text = string.Empty;
        cat.SetActive(true);
        rewardPanel.SetActive(false);
    }

    /// <summary>
    /// 刷新CD的UI显示
    /// </summary>
    private void UpdateCoolDownTime(int second)
    {
        // Minutes are not capped at 59: 125 shows 02:05 and 3725 shows 62:05. At 0 the label
        // clears and the panel resets.
        timeTxt.text = second == 0 ? string.Empty : $"{second / 60:D2}:{second % 60:D2}";
        timeBg.SetActive(second > 0);
        if (second == 0)
        {
            CanClickShow();
        }
    }

    /// <summary>
    /// 交互按钮点击事件
    /// </summary>
    private void OnClickBtn()
    {
        if (GameModel.CatCoolDownTime.Value != 0)
        {
            //没有冷却结束，不让点击
            return;
        }

        lockAnim.gameObject.SetActive(false);
        openAnim.gameObject.SetActive(true);
        openAnim.GetComponent<Animator>().enabled = true;
        cat.SetActive(false);
        StartCoroutine(GetLuck());
        AudioManager.Instance.PlayAudio(AudioType.ClickCatLuck);
    }

    /// <summary>
    /// 竖排显示某些语言
    /// </summary>
    /// <param name="text"></param>
    private string ShowSingleColumTxt(string text)
    {
        var lan = LocalizationManager.Instance.GetLanguage();

        //简体，繁体，日语竖排显示
        if (lan == SystemLanguage.ChineseSimplified || lan == SystemLanguage.ChineseTraditional || lan == SystemLanguage.Japanese)
        {
            // Each character goes on its own line, so a 4-character phrase becomes 4 lines for
            // vertical display. English breaks at spaces, one word per line, and other languages
            // stay unchanged.
            return string.Join("\n", text.ToCharArray());
        }

        else if (LocalizationManager.Instance.GetLanguage() == SystemLanguage.English)
        {
            return text.Replace(" ", "\n");
        }
        else
        {
            return text;
        }
    }

    private System.Collections.IEnumerator GetLuck()
    {
        //屏蔽按钮防止动画播放过程中被"鼠标光标掠过"状态激活，导致松开时接着播放一段点击动画
        closeBtn.interactable = false;

        // The cooldown starts before the first wait, so the guard in OnClickBtn blocks a second
        // click during the draw.
        GameModel.CatCoolDownTime.Value = _coolDownTime;

        // Waits for the length of layer 0's current state minus 0.3 s, so the luck appears just
        // before the open animation ends.
        var length = openAnim.GetCurrentAnimatorStateInfo(0).length - 0.3f;
        yield return new WaitForSeconds(length);

        //生成随机好运
        List<LuckConfig> configs = ConfigLoader.GetConfigsList<LuckConfig>();
        if (!SteamManager.IsDlcInstalled())
        {
            //没有DLC的话，过滤掉DLC的配置
            configs.RemoveAll(x => x.IsDlc);
        }

        TaskConfig config;
        LuckConfig luckConfig;
        // While the ClickCat task is incomplete, the out config holds the task, and its Param
        // names the luck ID to give. Early draws therefore follow the task instead of chance.
        if (this.GetModel<TaskModel>().IsTaskComplete(TaskType.ClickCat, out config))
        {
            //按权重随机好运
            luckConfig = GameModel.GetRandomConfigByWeight(configs, c => c.Weight);
        }
        else
        {
            luckConfig = configs.Find(c => c.ID == config.Param);
        }

        // Stored so OnEnable can show this luck's text again while the cooldown runs.
        GameModel.CatLuckId.Value = luckConfig.ID;
        descTxt.text = LocalizationManager.Instance.Get(luckConfig.Describe, descTxt);
        descTxt.text = ShowSingleColumTxt(descTxt.text);
        //设置文本渐显
        descTxt.color = new Color(descTxt.color.r, descTxt.color.g, descTxt.color.b, 0);
        // The alpha is set to 0 first, so the 0.3 s tween fades the text in.
        descTxt.DOColor(new Color(descTxt.color.r, descTxt.color.g, descTxt.color.b, 1), 0.3f);

        yield return new WaitForSeconds(1);

        //显示奖励界面
        rewardPanel.SetActive(true);

        // The three reward kinds are checked separately. Each positive one is granted, but the
        // display keeps only the last, and money comes last. BoostTime is in seconds and shown in
        // minutes, so 600 shows 10.
        if (luckConfig.BoostTime > 0)
        {
            //增加加速时间
            GameModel.BoostTime.Value += luckConfig.BoostTime;

            rewardCountTxt.text = string.Format(LocalizationManager.Instance.Get(57, rewardCountTxt, null, (luckConfig.BoostTime / 60).ToString()), luckConfig.BoostTime / 60);
            timeImg.SetActive(true);
            goldImg.SetActive(false);
            ticketImg.SetActive(false);
        }

        if (luckConfig.BoostTicket > 0)
        {
            //增加加速卷
            this.GetModel<FishingModel>().BoostTicket.Value += luckConfig.BoostTicket;

            rewardCountTxt.text = $"+{luckConfig.BoostTicket}";
            timeImg.SetActive(false);
            goldImg.SetActive(false);
            ticketImg.SetActive(true);
        }

        if (luckConfig.Money > 0)
        {
            //增加金币
            GameModel.Money.Value += luckConfig.Money;

            rewardCountTxt.text = luckConfig.Money.ToString();
            timeImg.SetActive(false);
            goldImg.SetActive(true);
            ticketImg.SetActive(false);
        }

        // The progress value is the drawn luck's ID, not a count.
        this.GetModel<TaskModel>().TaskProgress(TaskType.ClickCat, luckConfig.ID);

        // Turned back on only here, so the close button stays off for the whole draw.
        closeBtn.interactable = true;
    }
}
