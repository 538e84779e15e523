/*
 * Runs the automatic fishing loop and the boost-ticket button at the fishing spot, and flies
 * objects from the rod tip along an arc. Start binds the ticket label and the pool sprite to their
 * models and reads three interval constants. Once `_canStartFishing` is true, Update adds frame
 * time to `_timer` and calls `GameManager.Instance.Fishing` whenever the current interval is
 * reached. The interval is the super, boost or normal one, depending on model state.
 * `StartFishing` turns the loop on after a delayed first catch, and `SetCanFishing` can pause or
 * resume it later.
 */
using System;
using System.Collections;
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FisherMan : NormalQController
{
    /// <summary>
    /// Hashed once, so SetAnimation does not hash the parameter name on every call.
    /// </summary>
    private static readonly int Fishing = Animator.StringToHash("Fishing");
    [SerializeField] private TextMeshProUGUI boostCount;
    [SerializeField] private Button boostBtn;

    [SerializeField] private Animator animator;

    [SerializeField] private Transform pool;

    //鱼池底图
    [SerializeField] private SpriteRenderer poolRound;

    [SerializeField] private Transform fishingRodPos;
    [SerializeField] private GameObject ticketAnimObj;

    /// <summary>
    /// Seconds since the last Fishing call; reset to 0 after each catch and whenever fishing is
    /// switched off.
    /// </summary>
    private float _timer;
    private float _boostFishingTime;
    private float _fishingTime;
    private float _superFishingTime;

    private FishingModel _model;
    [SerializeField] private float arcHeight = 2f;
    [SerializeField] private float moveDuration = 1.5f;
    
    [SerializeField]
    private float arcHeightTicket = 0.3f;

    /// <summary>
    /// Gates Update, StartFishing and the boost button; FirstStartFishing sets it true, and
    /// SetCanFishing sets it either way.
    /// </summary>
    public bool _canStartFishing = false;

    private void Start()
    {
        _model = this.GetModel<FishingModel>();
        //boost
        _model.BoostTicket.RegisterWithInitValue(value =>
        {
            // Shows current and limit, such as "3/5"; RegisterWithInitValue runs once at once, so
            // the label is filled before the first change.
            boostCount.text = $"{value}/{_model.GetBoostTicketLimit()}";
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            poolRound.sprite =
                ResManager.Instance.Load<Sprite>($"Icon/场景/池子/池子{id}");
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
        // Checks run in order: enough tickets, fishing already started, start panel hidden; only
        // then does the confirm dialog appear, and SuperFishing starts only on confirm.
        boostBtn.onClick.AddListener(() =>
        {
            int ticket = _model.GetBoostTicketCost();
            if (_model.BoostTicket.Value < ticket)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(7023));
                return;
            }

            if (!_canStartFishing)
            {
                TipsManager.instance.ShowTip(LocalizationManager.Instance.Get(7022));
                return;
            }

            if (UIManager.Instance.StartPanel.activeSelf) return;
            UIManager.Instance.OpenConfirmPanel(
                string.Format(LocalizationManager.Instance.Get(7012), ticket),
                () =>
                {
                    // The coroutine runs on this component, so it is tied to this GameObject's
                    // lifetime.
                    StartCoroutine(this.GetModel<FishingModel>().SuperFishing());
                });
        });

        pool.SetActive(true);
        // Read once here; Update picks between them every frame.
        _fishingTime = ConfigLoader.GetConfig<ConstConfig>(200).Value;
        _boostFishingTime = ConfigLoader.GetConfig<ConstConfig>(201).Value;
        _superFishingTime = ConfigLoader.GetConfig<ConstConfig>(204).Value;
        ticketAnimObj.SetActive(false);
    }

    public void StartFishing()
    {
        if (!_canStartFishing)
        {
            StartCoroutine(FirstStartFishing());
        }
    }

    private IEnumerator FirstStartFishing()
    {
        // After a fixed 2 second wait, one catch happens at once, and only then does the timed
        // loop start.
        yield return new WaitForSeconds(2.0f); 
        GameManager.Instance.Fishing(null);
        _canStartFishing = true;
    }

    private void Update()
    {
        if (!_canStartFishing)
            return;
        // Super fishing wins over boost, which wins over normal; for example, SuperCount 1 with
        // BoostTime still running uses `_superFishingTime`.
        if (_timer >= (_model.SuperCount > 0
                ? _superFishingTime
                : (this.GetModel<GameModel>().BoostTime.Value > 0
                    ? _boostFishingTime
                    : _fishingTime)))
        {
            // Reset happens before the deltaTime add below, so the next interval starts counting
            // from this frame's time.
            _timer = 0;
            GameManager.Instance.Fishing(null);
        }

        _timer += Time.deltaTime;
    }

    public void SetCanFishing(bool canFishing)
    {
        _canStartFishing = canFishing;
        // Clearing the timer makes a later re-enable wait a full interval before the next catch.
        if (!canFishing)
        {
            _timer = 0;
        }
    }
    
    // 点击鱼竿
    private void OnMouseUp()
    {
        // Clicks over UI are ignored; a successful click opens the fishing panel and adds one
        // ViewFisher task progress.
        if (GameManager.Instance.IsUIOverlay()) return;
        if (!UIManager.Instance.StartPanel.activeSelf)
        {
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.FishingPanel);
            this.GetModel<TaskModel>().TaskProgress(TaskType.ViewFisher, 1);
        }
    }

    public void SetAnimation(AnimationType type)
    {
        // The Fishing bool is true only for Trigger; any other type clears it.
        animator.SetBool(Fishing, type == AnimationType.Trigger);
    }

    #region 铃铛攻击移动动画

    public void SpawnAndMoveCustomer(GameObject customer,int index)
    {
        // The customer flies from the rod to the customer spawn point and starts walking only when
        // the flight ends.
        SpawnAndMove(customer, CustomerManager.Instance.SpawnPos.transform.position, arcHeight,index, () =>
        {
            customer.GetComponent<Customer>().StartMove(true);
        });
    }

    private void SpawnAndMove(GameObject target, Vector3 endPos, float height,int index, UnityAction onComplete)
    {
        // Every flight starts at the rod tip, whatever object is moved.
        Vector3 startPos = fishingRodPos.position; // 铃铛起点 = 鱼竿位置

        // A null target returns before any tween, so onComplete is not called.
        if (target == null)
            return;
        target.transform.position = startPos;
        Vector3[] path = CreateArcPath(startPos, endPos, height,index);

        // A CatmullRom path through three points at linear speed, taking `moveDuration` seconds
        // whatever the distance.
        target.transform.DOPath(path, moveDuration, PathType.CatmullRom)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                onComplete?.Invoke();
            });
    }
    public void SpawnAndMoveTicket() 
    {
        // The ticket object is visible only during its flight to the boost button; index 0 gives
        // it the fixed arc.
        ticketAnimObj.SetActive(true);
        SpawnAndMove(ticketAnimObj, boostBtn.transform.position, arcHeightTicket,0, () =>
        {
            ticketAnimObj.SetActive(false);
        }); 
    }
    //第一个鱼弯度击中顾客的弧度一样
    Vector3[] CreateArcPath(Vector3 start, Vector3 end, float height,int index)
    {
        Vector3[] points = new Vector3[3];
        points[0] = start;
        
        // Index 0 always adds 1 to the height; other indices add a random value in -0.3..0.3, so
        // later customers fly slightly different arcs.
        float heightPath = index == 0 ? 1 : UnityEngine.Random.Range(-0.3f, 0.3f);
        // Example: start (0,0), end (4,0), height 2, index 0 gives a middle point of (2,3).
        points[1] = Vector3.Lerp(start, end, 0.5f) + Vector3.up * (height  + heightPath); // 中点提升弧度
        points[2] = end;
        
        return points;
    }

    #endregion
}
