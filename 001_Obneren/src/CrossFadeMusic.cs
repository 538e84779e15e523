/*
 * Plays background tracks loaded as BGM/<index> and fades at each track's end. When the remaining
 * time falls to fadeDuration, the volume ramps from the model's BgmVolume down to zero, and every
 * restart ramps it back up. Once playback stops, Update picks the next track by GameManager's loop
 * type: 0 steps through the list, 1 repeats the track, 2 picks a random different index. Instance
 * is set in Awake, and Init picks the first track.
 */
using QFramework;
using UnityEngine;

public class CrossFadeMusic : MonoBehaviour, IController
{
  public AudioSource audioSource;   // AudioSource组件

  [Header("Fade Settings")]
  [Range(0.1f, 5f)]
  public float fadeDuration = 3f;  // 配置淡入淡出时间（秒）

  /// <summary>
  /// Shared by fade-out and fade-in; set back to 0 whenever either begins.
  /// </summary>
  private float fadeTimer = 0f;    // 用于计时淡入淡出
  private bool isFadingOut = false; // 当前是否正在淡出
  private bool isFadingIn = false;  // 当前是否正在淡入
  public bool bIsLoopOne = false;      //是否是单曲循环

  [HideInInspector]
  public int playIndex = 0;

  public static CrossFadeMusic Instance { get; private set; }

  private void Awake()
  {
    Instance = this;
  }

  private void Start()
  {
    // 确保AudioSource开始时已经加载并准备好
    audioSource.loop = false; // 确保AudioSource的loop设置为false
    audioSource.Play();
    bIsLoopOne = GameManager.Instance.GetBGMLoopType() == 1;

    //demo关闭随机
    if (GameManager.Instance.IsDemo)
    {
      GameManager.Instance.SetBGMLoopType(1);
      bIsLoopOne = true;
    }
  }

  public bool isFading()
  {
    return isFadingOut || isFadingIn;
  }

  public void Init(int playIndex)
  {
    this.playIndex = playIndex;
    // An out-of-range index falls back to track 1 for both the saved index and the load.
    if (AudioManager.Instance.IsBgmIndexOut(playIndex))
    {
      playIndex = 1;
    }
    GameManager.Instance.SetBGMIndex(playIndex);
    LoadBGM(playIndex);
  }

  void Update()
  {
    // 检查当前音乐是否即将结束
    if (audioSource.clip.length - audioSource.time <= fadeDuration && !isFadingOut && !isFadingIn)
    {
      isFadingOut = true;
      fadeTimer = 0f; // 启动淡出计时器
    }

    // 淡出过程
    if (isFadingOut)
    {
      fadeTimer += Time.deltaTime;
      // Fraction of the fade elapsed, clamped to 0..1; 1.5 s into a 3 s fade gives 0.5, half of
      // BgmVolume.
      float fadeValue = Mathf.Clamp01(fadeTimer / fadeDuration);
      audioSource.volume = Mathf.Lerp(this.GetModel<GameModel>().BgmVolume, 0, fadeValue);

      if (fadeValue >= 1f)
      {
        isFadingOut = false;
        // Single-track mode restarts here as the fade ends. In other modes the clip plays out
        // silent, and the stopped-playback branch below picks the next track.
        if (bIsLoopOne)
        {
          RestartMusic();
        }
      }
    }

    // 如果音频播放结束且BGM状态为播放
    if (audioSource.isPlaying == false && GameManager.Instance.bIsBGMPlaying)
    {
      // 列表循环
      if (GameManager.Instance.GetBGMLoopType() == 0)
      {
        playIndex++;
        // Wraps back to 1 after track 21.
        if (playIndex > 21) playIndex = 1;
        LoadBGM(playIndex);
      }
      // 单曲循环
      else if (GameManager.Instance.GetBGMLoopType() == 1)
      {
        LoadBGM(playIndex);
      }
      // 随机播放
      else if (GameManager.Instance.GetBGMLoopType() == 2)
      {
        var count = AudioManager.Instance.GetBGMCount();
        var tempPlayIndex = playIndex;
        // Rerolls until the index differs from the current one; Random.Range's upper bound is
        // exclusive for ints, so picks run from 1 to count.
        while (tempPlayIndex == playIndex)
        {
          playIndex = Random.Range(1, count + 1);
        }
        LoadBGM(playIndex);
      }
    }

    // 淡入过程
    if (isFadingIn)
    {
      fadeTimer += Time.deltaTime;
      float fadeValue = Mathf.Clamp01(fadeTimer / fadeDuration);
      audioSource.volume = Mathf.Lerp(0, this.GetModel<GameModel>().BgmVolume, fadeValue);

      if (fadeValue >= 1f)
      {
        isFadingIn = false;
      }
    }
  }

  // 重新加载并开始播放音频
  public void LoadBGM(int index)
  {
    playIndex = index;
    var bgmStr = "BGM/" + index.ToString();

    // 加载音频文件
    var musicClip = ResManager.Instance.Load<AudioClip>(bgmStr);
    if (musicClip != null)
    {
      audioSource.clip = musicClip;
      // Stops first, so RestartMusic starts the new clip from time 0 at zero volume.
      audioSource.Stop();
      RestartMusic();  // 开始播放新的音频
      GameManager.Instance.SetBGMIndex(index);  //设置当前BGMIndex

      if (MusicPanel.instance) MusicPanel.instance.ChooseItem(index);

      // Cleared after the restart so an old clip's fade-out cannot keep lowering the new clip.
      isFadingOut = false;  // 停止当前淡出过程
    }
    else
    {
      Debug.Log(bgmStr + "未找到");
    }
  }

  // 重新开始播放音乐
  public void RestartMusic()
  {
    audioSource.time = 0f;   // 重置音乐播放时间
    isFadingIn = true;       // 启动淡入过程
    fadeTimer = 0f;          // 重置淡入定时器
    // Starts silent; the fade-in branch in Update raises the volume to BgmVolume over
    // fadeDuration.
    audioSource.volume = 0f;
    audioSource.Play();      // 开始播放
  }

  public IArchitecture GetArchitecture()
  {
    return GameArchitecture.Interface;
  }
}
