/*
 * Keeps a Slider and a ScrollRect in step in both directions along one axis, which isHorizontal
 * picks in Start. The slider value is the inverse of the normalized scroll position.
 */
using UnityEngine;
using UnityEngine.UI;

public class BidirectionalScrollControl : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private bool isHorizontal; // 水平方向还是垂直方向
    
    /// <summary>
    /// Set while a scroll callback writes into the slider, because that write fires
    /// OnSliderChanged; the early return there keeps the value from being pushed back into the
    /// ScrollRect in a loop.
    /// </summary>
    private bool isDraggingScroll = false;

    private void Start()
    {
        // 为Slider添加监听
        slider.onValueChanged.AddListener(OnSliderChanged);
        
        // 为ScrollRect添加监听
        if(isHorizontal)
            scrollRect.onValueChanged.AddListener(OnHorizontalScrollChanged);
        else
            scrollRect.onValueChanged.AddListener(OnVerticalScrollChanged);
    }

    private void OnSliderChanged(float value)
    {
        if (isDraggingScroll) return;

        // 如果slider是从左到右控制垂直滚动条，则value需要转换到ScrollRect的坐标系统
        float scrollValue = 1 - value;
        
        if (isHorizontal)
            scrollRect.horizontalNormalizedPosition = scrollValue;
        else
            scrollRect.verticalNormalizedPosition = scrollValue;
    }

    private void OnHorizontalScrollChanged(Vector2 position)
    {
        isDraggingScroll = true;
        
        // 反向映射回slider的值
        slider.value = 1 - position.x;
        
        isDraggingScroll = false;
    }

    private void OnVerticalScrollChanged(Vector2 position)
    {
        isDraggingScroll = true;
        
        // 反向映射回slider的值
        slider.value = 1 - position.y;
        
        isDraggingScroll = false;
    }
}
