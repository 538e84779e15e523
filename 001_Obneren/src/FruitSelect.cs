/*
 * Shows one fruit counter that spends points from FruitModel's shared FruitTotalScore to raise its
 * own Count, which is capped at 99. A tap runs OnClick through the Button. Awake also adds an
 * EventTrigger whose pointer-down handler starts a coroutine that repeats OnClick after a delay,
 * until pointer up, pointer exit or SetBtn(false) stops it. Init must be called to supply the
 * before-click and after-click callbacks; until then both are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FruitSelect : NormalQController
{
    /// <summary>
    /// Number of units bought on this selector, from 0 to 99; it changes only through SetCount.
    /// </summary>
    public int Count { get; private set; }
    [SerializeField] private Image fruitImage;
    [SerializeField] private TextMeshProUGUI count;
    [SerializeField] private Button button;
    [SerializeField] private int addCount = 1;
    [SerializeField] private TextMeshProUGUI nameTest; //派系
    /// <summary>
    /// With the defaults of 0.5 and 0.1, a one-second hold runs OnClick about six times: first at
    /// 0.5 seconds, then every 0.1 seconds.
    /// </summary>
    [SerializeField] private float holdStartDelay = 0.5f; 
    [SerializeField] private float holdInterval = 0.1f; 
    public List<FruitType> types;

    UnityAction _onClick;
    UnityAction _onBeforeClick;

    private readonly int _maxCount = 99;

    // 长按相关字段
    private bool _isHolding; // 是否正在长按
    private Coroutine _holdCoroutine; // 长按协程引用

    void Awake()
    {
        SetCount(0);
        button.onClick.AddListener(OnClick);
        // The label shows the first entry of types, so the list needs at least one entry before
        // Awake.
        nameTest.text = types[0].ToString();
        // 添加事件触发器（确保Button的GameObject或父对象有EventTrigger组件）
        EventTrigger trigger = button.gameObject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = button.gameObject.AddComponent<EventTrigger>();
        }
        // 按下按钮：开始长按监听
        EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
        pointerDownEntry.eventID = EventTriggerType.PointerDown;
        pointerDownEntry.callback.AddListener((data) => OnPointerDown());
        trigger.triggers.Add(pointerDownEntry);
    
        // 松开按钮：结束长按监听
        EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
        pointerUpEntry.eventID = EventTriggerType.PointerUp;
        pointerUpEntry.callback.AddListener((data) => OnPointerUp());
        trigger.triggers.Add(pointerUpEntry);
    
        // 鼠标移出按钮（防止按住时移开仍触发）
        EventTrigger.Entry pointerExitEntry = new EventTrigger.Entry();
        pointerExitEntry.eventID = EventTriggerType.PointerExit;
        // Pointer exit is handled like a release, so sliding off the button ends the repeating.
        pointerExitEntry.callback.AddListener((data) => OnPointerUp());
        trigger.triggers.Add(pointerExitEntry);
    }

    public void Init(UnityAction onClick , UnityAction onBeforeClick)
    {
        _onClick = onClick;
        _onBeforeClick = onBeforeClick;
    }

    public void SetCount(int cnt,bool allGray=false)
    {
        // Values above 99 are ignored: Count and the label keep their old values.
        if (cnt <= _maxCount)
        {
            Count = cnt;
            count.text = this.GetModel<FruitModel>().GetColorScoreStr(Count, 2,allGray);
        }
        
    }

    public void OnClick()
    {
        // The before-click callback and the sound run on every attempt, including one rejected for
        // lack of points or for the cap.
        _onBeforeClick?.Invoke();
        AudioManager.Instance.PlayAudio(AudioType.FruitSelect);
        var Score = this.GetModel<FruitModel>();
        //检查数量够不够
        int addCounts = Count + addCount;
        // The score must hold at least addCount points, and the cap is checked only after that.
        // With Count 98 and addCount 1, one point buys 99. At 99 the next press spends nothing,
        // leaves Count unchanged and shows no tip, because the tip is only for a shortage of
        // points.
        if (Score.FruitTotalScore.Value >= addCount)
        {
            //检查是否已经最大
            if (addCounts <= _maxCount)
            {
                Score.FruitTotalScore.Value -= addCount;
                SetCount(addCounts);
                _onClick?.Invoke();
            }
        }
        else
        {
            TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(8107),true);
        }
        
    }

    public void SetBtn(bool interactable)
    {
        button.interactable = interactable;
        // Disabling the button also ends any hold in progress, so the coroutine stops buying.
        if (!interactable)
        {
            //停止长按
            OnPointerUp();
        }
    }
    
    private void OnPointerDown()
    {
        // A hold is not started on a disabled button.
        if(!button.interactable)
            return;
        // A press released over the button also reaches OnClick through button.onClick, so a long
        // hold ends with one extra attempt.
        _isHolding = true;
        // 开启长按处理协程
        _holdCoroutine = StartCoroutine(HoldButtonCoroutine());
    }
    
    /// <summary>
    /// 松开按钮回调：结束长按/清理资源
    /// </summary>
    private void OnPointerUp()
    {
        _isHolding = false;
        // 中止长按协程
        if (_holdCoroutine != null)
        {
            StopCoroutine(_holdCoroutine);
            _holdCoroutine = null;
        }
    }
    
    /// <summary>
    /// 长按处理协程
    /// </summary>
    private IEnumerator HoldButtonCoroutine()
    {
        // 等待长按开始延迟
        yield return new WaitForSeconds(holdStartDelay);
    
        // 长按状态下循环触发回调
        while (_isHolding && button.interactable)
        {
            // 触发按钮点击回调
            OnClick();
            // 等待间隔
            yield return new WaitForSeconds(holdInterval);
        }
    }

}
