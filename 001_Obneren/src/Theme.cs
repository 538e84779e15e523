/*
 * Runs one theme tile in the theme grid. ThemePanel calls Init, which sets the icon, the lock
 * overlay from ThemeModel's unlock and DLC state, and the demo-only tip. For theme 2 in demo or
 * playtest builds, Init also shows a wishlist route in place of the normal button. Start wires the
 * tile's button to the callback given to Init and clears the lock text once FishingLevel reaches
 * the theme's unlock level. The wishlist route unlocks theme 2 after a delay and runs Init again
 * so the tile redraws.
 */
using System.Collections;
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class Theme : NormalQController
{
    public ThemeConfig ThemeConfig { get; private set; }
    [SerializeField] private Button btn;
    [SerializeField] private Image icon;
    [SerializeField] private Transform lockTrans;
    [SerializeField] private TextMeshProUGUI lockLevelTxt;
    [SerializeField] private TextMeshProUGUI wishListUnlockTxt;
    [SerializeField] private Button wishListUnlock;
    [SerializeField] private Transform formalTip;
    
    private UnityAction<Theme> _onClick;
    private Coroutine _getRewardCoroutine;

    private void Start()
    {
        btn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            _onClick?.Invoke(this);
        });

        // Fires with the current level at registration and on every change; ThemeConfig is null
        // until Init runs, hence the check.
        this.GetModel<FishingModel>().FishingLevel.RegisterWithInitValue(level =>
        {
            if (ThemeConfig != null && level >= ThemeConfig.UnlockLevel)
            {
                lockLevelTxt.text = string.Empty;
            }
        }).UnRegisterWhenGameObjectDestroyed(this);

        wishListUnlock.onClick.AddListener(OnClickWishListUnlock);
    }

    public void Init(ThemeConfig config, UnityAction<Theme> onClickItem)
    {
        ThemeConfig = config;
        _onClick = onClickItem;

        Util.SetImage(icon.transform, config.ArtPath);
        
        // Themes hidden in demo show the formal-build tip instead of the lock overlay.
        var isTestHide = (GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest) && config.HideInDemo;
        formalTip.SetActive(isTestHide);
        
        // A theme counts as unlocked only if the model has unlocked it and its DLC is owned.
        var isUnlocked =  this.GetModel<ThemeModel>().IsThemeUnlocked(config.ID) && this.GetModel<ThemeModel>().HadDlc(config);
        lockTrans.SetActive(!isUnlocked && !isTestHide);
        if (!isUnlocked)
        {
            lockLevelTxt.text = string.Format(LocalizationManager.Instance.Get(9002, lockLevelTxt, null, config.UnlockLevel.ToString()), config.UnlockLevel);
        }

        var isShowWishListUnlock = ThemeConfig.ID == 2 && (GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest) &&
                                   !this.GetModel<ThemeModel>().IsThemeUnlocked(2);
        wishListUnlockTxt.SetActive(isShowWishListUnlock);
        lockLevelTxt.SetActive(!isShowWishListUnlock);
        // Disabling the Button component stops clicks from selecting the tile while the wishlist
        // route is shown.
        btn.enabled = !isShowWishListUnlock;
    }

    private void OnDisable()
    {
        // A wait still pending here is cleared, and the theme is granted at once instead of after
        // the delay.
        if (_getRewardCoroutine != null)
        {
            _getRewardCoroutine = null;
            OnGetReward();
            
        }
    }

    private void OnClickWishListUnlock()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        // Opens the store wishlist page, then grants theme 2 after a 6 second wait. A click while
        // the wait runs starts no second one, so the reward is granted once.
        Application.OpenURL($"steam://store/{SteamManager.WishID}?utm_source=game&utm_medium=wishlist");
        if (_getRewardCoroutine == null)
        {
            _getRewardCoroutine = StartCoroutine(GetReward());
        }
    }

    private IEnumerator GetReward()
    {
        yield return new WaitForSeconds(6f);
        _getRewardCoroutine = null;
        OnGetReward();
    }

    private void OnGetReward()
    {
        FailTip failTip;
        // The failure tip is ignored; Init then re-reads the unlock state.
        this.GetModel<ThemeModel>().TryUnlockTheme(2, out failTip, true);
        Init(ThemeConfig, _onClick);
    }
}
