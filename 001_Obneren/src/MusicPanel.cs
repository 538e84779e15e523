/*
 * Drives the background-music panel: a track list, previous and next buttons, play and pause,
 * three loop-mode toggles of which only one should be on, a spinning disc image and a seek slider.
 * Track names come from localization and are rebuilt when the language changes. List rows are
 * cloned from a template child named "0" and named by their 1-based track number, which is how
 * highlighting finds them. Loading and playback go through ResManager, CrossFadeMusic and
 * AudioManager. GameManager holds the loop type and the playing flag that Update reads to spin the
 * disc.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicItem : MonoBehaviour
{
    public Image btnImg;
    public TMPro.TextMeshProUGUI txt;
    public TMPro.TextMeshProUGUI txt2;
    void Awake()
    {
        txt2.SetActive(false);
    }

    public void Init(string str)
    {
        txt.text = str;
    }

    /// <summary>
    /// A selected row gets white text, UI focus through Button.Select and its second label shown; a
    /// deselected row gets black text with that label hidden. A Button must sit on the same object.
    /// </summary>
    public void ChooseThis(bool isChoose)
    {
        if (isChoose)
        {
            txt.color = Color.white;
            GetComponent<Button>().Select();
        }
        else
        {
            txt.color = Color.black;
        }
        txt2.SetActive(isChoose);
    }
}


public class MusicPanel : UIPanel
{

    /// <summary>
    /// Holds the 21 base names plus 6 more when the DLC check passes; entry i - 1 is the name for
    /// track i.
    /// </summary>
    private List<string> lstBGMNames = new List<string>();
    public static MusicPanel instance;
    [SerializeField]
    private Button Close;
    [SerializeField]
    private Toggle btnRandomOrder;
    [SerializeField]
    private Toggle btnList;
    [SerializeField]
    private Button btnLeft;
    [SerializeField]
    private Button btnRight;
    [SerializeField]
    private Toggle btnLoopOne;
    [SerializeField]
    private Button btnPlay;
    [SerializeField]
    private Button btnPause;
    [SerializeField]
    private Transform disk;
    [SerializeField]
    private Transform content;
    [SerializeField]
    private Transform MusicEff;
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private List<Sprite> lstDiscs;
    [SerializeField]
    private List<Sprite> lstDiscsDlc;
    /// <summary>
    /// Holds a 1-based track number. It stays 0 until OnEnable copies a positive value from
    /// CrossFadeMusic or a row or arrow button sets it.
    /// </summary>
    private int playIndex;
    private float time;
    /// <summary>
    /// Assigned in Start, so it is still null during the first OnEnable.
    /// </summary>
    private AudioSource audioSource;
    void Awake()
    {
        instance = this;
        Close.onClick.AddListener(()=>{
            transform.SetActive(false);
        });

        btnPause.onClick.AddListener(OnPauseClick);
        btnPlay.onClick.AddListener(OnPlayClick);
        btnRandomOrder.onValueChanged.AddListener((flag)=>{
            if(flag)
                OnRandomClick();
        });
        btnList.onValueChanged.AddListener((flag)=>{
            if(flag)
                OnListClick();
        });
        btnLoopOne.onValueChanged.AddListener((flag)=>{
            if(flag)
                OnOneLoopClick();
        });
        btnLeft.onClick.AddListener(OnLeftClick);
        btnRight.onClick.AddListener(OnRightClick);
        InitBgmNames();
        
        progressBar.onValueChanged.AddListener(OnSliderChanged);
        Util.Check(null != lstDiscs, "Check");

        // The listener is removed automatically when this GameObject is destroyed.
        LocalizationManager.Instance.OnChangeLanguage.Register(OnChangeLanguage).UnRegisterWhenGameObjectDestroyed(gameObject);
    }

    void InitBgmNames()
    {
        lstBGMNames.Clear();
        // The range 351 to 371 inclusive gives 21 entries, the same count the arrow buttons wrap
        // around.
        for (int i = 351; i <= 371; ++i)
        {
            lstBGMNames.Add(LocalizationManager.Instance.Get(i));
        }

        if (SteamManager.IsDlcInstalled())
        {
            for (int i = 380; i <= 385; ++i)
            {
                lstBGMNames.Add(LocalizationManager.Instance.Get(i));
            }
        }
    }

    void OnChangeLanguage()
    {
        // Names must be rebuilt before InitMusicList, which copies them into the row labels.
        InitBgmNames();
        InitMusicList();
    }

    public override void Start()
    {
        base.Start();
        audioSource = AudioManager.Instance.GetAudioSource(AudioType.BGM);
        InitMusicList();
        // Repeats OnEnable's highlighting, because Unity runs OnEnable before Start, while
        // audioSource was still null and that loop was skipped.
        if (null != audioSource)
        {
            foreach (Transform child in content)
            {
                child.GetComponent<MusicItem>().ChooseThis(false);
                if (playIndex.ToString() == child.name)
                {
                    child.GetComponent<MusicItem>().ChooseThis(true);
                }
            }
        }
        // DLC discs are added after the base ones, so lstDiscs[n - 1] stays the disc for track n.
        if (SteamManager.IsDlcInstalled()) lstDiscs.AddRange(lstDiscsDlc);
        disk.GetComponent<Image>().sprite = lstDiscs[playIndex - 1];
        // The saved loop type is applied first and the matching toggle is then switched on. Its
        // onValueChanged handler finds that type already stored and does nothing.
        EM_MusicLoopType default_BGM_LoopType = (EM_MusicLoopType)GameManager.Instance.GetBGMLoopType();
        SetLoopType(default_BGM_LoopType);
        switch (default_BGM_LoopType)
        {
            case EM_MusicLoopType.ListLoop:
                btnList.isOn = true;
                break;
            case EM_MusicLoopType.OneLoop:
                btnLoopOne.isOn = true;
                break;
            case EM_MusicLoopType.Random:
            // Stored values that match no case fall back to Random.
            default:
                btnRandomOrder.isOn = true;
                break;
        }
    }
    private void OnEnable()
    {
        // CrossFadeMusic's index wins when it is positive, so reopening the panel highlights the
        // track it holds.
        if(CrossFadeMusic.Instance.playIndex > 0)
        {
            playIndex = CrossFadeMusic.Instance.playIndex;
        }
        if (null != audioSource)
        {
            foreach (Transform child in content)
            {
                child.GetComponent<MusicItem>().ChooseThis(false);
                if (playIndex.ToString() == child.name)
                {
                    child.GetComponent<MusicItem>().ChooseThis(true);
                }
            }
        }
    }
    void SetLoopType(EM_MusicLoopType type)
    {
        // The choice is stored in GameManager, and every toggle except the chosen one is greyed.
        GameManager.Instance.SetBGMLoopType((int)type);

        //显示
        Util.GrayImg(btnRandomOrder.transform, type != EM_MusicLoopType.Random);
        Util.GrayImg(btnList.transform, type != EM_MusicLoopType.ListLoop);
        Util.GrayImg(btnLoopOne.transform, type != EM_MusicLoopType.OneLoop);
    }
    void OnRandomClick()
    {
        if(GameManager.Instance.GetBGMLoopType() != (int)EM_MusicLoopType.Random)
        {
            SetLoopType(EM_MusicLoopType.Random);
        }
    }
    void OnOneLoopClick()
    {
        if(GameManager.Instance.GetBGMLoopType() != (int)EM_MusicLoopType.OneLoop)
        {
            SetLoopType(EM_MusicLoopType.OneLoop);
        }

    }
    void OnListClick()
    {
        if(GameManager.Instance.GetBGMLoopType() != (int)EM_MusicLoopType.ListLoop)
        {
            SetLoopType(EM_MusicLoopType.ListLoop);
        }

    }
    void OnLeftClick()
    {
        // Wraps within 1 to 21: from 1, Left gives 0, which becomes 21.
        playIndex--;
        if (playIndex < 1)
        {
            playIndex = 21;
        }
        LoadBGM(playIndex);
    }
    void OnRightClick()
    {
        // From 21, Right gives 22, which becomes 1.
        playIndex++;
        if (playIndex > 21)
        {
            playIndex = 1;
        }
        LoadBGM(playIndex);
    }

    /// <summary>
    /// Both buttons are hidden, then the one for the opposite action is shown, so only Pause is
    /// visible while playing. The shared bIsBGMPlaying flag also drives the effect object and the
    /// disc spin in Update.
    /// </summary>
    void SetPlayType(EM_PlayType em_PlayType)
    {
        btnPlay.SetActive(false);
        btnPause.SetActive(false);

        switch (em_PlayType)
        {
            case EM_PlayType.Play:
                GameManager.Instance.bIsBGMPlaying = true;
                MusicEff.SetActive(GameManager.Instance.bIsBGMPlaying);
                btnPause.SetActive(true);
                break;
            case EM_PlayType.Pause:
                GameManager.Instance.bIsBGMPlaying = false;
                MusicEff.SetActive(GameManager.Instance.bIsBGMPlaying);
                btnPlay.SetActive(true);
                break;
            default:
                break;
        }
    }
    private void LoadBGM(int index)
    {
        // All rows are cleared first. The new row is highlighted, the playing state set and the
        // index passed to CrossFadeMusic only when the clip loads. The disc sprite changes either
        // way: index 3 loads "BGM/3" and shows lstDiscs[2].
        foreach (Transform child in content)
        {
            child.GetComponent<MusicItem>().ChooseThis(false);
        }
        var path = "BGM/" + index;
        var audio = ResManager.Instance.Load<AudioClip>(path);
        if(null != audio)
        {
            SetPlayType(EM_PlayType.Play);
            // GetChild(index) relies on the template "0" sitting at position 0, with rows
            // following in track order.
            content.GetChild(index).GetComponent<MusicItem>().ChooseThis(true);

            CrossFadeMusic.Instance.LoadBGM(index);
        }
        Debug.Log(index);
        disk.GetComponent<Image>().sprite = lstDiscs[index - 1];
    }
    /// <summary>
    /// Updates the selection and the disc only; nothing is loaded or played.
    /// </summary>
    public void ChooseItem(int index)
    {
        playIndex = index;
        foreach (Transform child in content)
        {
            child.GetComponent<MusicItem>().ChooseThis(false);
        }
        content.GetChild(index).GetComponent<MusicItem>().ChooseThis(true);
        disk.GetComponent<Image>().sprite = lstDiscs[index - 1];
    }
    private void InitMusicList()
    {
        // Every existing row, the template included, is hidden first, so rows beyond the current
        // count stay hidden.
        foreach (Transform child in content)
        {
            child.SetActive(false);
        }
        int count = AudioManager.Instance.GetBGMCount();
        for (int i = 1; i <= count; ++i)
        {
            var child = content.Find(i.ToString());
            GameObject go = null;
            if (child != null)
                go = content.Find(i.ToString()).gameObject;
            if (go == null)
            {
                // A missing row is cloned from the template named "0" and renamed to its track
                // number.
                go = Instantiate(content.Find(0.ToString()).gameObject, content);
                go.name = i.ToString();
            }
            go.SetActive(true);
            go.transform.Find("txt").GetComponent<TMPro.TextMeshProUGUI>().text = lstBGMNames[i - 1];
            // Old listeners are dropped because this runs again on every language change.
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            // A copy is made on each pass, so each closure keeps its own track number rather than
            // the final loop value.
            int thisIndex = i;
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                playIndex = thisIndex;
                PlayBGM(thisIndex);
                SetPlayType(EM_PlayType.Play);
            });
        }
    }

    private void PlayBGM(int index)
    {
        LoadBGM(index);
    }
    void OnPauseClick()
    {
        AudioManager.Instance.PauseAudio(AudioType.BGM);
        SetPlayType(EM_PlayType.Pause);
    }
    void OnPlayClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.BGM);
        SetPlayType(EM_PlayType.Play);
    }
    void Update()
    {
        if (GameManager.Instance.bIsBGMPlaying)
        {
            // Turns the disc 10 degrees per second, clockwise, while music is playing.
            disk.eulerAngles = disk.eulerAngles - new Vector3(0, 0, Time.deltaTime * 10 );
        }
        // Skips the update when there is no clip or its length is zero, which would make the
        // division meaningless.
        if (audioSource.clip != null && audioSource.clip.length > 0)
        {
            // Set without notifying, so OnSliderChanged seeks only when the player moves the slider.
            progressBar.SetValueWithoutNotify(audioSource.time / audioSource.clip.length);
            
        }
    }

    /// <summary>
    /// 滑动条改变时，播放时间跟随
    /// </summary>
    void OnSliderChanged(float value)
    {
        if (null != audioSource.clip)
        {
            //将0~1的小数转换为对应的时间范围
            time = Mathf.Clamp01(value) * audioSource.clip.length;
            // Keeps the seek position strictly below the clip length; for example, value 1 on a
            // 120 s clip gives 120, which is pulled back to 119.999.
            if (time >= audioSource.clip.length)
            {
                time = audioSource.clip.length - 0.001f;
            }
            audioSource.time = time;
        }
    }
}
