/*
 * Scrolls two side-by-side images leftward in an endless loop and lets the player drag them
 * horizontally. Update moves both images each frame while auto-scroll is on, and drag events move
 * them by the pointer's horizontal step. Both paths share the wrap check that jumps an image that
 * has left one side over to the other side. The isScrolling and isDragging flags are shared by the
 * pointer and drag handlers, so hovering pauses the loop and leaving or ending a drag resumes it.
 * The close button hides the object and the wish button only logs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 挂载在Panel上的滚动图片控制器，支持拖拽浏览
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ADPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("图片设置")]
    public Image image1;
    public Image image2;

    public Button btnWish;
    public Button Close;

    [Header("滚动设置")]
    public float scrollSpeed = 50f;                // 滚动速度(像素/秒)
    public bool scrollOnStart = true;                     // 是否在开始时滚动

    /// <summary>
    /// Start replaces this with scrollOnStart, and the pointer and drag handlers toggle it
    /// afterward.
    /// </summary>
    private bool isScrolling = true;                      // 当前是否滚动中
    private bool isDragging = false;                      // 是否正在拖拽

    private bool isPointerOver = false;
    /// <summary>
    /// Read in Start; both image2's starting offset and the wrap distance come from it.
    /// </summary>
    private float imageWidth;                             // 单个图片宽度
    private Vector2 lastDragPosition;                     // 上次拖拽位置

    public bool isOpen = false;

    /// <summary>
    /// Positions the images have when Awake runs. OnEnable restores them each time, so a reopened
    /// panel starts from the same layout.
    /// </summary>
    private Vector3 orgPos1;
    private Vector3 orgPos2;

    void Awake()
    {
        isOpen = false;
        orgPos1 = image1.rectTransform.anchoredPosition3D;
        orgPos2 = image2.rectTransform.anchoredPosition3D;
        Close.onClick.AddListener(() =>
        {
            isOpen = false;
            gameObject.SetActive(false);
        });
        btnWish.onClick.AddListener(OnWishClick);
    }

    void Start()
    {
        // 确保两张图片间距一致
        if (image1 != null && image2 != null)
        {
            // Only image1's width is read, so the loop stays seamless only when image2 has the
            // same width.
            imageWidth = image1.rectTransform.rect.width;

            // 初始化图片位置
            image1.rectTransform.anchoredPosition = Vector2.zero;
            image2.rectTransform.anchoredPosition = new Vector2(imageWidth, 0);
        }

        // 初始化状态
        isScrolling = scrollOnStart;
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so these fields are already set. Start runs afterward
    /// and then lays the images out at zero and imageWidth.
    /// </summary>
    private void OnEnable()
    {
        image1.rectTransform.anchoredPosition = orgPos1;
        image2.rectTransform.anchoredPosition = orgPos2;
    }

    void Update()
    {
        // 自动滚动
        if (isScrolling && !isDragging)
        {
            // Scaled by frame time, so scrollSpeed is in anchored units per second; at 50 with a
            // 0.02 s frame, each image moves 1 unit left.
            float delta = scrollSpeed * Time.deltaTime;
            MoveImages(delta);
        }
    }

    // 核心滚动逻辑：移动图片并检查是否需要交换位置
    private void MoveImages(float delta)
    {
        if (image1 == null || image2 == null) return;

        // 向左滚动(可根据需要改为 Vector2.right 实现右滚)
        image1.rectTransform.anchoredPosition += Vector2.left * delta;
        image2.rectTransform.anchoredPosition += Vector2.left * delta;

        // 检查是否需要重置位置形成循环
        CheckAndResetPosition(image1);
        CheckAndResetPosition(image2);
    }

    // 当图片移出可视区域时重置到另一侧
    private void CheckAndResetPosition(Image image)
    {
        // Together the images span 2 × imageWidth, so shifting one by that amount puts it right
        // behind the other. With imageWidth 400, an image at -405 moves to 395. The right-hand
        // branch serves drags to the right.
        float xPos = image.rectTransform.anchoredPosition.x;

        // 向左滚动时，当图片完全离开左侧可视区域
        if (xPos <= -imageWidth)
        {
            // 将图片移到右侧相同距离
            image.rectTransform.anchoredPosition += new Vector2(imageWidth * 2, 0);
        }
        // 向右滚动时，当图片完全离开右侧可视区域
        else if (xPos >= imageWidth)
        {
            // 将图片移到左侧相同距离
            image.rectTransform.anchoredPosition -= new Vector2(imageWidth * 2, 0);
        }
    }

    // 处理指针进入事件
    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
        isScrolling = false;  // 暂停自动滚动
    }

    // 处理指针离开事件
    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;

        // 如果没有正在拖拽，恢复自动滚动
        if (!isDragging)
        {
            isScrolling = true;
        }
    }

    // 开始拖拽
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only the left button starts a drag. Other buttons leave lastDragPosition and the flags
        // untouched, and OnDrag and OnEndDrag ignore them the same way.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        lastDragPosition = eventData.position;
        isDragging = true;
        isScrolling = false;  // 暂停自动滚动
    }

    // 拖拽中
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // 计算拖拽距离
        Vector2 currentPos = eventData.position;
        // The delta is taken from the previous event, not the drag start, so each call moves the
        // images by the newest step only. Vertical movement is dropped.
        Vector2 delta = currentPos - lastDragPosition;
        lastDragPosition = currentPos;

        // 移动图片
        image1.rectTransform.anchoredPosition += new Vector2(delta.x, 0);
        image2.rectTransform.anchoredPosition += new Vector2(delta.x, 0);

        // 检查是否需要重置位置
        CheckAndResetPosition(image1);
        CheckAndResetPosition(image2);
    }

    // 结束拖拽
    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // Auto-scroll resumes only if the pointer has already left; otherwise OnPointerExit
        // resumes it later.
        isDragging = false;
        // 如果指针不在面板上，恢复自动滚动
        isScrolling = !isPointerOver;
    }

    private void OnWishClick()
    {
        Debug.Log("愿望单");
    }
}
