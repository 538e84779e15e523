/*
 * Runs one piece of a drop-and-merge pizza game. While isCanDrag holds, a press grabs the piece
 * with gravity off and moves it only sideways, clamped 5 units inside the drag area. A release, an
 * ended drag or a hold of clickDuration seconds drops it: gravity comes back, the collider turns
 * solid and the manager is asked to spawn the next piece. Two touching pieces of one level, both
 * with canMerge set, become one piece of the next level at their midpoint. That new piece rechecks
 * its overlaps a frame later, so merges can chain, and dropped pieces that leave the area are
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Pizza : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Index into the manager's prefab list; MergePizza only merges below 9, and a merge that
    /// reaches 9 also counts a finished pizza.
    /// </summary>
    public int level;
    /// <summary>
    /// Both pieces must have this set to merge; it is cleared on drop and on merge, and set again a
    /// frame later by CheckCollider or EnableMerge.
    /// </summary>
    public bool canMerge;
    public bool isDragging;

    private Rigidbody2D rb;
    public Transform startPostrans;
    public bool isMergeOne = true;
    /// <summary>
    /// True only until the piece is dropped; once false, the input handlers ignore the piece, and
    /// Update may destroy it out of bounds or end the game.
    /// </summary>
    public bool isCanDrag = true;
    private Transform parentCanvas;
    private RectTransform dragArea;

    /// <summary>
    /// Read from ConstConfig 61 and used twice: as the least time between accepted releases and as
    /// how long a hold lasts before the piece drops itself.
    /// </summary>
    private float clickDuration;
    /// <summary>
    /// Counts up in Update until it reaches clickDuration; a release arriving earlier is ignored,
    /// and the timer is reset to 0 after each accepted one.
    /// </summary>
    private float clickTimmer;
    private float holdTimer; // 添加按住计时器
    private bool isHoldingDrop = false; // 是否已经触发按住掉落

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // Reads the manager's singleton, so a manager must exist before any piece is created.
        parentCanvas = PizzaGameManager.instance.transform;
        dragArea = PizzaGameManager.instance.DragArea.GetComponent<RectTransform>();
        clickDuration = ConfigLoader.GetConfig<ConstConfig>(61).Value;
    }

    private void Start()
    {
        // 检查是否需要开始拖拽
        if (isCanDrag && Input.GetMouseButton(0))
        {
            // A piece spawned while the button is still down is grabbed here, so a held press
            // carries over to the new piece.
            StartCoroutine(CheckMouseHoldOnStart());
        }
    }

    // 检查初始化时鼠标是否被按住
    private IEnumerator CheckMouseHoldOnStart()
    {
        // Waiting to the end of the frame rechecks the button after the spawn frame; if it was let
        // go meanwhile, the piece stays where it spawned.
        yield return new WaitForEndOfFrame();
        // 检查鼠标是否仍被按住，并且没有正在拖拽
        if (Input.GetMouseButton(0) && isCanDrag)
        {
            isDragging = true;
            rb.gravityScale = 0;
            holdTimer = 0f;
            isHoldingDrop = false;
            // 获取鼠标在父容器坐标系中的位置
            Vector2 mousePosition = Input.mousePosition;
            Vector2 positionInParent;

            // The mouse is mapped into the manager's rect with no camera, then shifted by the drag
            // area's parent offset, the same way OnDrag does it.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas as RectTransform, mousePosition, null, out positionInParent);
            //最外层canvas
            float xouter = dragArea.parent.localPosition.x;
            //计算新的 x 坐标
            float newX = positionInParent.x - xouter;

            //限制在x边框内
            if (newX < dragArea.localPosition.x - dragArea.rect.width / 2 + 5)
            {
                // Example: a drag area at x 0 and 400 wide gives bounds -195 to 195, so a pointer
                // mapped to 250 is held at 195.
                newX = dragArea.localPosition.x - dragArea.rect.width / 2 + 5;
            }
            else if (newX > dragArea.localPosition.x + dragArea.rect.width / 2 - 5)
            {
                newX = dragArea.localPosition.x + dragArea.rect.width / 2 - 5;
            }
            //更新披萨的 x 坐标
            transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);
        }
    }

    //合成
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only same-level pieces that may both merge are joined; the floor branch only plays a
        // sound.
        if (collision.gameObject.CompareTag("Pizza"))
        {
            var pizza = collision.gameObject.GetComponent<Pizza>();
            if (pizza != null && pizza.level == level && canMerge && pizza.canMerge)
            {
                // Both pieces receive this collision, so only the lower one merges, or the left
                // one at equal height, which keeps the pair from merging twice.
                if (transform.localPosition.y < collision.transform.localPosition.y)
                {
                    MergePizza(pizza);
                }
                else if (transform.localPosition.y == collision.transform.localPosition.y && transform.localPosition.x < collision.transform.localPosition.x)
                {
                    MergePizza(pizza);
                }
                return;
            }
        }
        else if (collision.gameObject.CompareTag("PizzaFloor"))
        {
            // The sound plays only for impacts faster than 25 whose contact normal points mostly
            // up; a dot product above 0.7 means within about 46 degrees of vertical.
            if (collision.relativeVelocity.magnitude > 25f)
            {
                // 获取碰撞点的法线方向
                Vector3 collisionNormal = collision.contacts[0].normal;

                // 计算法线方向与垂直方向（Vector3.up）的点积
                float dotProduct = Vector3.Dot(collisionNormal, Vector3.up);

                // 如果点积接近 1，表示法线方向接近垂直
                if (dotProduct > 0.7f)
                {
                    //调用音效
                    PizzaGameManager.instance.PlayDropFloorSound();
                }
            }
        }
    }

    private void OnEnable()
    {
        if (GetComponent<CircleCollider2D>())
        {
            // Keeps the collider radius at half the rect width, so an 80-wide piece gets radius
            // 40.
            GetComponent<CircleCollider2D>().radius = GetComponent<RectTransform>().sizeDelta.x / 2;
        }
        isDragging = false;
    }

    private void MergePizza(Pizza otherPizza, Pizza otherPizza2 = null)
    {
        // At level 9 nothing happens, and both pieces stay as they are.
        if (level < 9)
        {
            // Example: two level-3 pieces at world x 2 and 4 produce a level-4 piece at x 3, and
            // the score is raised with 4.
            Vector2 middlePos = (transform.position + otherPizza.transform.position) / 2.0f;
            int resultLevel = 0;
            if (otherPizza2 != null)
            {
                resultLevel = otherPizza2.level + 1;
            }
            else
            {
                resultLevel = level + 1;
            }
            //删除碰到的披萨
            if (otherPizza2 != null)
            {
                Destroy(otherPizza2);
            }
            else
            {
                Destroy(gameObject);
                // Destroy takes effect later in the frame, so clearing canMerge keeps this doomed
                // piece from merging again in the meantime.
                canMerge = false;
            }
            Destroy(otherPizza.gameObject);
            // A destroyed pizza is spent: a second contact in the same physics step merges it no
            // more.
            otherPizza.canMerge = false;
            GameObject pizza = Instantiate(PizzaGameManager.instance.PizzaPrefabs[resultLevel], middlePos, Quaternion.identity, PizzaGameManager.instance.DefaultPos.transform);
            var rb = pizza.GetComponent<Rigidbody2D>();
            // The new piece falls with the gravity scale from ConstConfig 42, as a dropped piece
            // does.
            rb.gravityScale = ConfigLoader.GetConfig<ConstConfig>(42).Value;
            // Range(-1, 2) yields -1, 0 or 1, so two of the three outcomes spin at +100 and one at
            // -100.
            if (Random.Range(-1, 2) >= 0)
            {
                rb.angularVelocity = 100;
            }
            else
            {
                rb.angularVelocity = -100;
            }
            var p = pizza.GetComponent<Pizza>();
            // The new piece starts unmergeable and undraggable; AfterMerge turns merging on a
            // frame later and looks for a same-level neighbour, so one merge can set off the next.
            p.canMerge = false;
            p.isCanDrag = false;
            p.AfterMerge();
            PizzaGameManager.instance.AddScore(resultLevel);
            if (resultLevel == 9)
            {
                PizzaGameManager.instance.AddPizzaCount();
            }
            PizzaGameManager.instance.PlayMergeSound();
        }
    }

    public void AfterMerge()
    {//合成后需要继续合成
        StartCoroutine(EnableMerge(this));
    }

    /// <summary>
    /// After one frame, enables merging and searches a circle of the collider's radius at the
    /// piece's position; the piece's own collider is found too, hence the check against this.
    /// </summary>
    IEnumerator EnableMerge(Pizza pizza)
    {

        yield return new WaitForEndOfFrame();
        pizza.canMerge = true;
        // 获取当前碰撞体的位置
        Vector2 center = pizza.transform.position;

        // 获取物体的Collider2D组件，计算其半径
        CircleCollider2D collider = pizza.GetComponent<CircleCollider2D>();
        float interactRadius = collider.radius;

        // 查找所有重叠的碰撞体
        Collider2D[] colliders = Physics2D.OverlapCircleAll(center, interactRadius);
        // At most one merge happens per call: the first same-level neighbour that may merge is
        // joined and the loop breaks, since both pieces are then destroyed.
        foreach (var c in colliders)
        {
            var pz = c.GetComponent<Pizza>();
            if (pz != null && pz != this && pz.level == pizza.level && pz.canMerge)
            {
                //比较y
                if (pizza.transform.localPosition.y < c.transform.localPosition.y)
                {
                    pizza.MergePizza(pz);
                    break;
                }
                else if (pizza.transform.localPosition.y == pz.transform.localPosition.y)
                {
                    //再比较x
                    if (pizza.transform.localPosition.x < pz.transform.localPosition.x)
                    {
                        pizza.MergePizza(pz);
                        break;
                    }
                    else
                    {
                        pz.MergePizza(pizza);
                        break;
                    }
                }
                else
                {
                    // The neighbour is lower, so it does the merge, matching the rule in
                    // OnCollisionEnter2D.
                    pz.MergePizza(pizza);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Called for this piece directly or forwarded from PizzaClickArea; an early return leaves
    /// isDragging set, so Update's hold timer still drops the piece later.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        //点击太快
        if (clickTimmer < clickDuration)
        {
            return;
        }

        clickTimmer = 0f;

        if (isDragging)
        {
            isDragging = false;
            isHoldingDrop = false;
            rb.gravityScale = ConfigLoader.GetConfig<ConstConfig>(42).Value;
            canMerge = false;
            isCanDrag = false;
            // Drop order matters: turning the trigger off lets it collide, merging stays off until
            // CheckCollider runs, and the next pizza spawns after ConstConfig 41 seconds (timed by
            // the game, since this pizza may merge away before then).
            GetComponent<CircleCollider2D>().isTrigger = false;
            PizzaGameManager.instance.AddPizzaIndex();
            PizzaGameManager.instance.StartCoroutine(CO_GenerateNextPizza());
            StartCoroutine(CheckCollider());
        }
    }

    /// <summary>
    /// Same search as EnableMerge, run for a piece just dropped: one frame after the drop it may
    /// merge again and joins at most one overlapping same-level piece.
    /// </summary>
    IEnumerator CheckCollider()
    {
        yield return new WaitForEndOfFrame();
        canMerge = true;
        //判断是否吃掉了同类
        // 获取当前碰撞体的位置
        Vector2 center = transform.position;

        // 获取物体的Collider2D组件，计算其半径
        CircleCollider2D collider = GetComponent<CircleCollider2D>();
        float interactRadius = collider.radius;

        // 查找所有重叠的碰撞体
        Collider2D[] colliders = Physics2D.OverlapCircleAll(center, interactRadius);

        foreach (var c in colliders)
        {
            var p = c.GetComponent<Pizza>();
            if (p != null && p != this && p.level == level && p.canMerge)
            {
                //比较y
                if (transform.localPosition.y < c.transform.localPosition.y)
                {
                    MergePizza(p);
                    break;
                }
                else if (transform.localPosition.y == p.transform.localPosition.y)
                {
                    //再比较x
                    if (transform.localPosition.x < p.transform.localPosition.x)
                    {
                        MergePizza(p);
                        break;
                    }
                    else
                    {
                        p.MergePizza(this);
                        break;
                    }
                }
                else
                {
                    p.MergePizza(this);
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Waits ConstConfig 41 seconds, then has the manager spawn the next piece; it reads no state
    /// of this piece.
    /// </summary>
    IEnumerator CO_GenerateNextPizza()
    {
        float time = ConfigLoader.GetConfig<ConstConfig>(41).Value;
        yield return new WaitForSeconds(time);
        PizzaGameManager.instance.GenerateNextPizza();
    }

    /// <summary>
    /// Grabbing only turns gravity off and restarts the hold timer; the piece moves when OnDrag or
    /// OnAreaPointerDown sets its x.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isCanDrag) return;
        if (!isDragging)
        {
            isDragging = true;
            rb.gravityScale = 0;
            holdTimer = 0f;
            isHoldingDrop = false;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (!isCanDrag) return;
        if (isDragging)
        {
            // 获取鼠标在父容器坐标系中的位置
            Vector2 positionInParent;
            // Unlike the start-up check, this mapping uses the press camera from the event.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas as RectTransform, eventData.position, eventData.pressEventCamera, out positionInParent);

            //最外层canvas
            float xouter = dragArea.parent.localPosition.x;
            //计算新的 x 坐标
            float newX = positionInParent.x - xouter;

            //限制在x边框内
            if (newX < dragArea.localPosition.x - dragArea.rect.width / 2 + 5)
            {
                newX = dragArea.localPosition.x - dragArea.rect.width / 2 + 5;
            }
            else if (newX > dragArea.localPosition.x + dragArea.rect.width / 2 - 5)
            {
                newX = dragArea.localPosition.x + dragArea.rect.width / 2 - 5;
            }
            //更新披萨的 x 坐标
            transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);
        }
    }

    /// <summary>
    /// Reached through PizzaClickArea when the press lands on the wider area, so the piece jumps to
    /// the pointer's x at once. Example: a pointer at 300 in grandparent space, with the manager at
    /// 50 and the drag parent at 20, gives 230 before clamping.
    /// </summary>
    public void OnAreaPointerDown(PointerEventData eventData)
    {
        if (!isCanDrag) return;
        if (!isDragging)
        {
            isDragging = true;
            rb.gravityScale = 0;
            holdTimer = 0f;
            isHoldingDrop = false;
            //有可能点击的是最外面的那个区域，会稍微有点偏差
            Vector2 positionInParent = eventData.position;
            // This is mapped in the grandparent's space, then both parent offsets are removed.
            // As in OnDrag, the result is clamped to the drag area.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.parent as RectTransform, eventData.position, eventData.pressEventCamera, out positionInParent);

            //最外层canvas
            float xouter = dragArea.parent.localPosition.x + PizzaGameManager.instance.transform.localPosition.x;
            //计算新的 x 坐标
            float newX = positionInParent.x - xouter;

            //限制在x边框内
            newX = Mathf.Clamp(newX, dragArea.localPosition.x - dragArea.rect.width / 2 + 5, dragArea.localPosition.x + dragArea.rect.width / 2 - 5);

            //更新披萨的 x 坐标
            transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);
        }

    }

    /// <summary>
    /// 披萨区域的抬起，不需要范围检测
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // A release can reach both OnEndDrag and this method; whichever runs first drops the piece
        // and resets clickTimmer, so the other returns early.
        if (!isCanDrag) return;
        if (isDragging)
        {
            //点击太快
            if (clickTimmer<clickDuration)
            {
                return;
            }

            clickTimmer = 0f;

            isDragging = false;
            isHoldingDrop = false;
            rb.gravityScale = ConfigLoader.GetConfig<ConstConfig>(42).Value;
            canMerge = false;
            isCanDrag = false;
            GetComponent<CircleCollider2D>().isTrigger = false;
            PizzaGameManager.instance.AddPizzaIndex();
            PizzaGameManager.instance.StartCoroutine(CO_GenerateNextPizza());
            StartCoroutine(CheckCollider());
        }
    }

    void Update()
    {
        // The timer stops once it reaches clickDuration, so between releases it never grows past
        // that.
        if (clickTimmer < clickDuration)
        {
            clickTimmer += Time.deltaTime;
        }

        // 检查是否需要按住一段时间后自动掉落
        if (isDragging && !isHoldingDrop)
        {
            // holdTimer starts at 0 on each grab; after clickDuration seconds held without an
            // accepted release, the piece drops itself with the same steps as a release.
            holdTimer += Time.deltaTime;
            if (holdTimer >= clickDuration)
            {
                // 按住一段时间后自动掉落
                isHoldingDrop = true;
                rb.gravityScale = ConfigLoader.GetConfig<ConstConfig>(42).Value;
                isDragging = false;
                canMerge = false;
                isCanDrag = false;
                GetComponent<CircleCollider2D>().isTrigger = false;
                PizzaGameManager.instance.AddPizzaIndex();
                PizzaGameManager.instance.StartCoroutine(CO_GenerateNextPizza());
                StartCoroutine(CheckCollider());
            }
        }

        // The out-of-bounds test uses the drag area's full width, without the 5-unit margin, and a
        // floor of minus the manager's rect height; only dropped pieces are destroyed.
        float leftx = dragArea.localPosition.x - dragArea.rect.width / 2;
        float rightx = dragArea.localPosition.x + dragArea.rect.width / 2;
        if (transform.localPosition.x > rightx || transform.localPosition.x < leftx || transform.localPosition.y < -PizzaGameManager.instance.GetComponent<RectTransform>().rect.height)
        {
            if (isCanDrag == false)
            {
                Destroy(gameObject);
            }
        }

        // A dropped piece counts for game over only once CheckCollider or EnableMerge has set
        // canMerge again; then any local y above 15 ends the game.
        if (isCanDrag == false && canMerge == true)
        {
            if (transform.localPosition.y > 15)
            {
                PizzaGameManager.instance.GameOver(true);
            }
        }
    }
}
