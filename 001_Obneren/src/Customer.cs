/*
 * Drives one restaurant customer through a visit: walking in to a seat or a place in the wait
 * line, ordering, cooking and eating, then leaving to a balcony and finally to a park spot or the
 * exit. A QFramework FSM holds the coarse state. In the Moving state, a per-frame update steers
 * toward _movingTarget and calls _onMoveComplete on arrival, so each leg of a route is chained by
 * swapping those two fields. Jumps between points use DOTween arc paths, and coroutines handle the
 * timed phases of ordering, cooking, eating, waiting in line and wandering on the balcony.
 * StartMove relies on the seat, speed and info set by Init. CustomerManager holds the shared
 * seats, line, balcony and park positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Inherits NormalQController, which supplies the GetModel calls used for the task, customer, item,
/// game and fishing models.
/// </summary>
public class Customer : NormalQController
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private GameObject orderDish;
    [SerializeField] GameObject progress;
    [SerializeField] Image progressFill;
    /// <summary>
    /// World units per second used by MovingUpdate, drawn from CustomerManager for each visit in
    /// Init.
    /// </summary>
    private float _moveSpeed;
    [SerializeField] private float arcHeight = 0.8f; // 弧线高度
    [SerializeField] private float moveDuration = 0.8f; // 移动时间
    /// <summary>
    /// True from the start of the eat animation until the dish is cleared in StartCook; clicks use
    /// it to speed up eating, and OnMouseUp uses it to restore the eat animation.
    /// </summary>
    private bool _isEating;
    private float _speedUpEatingTime;
    /// <summary>
    /// Ranges for the random offset of a queued customer from the WaitLine anchor; the X draw is
    /// multiplied by WaitIndex, so later places stand further left.
    /// </summary>
    [SerializeField] float lineInterMinX = 0.1f;
    [SerializeField] float lineInterMaxX = 0.2f;
    [SerializeField] float lineInterMinY = -0.3f;
    [SerializeField] float lineInterMaxY = 0.3f;
    /// <summary>
    /// The running WaitInLine timer; MoveToSeat stops it and sets it to null.
    /// </summary>
    private Coroutine _waitCoroutine;
    private CustomerPositionState _customerPositionState;
    /// <summary>
    /// Steered toward each frame in the Moving state; null stops movement without leaving the
    /// state.
    /// </summary>
    private GameObject _movingTarget;
    /// <summary>
    /// Called every frame while within 0.1 of the target, so each callback must retarget, clear the
    /// target or change state to move on.
    /// </summary>
    private UnityAction _onMoveComplete;
    private Coroutine _orderCoroutine;
    private Coroutine _startCookCoroutine;

    /// <summary>
    /// Values written to the Animator's State integer parameter.
    /// </summary>
    public const int Staying = 0;
    public const int Eating = 1;
    public const int Pressing = 2;
    public const int Walking = 3;
    public static readonly int State = Animator.StringToHash("State");
    [SerializeField] private Image dishIcon;
    [SerializeField] private Image emoIcon;
    [SerializeField] private Button dishBtn;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Animator animator;
    /// <summary>
    /// Coarse visit state. Only Moving has a per-frame update, so the balcony timing in DoBalcony
    /// runs only while the FSM is in Moving.
    /// </summary>
    public FSM<CustomerState> FSM = new();
    public CustomerInfo CustomerInfo { get; private set; }

    public GameObject TargetSeat { get; private set; } // 目标座位
    public int WaitIndex { get; set; }
    private Vector3 _targetPosition;
    private bool _isTargetPosSet;
    private float _lastPosX;
    public Animator Animator => animator;
    /// <summary>
    /// Id of the hidden decoration dropped after enough clicks; 0 means none.
    /// </summary>
    public int WillDropItemId { get; private set; }
    /// <summary>
    /// Clicks counted toward _needClick; reset after a drop.
    /// </summary>
    private int _clickCount;
    private int _needClick;
    private float mouseDownTimerMax = 0.5f; // 触发OnMouseOver的间隔时间

    /// <summary>
    /// Balcony stay length, drawn in DelayLeaveToBalcony between stayBalconyMin and stayBalconyMax.
    /// </summary>
    private float fUpStayTime;
    private float UpstayTimmer;
    private bool bStartStayTimmer;
    private int nEveryTimeDropGold;
    private float stayBalconyMin;
    private float stayBalconyMax;
    private bool leftMove;
    private bool rightMove;
    /// <summary>
    /// Latches on once the balcony stay has elapsed with no progress bar showing; it stops
    /// RandomPlay and makes DoBalcony send the customer out.
    /// </summary>
    private bool canLeaveToPark;
    private Vector2 orgScale;
    private Coroutine leaveDropCoroutine;
    private int beforeOutParkPosIndex;
    /// <summary>
    /// Park spot claimed from CustomerManager; its BeforeOutParkPosIndex splits OutParkPoses into
    /// the walk in and the walk out.
    /// </summary>
    private ParkPlayPos parkPlayPos;

    /// <summary>
    /// Area the customer is in; it gates balcony timing in DoBalcony and sets the bIsBalcony flag
    /// for money popups.
    /// </summary>
    private enum CustomerPositionState
    {
        Restaurant = 0,
        Balcony = 1,
        Park = 2,
    }

    public enum CustomerState
    {
        OnFishing = 0,
        Idle = 1,
        Moving = 2,
        Waiting = 3,
        OnTable = 4,
        Leaved = 5,
        ParkPlaying = 6,
    }

    /// <summary>
    /// Reads constants once per instance and wires the order bubble button. The button does nothing
    /// while the emotion icon shows, and it starts cooking only when GetOperation(false) returns
    /// something; otherwise a localized tip is shown.
    /// </summary>
    private void Awake()
    {
        _speedUpEatingTime = ConfigLoader.GetConfig<ConstConfig>(4).Value; // 加速吃饭时间
        nEveryTimeDropGold = (int)ConfigLoader.GetConfig<ConstConfig>(303).Value;

        stayBalconyMin = ConfigLoader.GetConfig<ConstConfig>(301).Value;
        stayBalconyMax = ConfigLoader.GetConfig<ConstConfig>(302).Value;
        canvas.worldCamera = Camera.main;
        dishBtn.onClick.AddListener(() =>
        {
            if (emoIcon.gameObject.activeSelf)
            {
                return;
            }
            if (GameManager.Instance.GetOperation(false) != null)
            {
                OnStartCook(addTask: true);
            }
            else
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(6051));
            }
        });
        _needClick = (int)ConfigLoader.GetConfig<ConstConfig>(6).Value;
        // Keeps the authored sprite scale so Init and the balcony gold loop can restore it after
        // Big.
        orgScale = spriteRenderer.transform.localScale;
        InitFSM();
    }

    /// <summary>
    /// Skips the rest of the order wait: stops OrderDish, then replaces any running StartCook with
    /// a new one. Only button presses pass addTask true and count toward the SkipCook task;
    /// OnOperationFree passes false.
    /// </summary>
    private void OnStartCook(bool addTask = true)
    {
        if (_orderCoroutine != null)
        {
            StopCoroutine(_orderCoroutine);
        }
        StopStartCook();
        _startCookCoroutine = StartCoroutine(StartCook());
        if (addTask)
        {
            this.GetModel<TaskModel>().TaskProgress(TaskType.SkipCook, 1);
        }

    }

    /// <summary>
    /// Each state mostly sets the animator. Moving adds MovingUpdate, Waiting starts the line
    /// timer, OnTable jumps into the seat and then starts ordering, and ParkPlaying starts the park
    /// timer.
    /// </summary>
    private void InitFSM()
    {
        FSM.OnStateChanged((previousState, nextState) => { });
        FSM.State(CustomerState.OnFishing)
            .OnEnter(() => { animator.SetInteger(State, Staying); });

        FSM.State(CustomerState.Idle)
            .OnEnter(() => { animator.SetInteger(State, Staying); });

        FSM.State(CustomerState.Moving)
            .OnEnter(() => { animator.SetInteger(State, Walking); })
            .OnUpdate(MovingUpdate);

        FSM.State(CustomerState.Leaved)
            .OnEnter(() =>
            {
                // Fades out over 0.5 s, then hands the object back to CustomerManager.
                spriteRenderer.DOFade(0, 0.5f).OnComplete(() =>
                {
                    CustomerManager.Instance.DespawnCustomer(gameObject);
                });
            });

        FSM.State(CustomerState.Waiting)
            .OnEnter(() =>
            {
                animator.SetInteger(State, Staying);
                if (_waitCoroutine != null)
                {
                    StopCoroutine(_waitCoroutine);
                }
                _waitCoroutine = StartCoroutine(WaitInLine());
            });

        FSM.State(CustomerState.OnTable)
            .OnEnter(() =>
            {
                animator.SetInteger(State, Staying);

                // Ordering starts only after landing; a seat with index 1 flips the sprite to face
                // the other way.
                Jump(TargetSeat.GetComponent<TableSeat>().seatPoint, () =>
                {
                    _orderCoroutine = StartCoroutine(OrderDish());
                    if (TargetSeat.GetComponent<TableSeat>().seatIndex == 1)
                    {
                        spriteRenderer.flipX = true;
                    }
                });
            });

        FSM.State(CustomerState.ParkPlaying)
            .OnEnter(() =>
            {
                animator.SetInteger(State, Staying);
                StartCoroutine(ParkPlaying());
            });

    }

    /// <summary>
    /// Resets per-visit state and claims a non-null seat for this customer; it does not start
    /// moving, which is left to StartMove.
    /// </summary>
    public void Init(CustomerInfo info, GameObject seat, int waitIndex, bool bProgressLimit)
    {
        CustomerInfo = info;
        orderDish.SetActive(false);
        _moveSpeed = CustomerManager.Instance.GetRandomSpeed();
        TargetSeat = seat;
        if (TargetSeat != null)
        {
            TargetSeat.GetComponent<TableSeat>().Customer = this;
        }

        WaitIndex = waitIndex;
        // OnFishing only sets the idle animation, holding until StartMove switches to Moving.
        FSM.StartState(CustomerState.OnFishing);
        _customerPositionState = CustomerPositionState.Restaurant;
        transform.SetParent(CustomerManager.Instance.customerParent.transform);
        animator.runtimeAnimatorController = ResManager.Instance.Load<RuntimeAnimatorController>(info.Config.Animator);
        animator.SetInteger(State, Staying);
        // There is no drop when progress is limited or the manager refuses this customer id;
        // otherwise the model picks one, which may still be 0.
        if (bProgressLimit || !CustomerManager.Instance.CanDropItem(info.CustomerID))
        {
            WillDropItemId = 0;
        }
        else
        {
            WillDropItemId = this.GetModel<CustomerModel>().GetWillDropItem(CustomerInfo.Config); // 掉落装饰品
        }

        // A drop customer is counted by the manager and shows the click progress bar.
        if (WillDropItemId > 0)
        {
            CustomerManager.Instance.AddProgressNum();
            CustomerManager.Instance.AddDropItemCustomer(info.CustomerID);
        }

        progress.SetActive(WillDropItemId > 0);
        progressFill.fillAmount = 0;
        spriteRenderer.transform.localScale = orgScale;
        spriteRenderer.color = Color.white;
        bStartStayTimmer = false;
        leftMove = false;
        rightMove = false;
        UpstayTimmer = 0;
        canLeaveToPark = false;
        // Stops a gold loop left over from an earlier balcony stay.
        if (leaveDropCoroutine != null)
        {
            StopCoroutine(leaveDropCoroutine);
        }
    }

    /// <summary>
    /// Ticks the FSM. While the mouse is held on this customer, it raises canMouseDown every
    /// mouseDownTimerMax seconds for OnMouseOver to consume; holding for 1.6 s at 0.5 s gives three
    /// payouts.
    /// </summary>
    private void Update()
    {
        FSM.Update();
        if(isOnMouseDown)
        {
            mouseDownTimer += Time.deltaTime;
            if (mouseDownTimer >= mouseDownTimerMax)
            {
                mouseDownTimer = 0; // 重置定时器
                canMouseDown = true;
            }
        }
    }

    /// <summary>
    /// Steps toward the target at _moveSpeed, fires _onMoveComplete within 0.1 units and flips the
    /// sprite by horizontal direction. It then runs DoBalcony on every Moving frame, with or
    /// without a target.
    /// </summary>
    private void MovingUpdate()
    {
        if (_movingTarget)
        {
            // A queued customer behind the first gets a jittered spot, picked once per move so it
            // does not change each frame. For WaitIndex 3 and an X draw of 0.15, it stands 0.45
            // left of WaitLine and at most 0.3 up or down.
            if (_movingTarget == CustomerManager.Instance.WaitLine && WaitIndex > 0)
            {
                if (!_isTargetPosSet)
                {
                    _targetPosition = _movingTarget.transform.position +
                                      Random.Range(lineInterMinX, lineInterMaxX) * WaitIndex * Vector3.left +
                                      Random.Range(lineInterMinY, lineInterMaxY) * Vector3.up;
                    _isTargetPosSet = true;
                }
            }
            else
            {
                _targetPosition = _movingTarget.transform.position;
            }

            // 移动顾客
            transform.Translate((_targetPosition - transform.position).normalized * _moveSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.position, _targetPosition) < 0.1f)
            {
                _onMoveComplete?.Invoke();
                // Cleared so the next move to the line picks a fresh spot.
                _isTargetPosSet = false;
            }
            // 朝向
            spriteRenderer.flipX = transform.position.x < _lastPosX;
            // Stored each frame so the next frame's flip compares against it.
            _lastPosX = transform.position.x;
        }DoBalcony();
    }

    // 露台等待计时
    private void DoBalcony()
    {
        // Acts only on the balcony. The stay timer is started by DelayLeaveToBalcony.
        if (_customerPositionState == CustomerPositionState.Balcony)
        {
            if (bStartStayTimmer)
            {
                UpstayTimmer += Time.deltaTime;
                if (UpstayTimmer >= fUpStayTime)
                {
                    // A customer still showing the hidden-decoration progress bar is kept on the
                    // balcony, checked each frame, until that bar is hidden.
                    canLeaveToPark = !progress.activeSelf;
                    bStartStayTimmer = !canLeaveToPark;
                }
            }

            // Re-set every frame until arrival; the callback's switch to Idle stops MovingUpdate
            // and so ends these calls.
            if (canLeaveToPark)
            {
                _movingTarget = CustomerManager.Instance.LeaveBalconyPos;
                _onMoveComplete = () =>
                {
                    FSM.ChangeState(CustomerState.Idle);
                    CustomerManager.Instance.RemoveBalconyCustomer(this);
                    // Jumps down to the park and returns to sorting order 0. From there the
                    // customer either walks to a claimed park spot or walks all of OutParkPoses
                    // and leaves.
                    Jump(CustomerManager.Instance.JumpBalconyPos, () =>
                    {
                        _customerPositionState = CustomerPositionState.Park;
                        SetSortingOrder(0);
                        // In demo or playtest builds, no park spot is requested here.
                        if (!GameManager.Instance.IsDemo && !GameManager.Instance.IsPlaytest)
                        {
                            parkPlayPos = CustomerManager.Instance.GetParkPlayPos();
                        }

                        if (parkPlayPos != null)
                        {
                            var path = new List<GameObject>();
                            // The walk in covers OutParkPoses 0 through BeforeOutParkPosIndex
                            // inclusive, then the spot's JumpPos. With index 2 that is poses 0, 1,
                            // 2 and JumpPos, and ParkPlaying later walks out from pose 3.
                            for (var i = 0; i <= parkPlayPos.BeforeOutParkPosIndex; i++)
                            {
                                path.Add(CustomerManager.Instance.OutParkPoses[i]);
                            }
                            path.Add(parkPlayPos.JumpPos);
                            MoveToTargets(path, () =>
                            {
                                FSM.ChangeState(CustomerState.ParkPlaying);
                                Jump(parkPlayPos.Pos, null);
                            });
                        }
                        else
                        {
                            MoveToTargets(CustomerManager.Instance.OutParkPoses,
                                () => FSM.ChangeState(CustomerState.Leaved));
                        }
                    });
                };
            }
        }
    }

    /// <summary>
    /// Sets the target and enters Moving; callers set _onMoveComplete afterwards.
    /// </summary>
    private void Move(GameObject target)
    {
        _movingTarget = target;
        FSM.ChangeState(CustomerState.Moving);
    }

    /// <summary>
    /// Chains moves by making moveNext its own arrival callback. For [A, B]: Move(A); arriving at A
    /// moves to B; arriving at B runs onComplete. A null or empty list returns without calling
    /// onComplete.
    /// </summary>
    private void MoveToTargets(List<GameObject> targets, UnityAction onComplete)
    {
        if (targets == null || targets.Count == 0)
        {
            return;
        }

        var index = 0;

        UnityAction moveNext = null;
        moveNext = () =>
        {
            if (index < targets.Count)
            {
                Move(targets[index]);
                // Arriving at this target calls moveNext again, which reads the advanced index.
                _onMoveComplete = moveNext;
                index++;
            }
            else
            {
                onComplete?.Invoke();
            }
        };

        moveNext(); // 开始移动
    }

    /// <summary>
    /// Plays for a fixed 10 s, frees the park spot, jumps out, then walks the remaining
    /// OutParkPoses and leaves.
    /// </summary>
    private IEnumerator ParkPlaying()
    {
        yield return new WaitForSeconds(10);
        var outParkPoses = new List<GameObject>();
        for (var i = parkPlayPos.BeforeOutParkPosIndex + 1; i < CustomerManager.Instance.OutParkPoses.Count; i++)
        {
            outParkPoses.Add(CustomerManager.Instance.OutParkPoses[i]);
        }

        parkPlayPos.IsTaken = false;
        Jump(parkPlayPos.JumpOutPos, () =>
        {
            MoveToTargets(outParkPoses,
                () => FSM.ChangeState(CustomerState.Leaved));
        });
    }

    /// <summary>
    /// From fishing, the customer is first placed at SpawnPos. It then walks to the assigned seat,
    /// or to the wait line, where it enters Waiting on arrival.
    /// </summary>
    public void StartMove(bool fromFishing)
    {
        // Forces a fresh line spot for this move.
        _isTargetPosSet = false;
        if (fromFishing)
        {
            transform.position = CustomerManager.Instance.SpawnPos.transform.position;
        }


        if (TargetSeat != null)
        {
            MoveToSeat(TargetSeat);
        }
        else
        {
            Move(CustomerManager.Instance.WaitLine);
            _onMoveComplete = () => FSM.ChangeState(CustomerState.Waiting);
        }
    }

    /// <summary>
    /// Used both for the first seat and to pull a customer out of the line. It stops the line
    /// timer, claims the seat, walks to its jumpPoint and resets WaitIndex to 0; the OnTable state
    /// then jumps on.
    /// </summary>
    public void MoveToSeat(GameObject seat)
    {
        if (_waitCoroutine != null)
        {
            StopCoroutine(_waitCoroutine);
            _waitCoroutine = null;
        }
        
        TargetSeat = seat;
        TargetSeat.GetComponent<TableSeat>().Customer = this;
        Move(TargetSeat.GetComponent<TableSeat>().jumpPoint);
        WaitIndex = 0;
        _onMoveComplete = () => FSM.ChangeState(CustomerState.OnTable);
    }

    /// <summary>
    /// The progress bar is hidden during the flight and shown again on landing only if it was
    /// showing at the start. While OnTable, the sprite is raised to sorting order 1.
    /// </summary>
    private void Jump(GameObject end, UnityAction onComplete)
    {
        bool isShowProgress = progress.activeSelf;
        if (isShowProgress)
        {
            progress.SetActive(false);
        }

        if (FSM.CurrentStateId == CustomerState.OnTable)
        {
            SetSortingOrder(1);
        }

        var startPos = transform.position;
        var endPos = end.transform.position;
        // 创建抛物线路径
        var path = CreateArcPath(startPos, endPos, arcHeight);

        // Random.Range(0, 3) gives 0, 1 or 2, so one of three axes spins two full turns over the
        // same moveDuration as the path.
        var type = Random.Range(0, 3);
        if (type == 0)
        {
            transform.DORotate(new Vector3(-720, 0, 0),moveDuration,RotateMode.FastBeyond360);
        }
        else if (type == 1)
        {
            transform.DORotate(new Vector3(0, -720, 0), moveDuration, RotateMode.FastBeyond360);
        }
        else if(type == 2)
        {
            transform.DORotate(new Vector3(0, 0, -720), moveDuration, RotateMode.FastBeyond360);
        }

        // Linear ease along a Catmull-Rom curve through the three points; onComplete runs after
        // the bar is restored.
        transform.DOPath(path, moveDuration, PathType.CatmullRom)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                if (isShowProgress)
                {
                    progress.SetActive(true);
                }

                onComplete?.Invoke();
            });
    }

    // 创建弧线路径
    private Vector3[] CreateArcPath(Vector3 start, Vector3 end, float height)
    {
        // 中间点：将起点和终点的中点抬高，形成弧线
        var middlePoint = Vector3.Lerp(start, end, 0.5f) + Vector3.up * height;

        // For start (0,0,0), end (2,0,0) and height 0.8, the middle point is (1,0.8,0).
        return new[]
        {
            start, // 起点
            middlePoint, // 控制点（弧线最高点）
            end // 终点
        };
    }

    /// <summary>
    /// Runs after landing on the seat: waits on the seat's Order routine, sets an order if none
    /// exists, then shows the dish bubble and waits the seat's order time before cooking. If there
    /// is still no order, the customer leaves, freeing the seat, and the manager is asked to seat
    /// the next waiting customer.
    /// </summary>
    private IEnumerator OrderDish()
    {
        var tableSeat = TargetSeat.GetComponent<TableSeat>();
        yield return StartCoroutine(tableSeat.Order(ConfigLoader.GetConfig<ConstConfig>(2).Value));
        if (this.CustomerInfo.OrderItemInfo == null)
        {
            this.CustomerInfo.SetOrderItemInfo(this.GetModel<GameModel>(), this.GetModel<ItemModel>());
        }

        if (CustomerInfo.OrderItemInfo != null)
        {
            orderDish.SetActive(true);
            emoIcon.SetActive(false);
            dishIcon.SetActive(true);
            dishIcon.sprite = ResManager.Instance.Load<Sprite>(CustomerInfo.OrderItemInfo.ItemConfig.IconPath);
            var time = tableSeat.GetDishOrderTime(CustomerInfo.OrderItemInfo.ItemConfig);
            yield return new WaitForSeconds(time);
            // Replaces any StartCook already running, so only one exists.
            StopStartCook();
            _startCookCoroutine = StartCoroutine(StartCook());
        }
        else
        {
            Debug.Log("没有解锁想要的菜品，顾客走了", this);
            LeaveRestaurant(setTable: true, isNoWait: true);
            CustomerManager.Instance.WaitCustomerToTable();
        }
    }
    
    /// <summary>
    /// Shows the emotion icon in the order bubble for 3 s; while it shows, the dish button does
    /// nothing.
    /// </summary>
    private IEnumerator CO_Emo()
    {
        orderDish.SetActive(true);
        emoIcon.SetActive(true);
        dishIcon.SetActive(false);
        yield return new WaitForSeconds(3f);
        orderDish.SetActive(false);
    }

    /// <summary>
    /// With a free operation: hides the bubble, cooks a random dish count, places the dishes, plays
    /// eating until EatDish ends, clears them and leaves without freeing the seat. Without one:
    /// registers as waiting on a table, and if the wait runs out first, leaves, frees the seat and
    /// pulls the next customer.
    /// </summary>
    private IEnumerator StartCook()
    {
        var operation = GameManager.Instance.GetOperation(true);
        if (operation != null)
        {
            orderDish.SetActive(false);
            var dishCount = this.GetModel<FishingModel>().GetRandomDishCount();
            yield return StartCoroutine(
                GameManager.Instance.CookDish(CustomerInfo.OrderItemInfo, operation, dishCount));
            // DelayLeaveToBalcony can null the seat while cooking, so it is checked again after
            // the yield.
            if (TargetSeat == null)
            {
                Debug.Log("StartCook TargetSeat == null 顾客此时可能在露台，不知为何会报错 已安全处理", this);
                yield break;
            }
            var tableSeat = TargetSeat.GetComponent<TableSeat>();
            tableSeat.Table.SetDish(tableSeat.seatIndex, CustomerInfo.OrderItemInfo.ItemConfig.IconPath, dishCount);
            _isEating = true;
            animator.SetInteger(State, Eating);
            // Clicks during this yield call SpeedUpEat on the table.
            yield return tableSeat.EatDish(CustomerInfo, dishCount, this);
            tableSeat.Table.ClearDish(tableSeat.seatIndex);
            animator.SetInteger(State, Staying);
            _isEating = false;
            LeaveRestaurant(setTable: false);
        }
        else
        {
            CustomerManager.Instance.AddWaitOnTableCustomer(this);
            Debug.Log("没有空闲的厨房操作台");
            yield return new WaitForSeconds(CustomerInfo.Config.WaitCookTime);
            Debug.Log($"等待{CustomerInfo.Config.WaitCookTime} 没有空闲的厨房操作台，走了");
            CustomerManager.Instance.RemoveWaitOnTableCustomer(this);
            LeaveRestaurant(setTable: true, isNoWait: true);
            
            CustomerManager.Instance.WaitCustomerToTable();
        }
    }

    /// <summary>
    /// Stops the current StartCook, whether it is cooking or waiting for an operation.
    /// </summary>
    public void StopStartCook()
    {
        if (_startCookCoroutine != null)
        {   
            StopCoroutine(_startCookCoroutine);           
        }
    }

    /// <summary>
    /// The freed operation is not used here, because StartCook fetches one itself; restarting also
    /// ends a pending wait-for-operation timer.
    /// </summary>
    public void OnOperationFree(Operation operation)
    {
        OnStartCook(addTask: false);
    }

    /// <summary>
    /// Grows the sprite to 1.2 over 1 s after checking that the starting scale is under 1; the
    /// balcony gold loop shrinks it back to orgScale.
    /// </summary>
    public void Big()
    {
        Util.Check(spriteRenderer.GetComponent<Transform>().localScale.x < 1, "初始缩放大于1了,检查顾客初始大小");
        spriteRenderer.GetComponent<Transform>().DOScale(1.2f, 1f);
    }

    /// <summary>
    /// setTable clears the seat's progress and IsTaken, and isNoWait suppresses the emotion bubble
    /// after jumping down. Seated customers jump to jumpDownPoint first; others, such as a queued
    /// customer whose wait ran out, start walking out at once.
    /// </summary>
    public void LeaveRestaurant(bool setTable, bool isNoWait = false)
    {
        if (setTable && TargetSeat != null)
        {
            TargetSeat.GetComponent<TableSeat>().ClearProgress();
            TargetSeat.GetComponent<TableSeat>().IsTaken = false;
        }

        orderDish.SetActive(false);
        spriteRenderer.flipX = false;
        animator.SetInteger(State, Walking);
        // A customer still in line (the wait timed out) has no seat and heads out from the line.
        if (TargetSeat == null && setTable)
        {
            Debug.LogError("LeaveRestaurant 离开座位时座位为null", this);
            return;
        }

        if (FSM.CurrentStateId == CustomerState.OnTable)
        {
            Jump(TargetSeat.GetComponent<TableSeat>().jumpDownPoint, () =>
            {
                StartCoroutine(DelayLeaveToBalcony());
                if (!isNoWait)
                {
                    StartCoroutine(CO_Emo());
                }
            });
        }
        else
        {
            StartCoroutine(DelayLeaveToBalcony());
        }
    }

    /// <summary>
    /// Drops the seat and line registration, waits 0.2 s and walks to the first and then the last
    /// OutPoses entry, skipping any between. It then fades out, reappears at GoBalconyPos and
    /// starts the balcony stay.
    /// </summary>
    private IEnumerator DelayLeaveToBalcony()
    {
        TargetSeat = null;
        CustomerManager.Instance.RemoveWaitCustomer(this);
        SetSortingOrder(0);
        yield return new WaitForSeconds(0.2f);
        Move(CustomerManager.Instance.OutPoses[0]);
        _onMoveComplete = () =>
        {
            // The first arrival retargets to the last point; the second clears the target and
            // callback, so movement stops before the fade.
            if (_movingTarget != CustomerManager.Instance.OutPoses[^1])
            {
                _movingTarget = CustomerManager.Instance.OutPoses[^1];
            }
            else
            {
                _movingTarget = null;
                _onMoveComplete = null;
                _customerPositionState = CustomerPositionState.Balcony;
                spriteRenderer.DOFade(0, 0.5f).OnComplete(() =>
                {
                    transform.position = CustomerManager.Instance.GoBalconyPos.transform.position;
                    spriteRenderer.DOFade(1, 0.5f);
                    // Random.Range on floats can return either bound.
                    fUpStayTime = Random.Range(stayBalconyMin, stayBalconyMax);
                    bStartStayTimmer = true;
                    leaveDropCoroutine = StartCoroutine(CO_OnLeaveDrop());
                    RandomPlay();
                    CustomerManager.Instance.AddBalconyCustomer(this);
                    var balconyCustomerCount = CustomerManager.Instance.GetBalconyCustomerCount();
                    // The newest balcony customer draws above earlier ones, and the pending drop
                    // customer one layer above that.
                    SetSortingOrder(balconyCustomerCount);
                    var dropItemCustomer = CustomerManager.Instance.GetBalconyWillDropItemCustomer();
                    if (dropItemCustomer)
                    {
                        dropItemCustomer.SetSortingOrder(balconyCustomerCount + 1);
                    }
                });
            }
        };
    }

    public void SetSortingOrder(int sortingOrder)
    {
        spriteRenderer.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Ignored over UI. Plays the press animation and click sound, starts the hold timer for money
    /// payouts, speeds up eating and counts clicks toward the hidden decoration.
    /// </summary>
    private void OnMouseDown()
    {
        if (GameManager.Instance.IsUIOverlay())
        {
            return;
        }

        animator.SetInteger(State, Pressing);
        if (!AudioManager.Instance.IsPlaying(AudioType.ClickCustomer))
        {
            AudioManager.Instance.PlayAudio(AudioType.ClickCustomer);
        }

        isOnMouseDown = true;
        Map.Instance.ClickCustomer = true;
        if (_isEating)
        {
            TargetSeat.GetComponent<TableSeat>().Table.SpeedUpEat(_speedUpEatingTime);
        }

        if (WillDropItemId > 0)
        {
            _clickCount += 1;
            // With _needClick 5, each click adds 0.2 fill and the fifth drops the item. The
            // counter, bar and WillDropItemId are then reset, so it cannot drop again.
            progressFill.fillAmount = _clickCount / (float)_needClick;
            progress.SetActive(true);
            if (_clickCount >= _needClick)
            {
                if (WillDropItemId > 0)
                {
                    this.GetModel<CustomerModel>().DropItem(WillDropItemId);
                    UIManager.Instance.OpenGetItemPanel(ConfigLoader.GetConfig<ItemConfig>(WillDropItemId));
                    CustomerManager.Instance.RemoveDropItemCustomer(this);
                    this.GetModel<TaskModel>().TaskProgress(TaskType.GetHiddenDecoration, 1);
                }
                else
                {
                    Debug.Log("没有掉落物品，之前顾客已经掉落过");
                }

                _clickCount = 0;
                progress.SetActive(false);
                CustomerManager.Instance.SubProgressNum();
                WillDropItemId = 0;
            }
        }
    }

    bool isOnMouseDown;
    bool canMouseDown;
    float mouseDownTimer;
    /// <summary>
    /// Restores the animation the press replaced, chosen from eating and FSM state; in Leaved and
    /// ParkPlaying the press animation stays.
    /// </summary>
    private void OnMouseUp()
    {
        Map.Instance.ClickCustomer = false;
        // A release over UI still ends a press that began on this customer.
        if (GameManager.Instance.IsUIOverlay() && !isOnMouseDown)
        {
            return;
        }
        isOnMouseDown = false;
        mouseDownTimer = 0;
        if (_isEating)
        {
            animator.SetInteger(State, Eating);
        }
        else
        {
            if (FSM.CurrentStateId == CustomerState.Moving)
            {
                animator.SetInteger(State, Walking);
            }

            if (FSM.CurrentStateId is CustomerState.Waiting or CustomerState.OnFishing or CustomerState.Idle or CustomerState.OnTable)
            {
                animator.SetInteger(State, Staying);
            }
        }


    }

    /// <summary>
    /// Pays one money popup per hold interval, consuming canMouseDown; the first comes only after a
    /// full interval of holding.
    /// </summary>
    private void OnMouseOver()
    {
        if (!isOnMouseDown || !canMouseDown)
        {
            return;
        }

        GameManager.Instance.ShowMoney(1, transform, bIsBalcony: _customerPositionState == CustomerPositionState.Balcony);
        canMouseDown = false;
    }

    /// <summary>
    /// Waits the customer's wait time stretched by the item bonus percent, so 10 s at 20% gives 12
    /// s, then leaves unless MoveToSeat has cleared the coroutine.
    /// </summary>
    private IEnumerator WaitInLine()
    {
        var speedUpPercent = this.GetModel<ItemModel>().CalculateUpCustomerWaitTime();
        yield return new WaitForSeconds(CustomerInfo.WaitTime * (1f + speedUpPercent / 100f));
        if (_waitCoroutine != null)
        {
            LeaveRestaurant(setTable: false, isNoWait: true);
        }
    }

    /// <summary>
    /// Balcony wander loop: each branch leads back to RandomPlay, by timer or by arrival, until
    /// canLeaveToPark stops it.
    /// </summary>
    private void RandomPlay()
    {
        if (canLeaveToPark)
        {
            animator.SetInteger(State, Walking);
            spriteRenderer.flipX = false;
            return;
        }

        leftMove = false;
        rightMove = false;

        // Integer range: 0 stands still, 1 walks left and 2 walks right.
        var randomValue = Random.Range(0, 3);
        if (randomValue == 0)
        {
            StartCoroutine(CO_PlayStay());
        }

        if (randomValue == 1)
        {
            StartCoroutine(CO_MoveLeftOrRight(true));
        }

        if (randomValue == 2)
        {
            StartCoroutine(CO_MoveLeftOrRight(false));
        }
    }

    /// <summary>
    /// Stands for 0 to 4 whole seconds with no target, so MovingUpdate neither moves nor fires an
    /// arrival.
    /// </summary>
    private IEnumerator CO_PlayStay()
    {
        var waitTime = Random.Range(0, 5);
        animator.SetInteger(State, Staying);
        _movingTarget = null;
        yield return new WaitForSeconds(waitTime);
        RandomPlay();
    }

    /// <summary>
    /// The next choice comes from arriving at the edge point through _onMoveComplete; the 5 to 7
    /// second wait triggers nothing.
    /// </summary>
    private IEnumerator CO_MoveLeftOrRight(bool isLeft)
    {
        var moveTime = Random.Range(5, 8);
        leftMove = isLeft;
        rightMove = !isLeft;

        animator.SetInteger(State, Walking);
        if (leftMove)
        {
            _movingTarget = CustomerManager.Instance.BalconyLeftLimitPos;
        }
        else if (rightMove)
        {
            _movingTarget = CustomerManager.Instance.BalconyRightPos;
        }

        _onMoveComplete = RandomPlay;
        yield return new WaitForSeconds(moveTime);
    }

    /// <summary>
    /// Loops until stopped, as Init does for the next visit. Each interval, but only while on the
    /// balcony, it pays money and eases the sprite back to orgScale.
    /// </summary>
    private IEnumerator CO_OnLeaveDrop()
    {
        while (true)
        {
            yield return new WaitForSeconds(nEveryTimeDropGold);

            if (_customerPositionState == CustomerPositionState.Balcony)
            {
                GameManager.Instance.ShowMoney(1, transform, bIsBalcony: true);
                spriteRenderer.GetComponent<Transform>().DOScale(orgScale, 1f);
            }
        }
    }
}
