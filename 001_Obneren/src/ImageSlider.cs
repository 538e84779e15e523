/*
 * Runs a looping carousel inside a ScrollRect. Items are laid out in a row or column with equal
 * gaps, and any item that leaves one end is moved to the other end. After a drag, a button press
 * or an item click, Content is eased until the chosen item sits on Centre, while that item grows
 * to CentreScale. Each frame, Update runs snapping, scaling and recycling, gated by isAdsorption,
 * isScale and isDrag. Start lays out the items, sets the boundaries and picks the first item, so
 * it must run before these flags take effect.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageSlider : MonoBehaviour,IBeginDragHandler,IEndDragHandler,IDragHandler
{
    //菜谱选择滑动器
    //菜谱上下边距
    [Header("间隔距离")]
    public float SpacingDistance = 15;
    [Header("缩放倍数")]
    public float Scale = 1;    
    [Header("居中吸附速度")]
    public float Speed = 10;
    /// <summary>
    /// Only the item chosen as centre grows to this scale; every other item is eased back to
    /// (1,1,1).
    /// </summary>
    [Header("居中后UI缩放系数")]
    public Vector3 CentreScale = Vector3.one * 1.5f;
    [Header("中心点")]
    public Transform Centre;
    [Header("UI父级")]
    public Transform Content;
    public List<Transform> itemList;

    [Header("当前居中物体名称")]
    public Text tempCentreName;
    //场景UI居中物体
    private Transform tempCentre;

    /// <summary>
    /// Horizontal lays the items left to right on x; any other value lays them top to bottom on y.
    /// </summary>
    public HVType tempHVType;

    [Header("左右切换按钮")]//菜谱滑动按钮
    public Button Left;
    [Header("左右切换按钮")]
    public Button Right;
    
    //是否可以滑动
    private bool isDrag ;
    //是否调整位置回到最初设定值
    private bool isAdsorption ;
    //是否放大中间菜谱
    private bool isScale ;
    //是否可以点击左右按钮
    private bool isLRBtn;

    //鼠标滑动的第一个值
    private Vector2 StartPos;

    //菜谱距离中间位置的最大距离
    private float MaxDis;
    private float MinDis;

    /// <summary>
    /// World-space limits: an item past startPos is moved after the last item, and an item past
    /// endPos is moved before the first.
    /// </summary>
    private Vector3 startPos;
    private Vector3 endPos;

    private Vector3 BtnPos;
    private float itemDis;

    /// <summary>
    /// current is the anchored coordinate where the slot after the last item begins, and current2
    /// is where the first item's slot begins. Islimit shifts both whenever it recycles an item, so
    /// they must stay in step with the layout.
    /// </summary>
    float current ;
    float current2 ;
    void Awake()
    {

    }
    
    void Start()
    {
        // The layout must come first, because the boundaries below are taken from the laid-out
        // positions.
        ApplyEqualSpacing();

        foreach (var item in itemList)
        {
            // Clicking an item other than the current centre makes it the target, and Update then
            // slides it to Centre and enlarges it. Clicking the current centre does nothing.
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (item != tempCentre)
                {
                    AudioManager.Instance.PlayAudio(AudioType.PageEffect);
                    tempCentre = item;
                    isAdsorption = true;
                    isScale = true;
                }
            });
        }
        // Snapping and scaling start enabled with the first item as centre, so the first frames
        // pull that item onto Centre.
        isScale = true;
        isAdsorption = true;
        //第一个物体
        tempCentre = itemList[0];
        if (tempCentreName)
        {
            tempCentreName.text = tempCentre.name;
        }
        //计算菜谱间的间距
        if (tempHVType == HVType.Horizontal)
        {
            startPos = itemList[0].position;
            // On screens wider than 2500 pixels, the margin before the first item is 1.4 times one
            // item width plus the gap. For example, a width of 200 and a gap of 15 puts startPos
            // 301 units before the first item instead of 215.
            if (Screen.width > 2500)
            {
                startPos.x -= (itemList[0].GetComponent<RectTransform>().rect.width + SpacingDistance) * 1.4f;
            }
            else
            {
                startPos.x -= (itemList[0].GetComponent<RectTransform>().rect.width + SpacingDistance);
            }
            // The end margin is one item width minus the gap, for example 185 for a width of 200
            // and a gap of 15, scaled by 1.4 on wide screens in the same way.
            endPos = itemList[itemList.Count - 1].position;
            if (Screen.width > 2500)
            {
                endPos.x += (itemList[itemList.Count - 1].GetComponent<RectTransform>().rect.width - SpacingDistance) * 1.4f;
            }
            else
            {
                endPos.x += (itemList[itemList.Count - 1].GetComponent<RectTransform>().rect.width - SpacingDistance);
            }
        }
        else
        {

            // Vertical mode puts startPos one item height above the first item and endPos one
            // height below the last, with no screen-width scaling.
            startPos = itemList[0].position;
            startPos.y += itemList[0].GetComponent<RectTransform>().rect.height;
            endPos = itemList[itemList.Count - 1].position;
            endPos.y -= itemList[itemList.Count - 1].GetComponent<RectTransform>().rect.height;
        }


        //计算菜谱距离中间位置的最大距离
        MinDis = Vector3.Distance(itemList[0].position, Centre.position);
        // MinDis and MaxDis record the nearest and farthest starting distance of any item from
        // Centre. FindMinDis later reuses MinDis as its search value.
        for (int i = 0; i < itemList.Count; i++)
        {
            float dis = Vector3.Distance(itemList[i].position, Centre.position);
            if (dis > MaxDis)
            {
                MaxDis = dis;
            }
            else if(dis < MinDis)
            {
                MinDis = dis;
            }
        }
        
        // Right is wired only when Left is assigned, so the two buttons are expected to be set
        // together.
        if (Left)
        {
            Left.onClick.AddListener(LBtn);
            Right.onClick.AddListener(RBtn);
        }

        // Recycling is active from the start until the first drag ends.
        isDrag = true;
    }
    /// <summary>
    /// Treats the first item's current anchored x (or y) as the leading edge. Each item's centre is
    /// placed half its size past the running edge, and the edge then advances by the item's size
    /// plus SpacingDistance, downward in vertical mode. For example, three items 100 wide with a
    /// gap of 15 and a start of 0 get centres 50, 165 and 280, leaving current at 345 and current2
    /// at 0.
    /// </summary>
    private void ApplyEqualSpacing()
    {
        // 初始化位置
        if(tempHVType == HVType.Horizontal)
        {
            current = itemList[0].GetComponent<RectTransform>().anchoredPosition.x;
            current2 = itemList[0].GetComponent<RectTransform>().anchoredPosition.x;
        }
        else
        {
            current = itemList[0].GetComponent<RectTransform>().anchoredPosition.y;
            current2 = itemList[0].GetComponent<RectTransform>().anchoredPosition.y;
        }

        // 排列所有元素
        for (int i = 0; i < itemList.Count; i++)
        {
            RectTransform item = itemList[i].GetComponent<RectTransform>();
            
            if (tempHVType == HVType.Horizontal)
            {
                float width = item.sizeDelta.x;
                // 设置位置（中心对齐）
                item.anchoredPosition = new Vector2(current + width / 2, item.anchoredPosition.y);
                // 更新位置（添加间距）
                current += width + SpacingDistance;
            }
            else
            {
                float height = item.sizeDelta.y;
                // 设置位置（中心对齐）
                item.anchoredPosition = new Vector2(item.anchoredPosition.x, current + height / 2);
                // 更新位置（添加间距）
                current -= height + SpacingDistance;
            }
        }
    }
    /// <summary>
    /// Recycles items while dragging or snapping. An item past startPos is placed at current, and
    /// current advances; current2 advances by the same step so the first slot follows. An item past
    /// endPos goes the other way: current2 and current step back, and the item is placed at
    /// current2. Continuing the layout example, if the first item crosses startPos, it moves to
    /// centre 395, current becomes 460 and current2 becomes 115.
    /// </summary>
    private void Islimit()
    {
        //滑动菜谱和物体复用
        if (isDrag||isAdsorption)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Transform item = itemList[i];
                
            if (tempHVType == HVType.Horizontal)
            {
                float width = item.GetComponent<RectTransform>().sizeDelta.x;
                
                if (item.position.x < startPos.x)
                {
                    item.GetComponent<RectTransform>().anchoredPosition = new Vector3(current + width / 2, item.GetComponent<RectTransform>().anchoredPosition.y,0);
                    current += width + SpacingDistance;
                    current2 += (SpacingDistance + width);
                }
                else if(item.position.x > endPos.x)
                {

                    current2 -= SpacingDistance + width;
                    current -= width + SpacingDistance;
                    item.GetComponent<RectTransform>().anchoredPosition = new Vector3(current2 + width / 2, item.GetComponent<RectTransform>().anchoredPosition.y,0);
                }
            }
            else
            {
                float height = item.GetComponent<RectTransform>().sizeDelta.y;
                
                if (item.position.y > startPos.y)
                {
                    item.GetComponent<RectTransform>().anchoredPosition = new Vector3(item.GetComponent<RectTransform>().anchoredPosition.x, current + height / 2 ,0);
                    current -= height + SpacingDistance;
                    current2 -= (SpacingDistance + height);
                }
                else if(item.position.y < endPos.y)
                {

                    current2 += (SpacingDistance + height);
                    current += height + SpacingDistance;
                    item.GetComponent<RectTransform>().anchoredPosition = new Vector3(item.GetComponent<RectTransform>().anchoredPosition.x, current2 + height / 2 ,0);
                }
            }
        }
    }
    }
    /// <summary>
    /// Each frame, eases the centre item toward CentreScale and every other item toward (1,1,1).
    /// Once the centre item is within 0.01 of CentreScale, scaling stops and isLRBtn is cleared.
    /// This is the only place the left and right buttons are unlocked.
    /// </summary>
    void ScaleDistance()
    {
        //菜谱缩放
        if (isScale && tempCentre)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (tempCentre == itemList[i].transform)
                {
                    Vector3 Target2 = Vector3.Lerp(itemList[i].localScale, CentreScale, Speed * Time.deltaTime);
                    tempCentre.localScale = Target2;

                    if (Vector3.Distance(tempCentre.localScale, CentreScale) <0.01f)
                    {
                        isLRBtn = false;
                        isScale = false;
                    }
                }
                else
                {
                    Vector3 Target = Vector3.Lerp(itemList[i].localScale, Vector3.one, Speed * Time.deltaTime);
                    itemList[i].localScale = Target;
                }

            }
        }
    }

    /// <summary>
    /// Moves Content rather than the item, so the whole list slides until tempCentre lines up with
    /// Centre on the active axis. Each frame covers Speed * deltaTime of the remaining gap, about
    /// 17 percent with Speed 10 at 60 fps. The stop test uses the gap measured before this frame's
    /// move, so snapping ends once that gap is under 0.01.
    /// </summary>
    void Adsorption()
    {
        //菜谱吸附
        if (isAdsorption && tempCentre)
        {
            Vector3 Distance = Centre.position - tempCentre.position;
            if (tempHVType == HVType.Horizontal)
            {
                Vector3 Target = Vector3.Lerp(Content.position, new Vector3(Content.position.x + Distance.x, Content.position.y, Content.position.z), Speed * Time.deltaTime);
                Content.position = Target;
                if (Vector3.Distance(new Vector3(Content.position.x + Distance.x, Content.position.y, Content.position.z), Content.position) < 0.01f)
                {
                    isAdsorption = false;
                }
            }
            else
            {
                Vector3 Target = Vector3.Lerp(Content.position, new Vector3(Content.position.x, Content.position.y + Distance.y, Content.position.z), Speed * Time.deltaTime);
                Content.position = Target;
                if (Vector3.Distance(new Vector3(Content.position.x, Content.position.y + Distance.y, Content.position.z), Content.position) < 0.01f)
                {
                    isAdsorption = false;
                }
            }
        }
    }
    /// <summary>
    /// Does nothing while isLRBtn is set. Otherwise it tweens Content one item size plus the gap in
    /// the positive direction over 0.5 seconds, then picks the item nearest Centre and restarts
    /// snapping and scaling. isLRBtn stays set until ScaleDistance finishes, so presses during the
    /// tween and the settle are dropped.
    /// </summary>
    public void LBtn()
    {
        if (!isLRBtn)
        {
            if (tempHVType == HVType.Horizontal)
            {
                itemDis = (tempCentre.GetComponent<RectTransform>().rect.width) + SpacingDistance;
                BtnPos = new Vector3(Content.position.x + itemDis, Content.position.y, Content.position.z);
            }
            else
            {
                itemDis = (tempCentre.GetComponent<RectTransform>().rect.height) + SpacingDistance;
                BtnPos = new Vector3(Content.position.x, Content.position.y + itemDis, Content.position.z);
            }
            Content.DOMove(BtnPos, 0.5f).OnComplete(() =>
            {
                isDrag = true;

                FindMinDis();

                isAdsorption = true;
                isScale = true;
            });
            isLRBtn = true;
        }
    }
    /// <summary>
    /// Mirror of LBtn that moves Content in the negative direction and shares the same isLRBtn
    /// lock.
    /// </summary>
    public void RBtn()
    {
        if (!isLRBtn)
        {
            if (tempHVType == HVType.Horizontal)
            {
                itemDis = (tempCentre.GetComponent<RectTransform>().rect.width) + SpacingDistance;
                BtnPos = new Vector3(Content.position.x - itemDis, Content.position.y, Content.position.z);
            }
            else
            {
                itemDis = (tempCentre.GetComponent<RectTransform>().rect.height) + SpacingDistance;
                BtnPos = new Vector3(Content.position.x, Content.position.y - itemDis, Content.position.z);
            }
            Content.DOMove(BtnPos, 0.5f).OnComplete(() => {
                isDrag = true;

                FindMinDis();

                isAdsorption = true;
                isScale = true;
            });
            isLRBtn = true;
        }
    }
    /// <summary>
    /// Makes the item nearest Centre the new centre and shows its name when tempCentreName is
    /// assigned.
    /// </summary>
    void FindMinDis()
    {
        // Starts from 1000 so the search can find an item; items farther than 1000 units from
        // Centre are never chosen.
        MinDis = 1000;
        //遍历每个物体距离中间点的位置，取最小的
        for (int i = 0; i < itemList.Count; i++)
        {
            float Dis = Vector3.Distance(itemList[i].position, Centre.position);
            if (Dis < MinDis)
            {
                tempCentre = itemList[i];
                if (tempCentreName)
                {
                    tempCentreName.text = itemList[i].name;
                }
                MinDis = Dis;
            }
        }
    }
    /// <summary>
    /// Snapping runs before scaling and recycling each frame, so recycling sees the positions after
    /// this frame's snap step.
    /// </summary>
    void Update()
    {
        Adsorption();
        ScaleDistance();
        Islimit();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        StartPos = eventData.position;

        //滑动的时候菜谱停止吸附功能
        isAdsorption = false;
        // Scaling also stops, so items keep their current size while being dragged.
        isScale = false;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // Needs a ScrollRect on this same object. Its velocity is set to 0.5 on each axis, so the
        // leftover drag inertia is replaced by a small drift while snapping runs.
        transform.GetComponent<ScrollRect>().velocity = Vector3.one * 0.5f;
        //滑动结束的时候、检查谁最接近中间
        FindMinDis();
        //在启动吸附功能
        isAdsorption = true;
        isScale = true;

        // Recycling keeps running through the snap because isAdsorption is set, and stops once
        // Content settles.
        isDrag = false;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Keeps recycling active for every drag movement.
        isDrag = true;
    }
}
