/*
 * Runs the clickable mailbox. Start loads the closed and open sprites for the active theme and
 * resets to closed on each theme change. It also watches the current task: during a ClickMail task
 * the box pulses in scale with an outline material, and both are removed when the task changes. A
 * click opens the ad panel when UIManager allows it and shows the open sprite. `Instance` points
 * to the last mailbox that woke.
 */
using System;
using System.Collections;
using DG.Tweening;
using QFramework;
using UnityEngine;
using Tween = DG.Tweening.Tween;

public class PostMail : NormalQController
{
    public SpriteRenderer spriteRenderer;
    public EM_ClickObjType clickObjType;
    private Sprite normalSprite;
    private Sprite pressedSprite;
    private float initialPosY;
    private Tween tween;
    [SerializeField] private Material outlineMaterial;
    private Material defaultMaterial;
    private Coroutine showOutline;
    public static PostMail Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        clickObjType = EM_ClickObjType.MailBox;

        // Captured before any swap, so the outline can later be replaced with the original
        // material.
        defaultMaterial = spriteRenderer.material;
    }

    private void Start()
    {
        initialPosY = transform.localPosition.y;
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            normalSprite = ResManager.Instance.Load<Sprite>($"Icon/场景/邮箱/邮箱{id}");
            pressedSprite = ResManager.Instance.Load<Sprite>($"Icon/场景/邮箱/邮箱开{id}");
            // Each theme change also closes the box, so the new closed sprite shows at once.
            SetIsOpen(false);
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);

        this.GetModel<TaskModel>().CurTaskSort.RegisterWithInitValue(id =>
        {
            if (ConfigLoader.GetConfig<TaskConfig>(id).Type == TaskType.ClickMail) 
            {
                // The null check stops a second pulse from stacking when one ClickMail task
                // follows another.
                if (tween == null)
                {
                    // Scales to 1.2 over 0.5 seconds and back, looping without end (-1) until
                    // killed below.
                    tween = transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                    spriteRenderer.material = outlineMaterial;
                }
            }
            else
            {
                if (tween != null)
                {
                    spriteRenderer.material = defaultMaterial;
                    if (showOutline != null)
                    {
                        StopCoroutine(showOutline);
                    }

                    // Rewound first, so the mailbox goes back to the scale the pulse started from.
                    tween.Rewind();
                    tween.Kill();
                    tween = null;
                }
            }
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
    }

    private IEnumerator ShowOutline()
    {
        WaitForSeconds wait = new WaitForSeconds(1.2f);
        while (true)
        {
            // Every 1.2 seconds, the outline is shown only while the x scale is about 1.2.
            if (Mathf.Approximately(this.transform.localScale.x, 1.2f))
            {
                spriteRenderer.material = outlineMaterial;
            }
            else
            {
                spriteRenderer.material = defaultMaterial;
            }

            yield return wait;
        }
    }

    private void OnMouseDown()
    {
        if (GameManager.Instance.IsUIOverlay()) return;
        // The sprites come from the theme callback; clicks do nothing while the open sprite is
        // null.
        if (pressedSprite != null)
        {
            // Ignored while the ad panel is already open or the start panel is showing.
            if (UIManager.Instance.ADPanel.GetComponent<ADPanel1>().IsOpen || UIManager.Instance.StartPanel.activeSelf)
                return;
            //如果游戏开始 任务结束 
            if (UIManager.Instance.IsCanOpen)
            {
                // Order: show the ad panel, close the other UI, mark the panel open, then switch
                // to the open sprite.
                UIManager.Instance.ADPanel.gameObject.SetActive(true);
                UIManager.Instance.CloseAllUIWithOutAD();
                UIManager.Instance.ADPanel.GetComponent<ADPanel1>().IsOpen = true;
                SetIsOpen(true);
            }
        }
    }

    public void SetIsOpen(bool isOpen)
    {
        if (isOpen)
        {
            spriteRenderer.sprite = pressedSprite;
        }
        else
        {
            spriteRenderer.sprite = normalSprite;
        }
    }

    private void OnMouseUp()
    {
    }
}
