/*
 * A settings panel whose Awake ties each control to GameModel bindable values or to the window
 * controller. Values flow from the control to the model, and callbacks registered with
 * RegisterWithInitValue carry them back to the control and on to the audio systems. Those
 * callbacks run at once with the stored value, so controls start out matching the model. Language
 * arrows step an index through a fixed list, wrapping at both ends. The localization manager
 * changes only when the chosen language differs from the current one. OnEnable refreshes the
 * language label and shows the screen switcher only when more than one monitor is found.
 */
using IngameDebugConsole;
using Kirurobo;
using QFramework;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : UIPanel
{
    [SerializeField] Button closeButton;
    [SerializeField] Toggle topWindowToggle;

    #region 语言选择

    [SerializeField] Button languageLeftButton;
    [SerializeField] Button languageRightButton;
    [SerializeField] TextMeshProUGUI languageTxt;
    /// <summary>
    /// Labels are picked by the index LocalizationUtility gives for a language, and the arrows step
    /// that same index, so this order and that mapping must agree; the list's Count also sets the
    /// wrap point.
    /// </summary>
    readonly List<string> _languageNames = new List<string>() {
        "简体中文",
        "繁體中文",
        "English",
        "日本語",
        "한국어",
        "Español",
        "Português",
        "Français",
        "Deutsch",
        "Русский",
    };
    /// <summary>
    /// Position in _languageNames, kept between 0 and Count - 1 by the wraps in the arrow handlers.
    /// </summary>
    int _languageIndex;
    /// <summary>
    /// The language last chosen here; the label is always drawn from this rather than from
    /// _languageIndex.
    /// </summary>
    SystemLanguage _changeLanguage;
    #endregion
    #region 音量调整
    [SerializeField] Slider bgmSlider;
    [SerializeField] Slider audioSlider;
    #endregion
    #region 窗口位置
    [SerializeField] Button pxLeftButton;
    [SerializeField] Button pxLeftPlusButton;
    [SerializeField] OnMouseOverItem pxLeftButtonOnMouseOver;
    [SerializeField] Button pxRightButton;
    [SerializeField] Button pxRightPlusButton;
    [SerializeField] OnMouseOverItem pxRightButtonOnMouseOver;
    [SerializeField] TextMeshProUGUI pxTxt;
    #endregion
    #region 切换屏幕
    [SerializeField] Button changeScreenLeftButton;
    [SerializeField] Button changeScreenRightButton;
    [SerializeField] GameObject changeScreen;
    #endregion
    #region 调出开始菜单
    [SerializeField] Button startBtn;
    [SerializeField] Button quitBtn;
    #endregion
    #region 调试按钮
    [SerializeField] Button testPxLeftButton;
    [SerializeField] Button testPxRightButton;
    [SerializeField] TextMeshProUGUI testPxTxt;
    [SerializeField] TextMeshProUGUI testWinPosTxt;
    /// <summary>
    /// Horizontal window position driven only by the debug buttons, starting at 0 and not stored in
    /// the model.
    /// </summary>
    int testPosX = 0;
    #endregion
    #region 作弊按钮
    [SerializeField] Button cheatBtn;
    float cheatClickTimer = 0.0f;
    int cheatClickCount = 0;
    bool isClickCheat = false;
    #endregion

    void Awake()
    {
        closeButton.onClick.AddListener(Hide);
        #region 语言选择
        // Seeded from the active language so the first arrow press steps from where the game
        // already is.
        _changeLanguage = LocalizationManager.Instance.GetLanguage();
        _languageIndex = LocalizationUtility.GetLanguageTextIndex(_changeLanguage);
        languageLeftButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            _languageIndex--;
            // Left of the first entry wraps to the last: from 0 the index becomes 9 with ten
            // names.
            if (_languageIndex < 0)
            {
                _languageIndex = _languageNames.Count - 1;
            }

            ChangeLanguage();
        });

        languageRightButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            _languageIndex++;
            // Right of the last entry wraps to the first: from 9 the index returns to 0.
            if (_languageIndex >= _languageNames.Count)
            {
                _languageIndex = 0;
            }

            ChangeLanguage();
        });
        #endregion
        #region 音量调整
        // Both directions go through BgmVolume: the slider writes the model, and the callback
        // below writes the slider and the music source.
        bgmSlider.onValueChanged.AddListener((float value) => {
            this.GetModel<GameModel>().BgmVolume.Value = value;
        });

        this.GetModel<GameModel>().BgmVolume.RegisterWithInitValue((float volume) =>
        {
            bgmSlider.value = volume;
            // The music source is left alone while a crossfade runs, so the setting does not
            // overwrite the fade's volume mid-way.
            if (CrossFadeMusic.Instance != null && !CrossFadeMusic.Instance.isFading())
            {
                CrossFadeMusic.Instance.audioSource.volume = volume;
            }
        }).UnRegisterWhenGameObjectDestroyed(gameObject);

        audioSlider.onValueChanged.AddListener((float value) => {
            this.GetModel<GameModel>().AudioVolume.Value = value;
        });

        // Each audio target is checked for existence before use, since either manager may be
        // absent when this runs.
        this.GetModel<GameModel>().AudioVolume.RegisterWithInitValue((float volume) => {
            audioSlider.value = volume;
            if (AudioManager.Instance)
            {
                AudioManager.Instance.SetSoundVolum(volume);
            }
            if (PizzaGameManager.instance)
            {
                PizzaGameManager.instance.SetSoundVolum();
            }
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
        #endregion
        // The toggle writes IsTopmost; the model callback below sets isOn back, so the toggle
        // starts at the stored state.
        topWindowToggle.onValueChanged.AddListener((bool val) =>
        {
            this.GetModel<GameModel>().IsTopmost.Value = val;
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });

        #region 窗口当前位置初始化
        this.GetModel<GameModel>().IsTopmost.RegisterWithInitValue((bool isTopmost) =>
        {
            topWindowToggle.isOn = isTopmost;
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
        #endregion

        #region 切换屏幕
        changeScreenLeftButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            var isLeft = this.GetModel<GameModel>().IsMainDisplayOnLeft;

            // The left arrow selects monitor value 0 and the right arrow value 1; nothing here
            // reads the monitor count except OnEnable.
            this.GetModel<GameModel>().MonitorToFit.Value = 0;
        });

        changeScreenRightButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            var isLeft = this.GetModel<GameModel>().IsMainDisplayOnLeft;

            this.GetModel<GameModel>().MonitorToFit.Value = 1;
        });

        // The label follows every change of WindowPos, including those made by ChangeWinPos.
        this.GetModel<GameModel>().WindowPos.RegisterWithInitValue((int windowPos) =>
        {
            pxTxt.text = $"{windowPos} px";
        }).UnRegisterWhenGameObjectDestroyed(gameObject);

        // Clicks move the offset by 1 or 10 pixels per press, each with a click sound.
        pxLeftButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            ChangeWinPos(-1);
        });
        pxLeftPlusButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            ChangeWinPos(-10);
        });
        // Each time the hover event fires, the offset moves one more pixel, without a click sound.
        pxLeftButtonOnMouseOver.onMouseOverEvent.AddListener(() => { ChangeWinPos(-1); });

        pxRightButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            ChangeWinPos(1);
        });
        pxRightPlusButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            ChangeWinPos(10);
        });
        pxRightButtonOnMouseOver.onMouseOverEvent.AddListener(() => { ChangeWinPos(1); });
        #endregion
        #region 调试按钮
        testPxTxt.text = $"{testPosX} px";
        UpdateTestWinPos();

        testPxLeftButton.onClick.AddListener(() =>
        {
            testPosX--;
            testPxTxt.text = $"{testPosX} px";
            UpdateTestWinPos();
            // Moves the window to x = testPosX with WindowPos as y; for example, WindowPos 40
            // after one left press gives (-1, 40).
            UniWindowController.current.windowPosition = new Vector2(testPosX, this.GetModel<GameModel>().WindowPos.Value);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });

        testPxRightButton.onClick.AddListener(() =>
        {
            testPosX++;
            testPxTxt.text = $"{testPosX} px";
            UpdateTestWinPos();
            UniWindowController.current.windowPosition = new Vector2(testPosX, this.GetModel<GameModel>().WindowPos.Value);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });

        // The debug row's parent is visible only in a debug build running outside the editor.
        testPxLeftButton.transform.parent.SetActive(Debug.isDebugBuild && !Application.isEditor);
        #endregion
        startBtn.onClick.AddListener(() =>
        {
            // Hides settings and brings the start panel back.
            Hide();
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.StartPanel);
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        });
        quitBtn.onClick.AddListener(Application.Quit);

        #region 打开作弊窗口
        cheatBtn.onClick.AddListener(OnClickCheat);
        #endregion
    }

    /// <summary>
    /// Adds val to WindowPos with no clamping, so 0 plus -10 gives -10. The WindowPos callback then
    /// redraws pxTxt, and the debug text is refreshed after it.
    /// </summary>
    void ChangeWinPos(int val)
    {
        this.GetModel<GameModel>().WindowPos.Value += val;
        UpdateTestWinPos();
    }

    void UpdateTestWinPos()
    {
        // Shows the window's position and size next to the current screen resolution, for checking
        // offsets in debug builds.
        int maxWidth = Screen.currentResolution.width;
        int maxheight = Screen.currentResolution.height;
        testWinPosTxt.text = $"WindowPos:{UniWindowController.current.windowPosition} size:{UniWindowController.current.windowSize}" +
            $" maxWidth:{maxWidth} maxHeight:{maxheight} winPos:{UniWindowController.current.windowPosition}";
    }
    void OnEnable()
    {
        int displayCount = UniWindowController.GetMonitorCount();
        // The screen-switch row appears only when the controller reports two or more monitors.
        changeScreen.SetActive(displayCount > 1);
        UpdateLanguageTxt();
    }

    private void Update()
    {
        // Counting starts with the first click on the cheat button. Twenty clicks within 5 seconds
        // of that click open the debug console and reset the counter and timer; fewer by then
        // reset them too, so the next click starts a new count.
        if (isClickCheat)
        {
            cheatClickTimer += Time.deltaTime;
            // Checked every frame, so the console opens on the frame the twentieth click is
            // counted, as long as the timer has not passed 5 seconds.
            if (cheatClickTimer <= 5.0f && cheatClickCount >= 20)
            {
                GameManager.Instance.OpenDebugLogConsole();
                isClickCheat = false;
                cheatClickTimer = 0.0f;
                cheatClickCount = 0;
            }
            else if (cheatClickTimer > 5.0f)
            {
                isClickCheat = false;
                cheatClickTimer = 0.0f;
                cheatClickCount = 0;
            }
        }
    }

    private void OnClickCheat()
    {
        // The first click starts the timer in Update; later clicks only add to the count.
        isClickCheat = true;
        cheatClickCount++;
    }

    void ChangeLanguage()
    {
        // Maps the stepped index to a language and draws its label before any change is applied.
        _changeLanguage = LocalizationUtility.GetSystemLanguageByIndex(_languageIndex);

        UpdateLanguageTxt();

        // Changes the language only when it differs, so stepping back onto the active language
        // does nothing further.
        if (LocalizationManager.Instance.GetLanguage() != _changeLanguage)
        {
            LocalizationManager.Instance.ChangeLanguage(_changeLanguage);
        }
    }

    void UpdateLanguageTxt()
    {
        languageTxt.text = _languageNames[LocalizationUtility.GetLanguageTextIndex(_changeLanguage)];

    }
}
