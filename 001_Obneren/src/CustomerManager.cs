/*
 * Spawns customers from the customer model's configs and routes them through the scene: ordinary
 * customers come from a pool and either take a seat or join a wait line, while rich, boost and
 * take-all customers are instantiated from their own prefabs. Start reads spawn intervals and
 * limits from config, and Update drives only the rich, boost and take-all timers. The class keeps
 * shared lists for the wait line, seated customers waiting on an order, balcony customers,
 * customer IDs with a pending item drop, and park play spots. When the wait line reaches its
 * limit, the fisherman's fishing is turned off. Fishing comes back on once the line drops below
 * that limit.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

public class CustomerManager : NormalQController
{
    public static CustomerManager Instance;

    [SerializeField]
    private GameObject customerPrefab;
    public GameObject customerParent;

    [SerializeField]
    private GameObject richCustomerPrefab;

    [SerializeField]
    private GameObject boostCustomerPrefab;

    [SerializeField]
    private GameObject takeAllCustomerPrefab;

    public GameObject SpawnPos;

    public List<GameObject> OutPoses;

    public List<GameObject> OutParkPoses;

    public List<GameObject> RichCustomerPaths;
    public List<GameObject> BoostCustomerPaths;
    public List<GameObject> TakeAllCustomerPaths;

    [SerializeField] private List<GameObject> parkPlayPoses;
    [SerializeField] private List<GameObject> parkPlayJumpPoses;

    [SerializeField] private List<GameObject> parkPlayJumpOutPoses;

    public List<ParkPlayPos> ParkPlayPoses;

    public GameObject GoBalconyPos;
    public GameObject LeaveBalconyPos;
    public GameObject BalconyLeftLimitPos;
    public GameObject BalconyRightPos;
    public GameObject JumpBalconyPos;

    public GameObject WaitLine;

    /// <summary>
    /// Front of the list is the next to be seated; each customer's WaitIndex is its position here.
    /// </summary>
    private List<Customer> _waitCustomers = new List<Customer>();

    /// <summary>
    /// Holds customer config IDs, not instances, with no duplicates.
    /// </summary>
    private List<int> _willDropItemCustomers = new List<int>();

    private List<Customer> _balconyCustomers = new List<Customer>();

    private float _normalSpawnInterval;
    private float _normalNextSpawnTime;

    private float _richSpawnInterval;
    private float _richNextSpawnTime;

    private float _boostSpawnInterval;
    private float _boostNextSpawnTime;

    private float _takeAllSpawnInterval;
    private float _takeAllNextSpawnTime;

    private float _specialSpawnInterval;
    private float _specialNextSpawnTime;

    public List<Customer> _waitOnTableCustomers = new List<Customer>();

    private CustomerModel _customerModel;

    private ObjectPool _customerPool;

    /// <summary>
    /// Count of waiting customers at which fishing is disabled.
    /// </summary>
    private int _waitLimit;

    private int progressCustomerNum;

    private List<float> _moveSpeedRange = new List<float>();

    public const float fBigDuration = 1f;
    public const float fBigScale = 1.2f;
    int _progressCustomerLimit; // 进度条顾客限制数量

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _customerModel = this.GetModel<CustomerModel>();

        // Must run after the model is fetched, since it reads the model's NormalTime; with 0 the
        // interval is NormalTime itself.
        DecreaseNormalSpawnInterval(0);
        _normalNextSpawnTime = Time.time + _normalSpawnInterval;

        _richSpawnInterval = _customerModel.CustomerShowConfig.RichTime;
        _richNextSpawnTime = Time.time + _richSpawnInterval;

        _boostSpawnInterval = _customerModel.CustomerShowConfig.BoostTime;
        _boostNextSpawnTime = Time.time + _boostSpawnInterval;

        _takeAllSpawnInterval = _customerModel.CustomerShowConfig.TakeAllTime;
        _takeAllNextSpawnTime = Time.time + _takeAllSpawnInterval;

        _specialSpawnInterval = _customerModel.CustomerShowConfig.SpecialTime;
        _specialNextSpawnTime = Time.time + _specialSpawnInterval;

        _waitLimit = (int)(ConfigLoader.GetConfig<ConstConfig>(100)).Value;

        _customerPool = new ObjectPool(customerPrefab, customerParent.transform);

        _progressCustomerLimit = (int)(ConfigLoader.GetConfig<ConstConfig>(300)).Value;

        SetParkPlayPoses();

       string range = ConfigLoader.GetConfig<ConstConfig>(401).StringValue;
        _moveSpeedRange = Util.ParseStringToFloatList(range);
    }

    private void Update()
    {
        CheckAndSpawnCustomer(CustomerType.Rich, ref _richNextSpawnTime, _richSpawnInterval);
        CheckAndSpawnCustomer(CustomerType.Boost, ref _boostNextSpawnTime, _boostSpawnInterval);
        CheckAndSpawnCustomer(CustomerType.TakeAll, ref _takeAllNextSpawnTime, _takeAllSpawnInterval);
    }

    private void DecreaseNormalSpawnInterval(int decrease)
    {
        // Percent cut, e.g. NormalTime 10 and decrease 20 gives 10 * 0.8 = 8 seconds.
        _normalSpawnInterval = _customerModel.CustomerShowConfig.NormalTime * (1 - decrease / 100f);
    }

    private void CheckAndSpawnCustomer(CustomerType type, ref float nextSpawnTime, float spawnInterval)
    {
        // Spawns at most one customer per call.
        if (Time.time >= nextSpawnTime)
        {
            SpawnCustomer(type);
            // Rescheduled from the current time, not from the missed deadline, so a late frame
            // does not cause a burst of spawns.
            nextSpawnTime = Time.time + spawnInterval;

            if (type == CustomerType.Normal)
            {
                var decrease = this.GetModel<ItemModel>().CalculateDescCustomerSpawnTime();
                // The new interval only takes effect on the next schedule, because spawnInterval
                // was passed by value with the old one.
                DecreaseNormalSpawnInterval(decrease);
            }
        }
    }

    public GameObject SpawnCustomer(CustomerType type, int groupId = 0)
    {
        var customerInfo = _customerModel.GetRandomCustomerConfig(type, groupId);

        if (customerInfo == null)
        {
            Debug.Log("顾客配置为空，不生成顾客 类型：" + type);
            return null;
        }

        // Branches on the config's Type, not the requested CustomerType.
        if (customerInfo.Config.Type == 1)
        {
            GameObject seat = null;

            // A seat is only asked for when nobody is waiting, so a new customer never gets ahead
            // of the queue.
            if (_waitCustomers.Count == 0)
            {
                seat = GameManager.Instance.GetSeat();
            }

            var gameObj = _customerPool.Get();
            if (seat == null)
            {
                _waitCustomers.Add(gameObj.GetComponent<Customer>());
                if (_waitCustomers.Count >= _waitLimit)
                {
                    GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(false);
                }
            }

            // True once the count from AddProgressNum reaches the configured limit.
            var isProgressCustomer = progressCustomerNum >= _progressCustomerLimit;

            // A seated customer is not in the wait list, so IndexOf gives -1 as its wait index.
            gameObj.GetComponent<Customer>().Init(customerInfo, seat, _waitCustomers.IndexOf(gameObj.GetComponent<Customer>()),isProgressCustomer);
            return gameObj;
        }
        else if (customerInfo.Config.Type == 2)
        {
            var gameObj = Instantiate(richCustomerPrefab, customerParent.transform);
            gameObj.GetComponent<RichCustomer>().Init(customerInfo);
            return gameObj;
        }
        else if (customerInfo.Config.Type == 3)
        {
            var gameObj = Instantiate(boostCustomerPrefab, customerParent.transform);
            gameObj.GetComponent<BoostCustomer>().Init(customerInfo);
            return gameObj;
        }
        else if (customerInfo.Config.Type == 4)
        {
            var gameObj = Instantiate(takeAllCustomerPrefab, customerParent.transform);
            gameObj.GetComponent<TakeAllCustomer>().Init(customerInfo);
            return gameObj;
        }

        // Reached for an unknown config Type; nothing is spawned.
        return null;
    }

    public void DespawnCustomer(GameObject customer)
    {
        _customerPool.Despawn(customer);
        // Expects a pooled object that has a Customer component.
        RemoveDropItemCustomer(customer.GetComponent<Customer>());
    }

    public void WaitCustomerToTable()
    {
        if (_waitCustomers.Count > 0)
        {
            var availableSeats = GameManager.Instance.GetAvailableSeats();

            if (availableSeats == null)
            {
                return;
            }

            // Seats go to the front of the line in turn; IsTaken is set before the move so the
            // same seat is not given out twice.
            foreach (var seat in availableSeats)
            {
                var tableSeat = seat.GetComponent<TableSeat>();
                if (_waitCustomers.Count > 0 && !tableSeat.IsTaken)
                {
                    tableSeat.IsTaken = true;
                    _waitCustomers[0].MoveToSeat(seat);
                    _waitCustomers.RemoveAt(0);
                    // Checked after each removal so fishing comes back as soon as the line falls
                    // below the limit.
                    CanFishing();
                }
            }

            // Renumbers those still waiting and moves them up, e.g. three waiting and one free
            // seat leaves two with WaitIndex 0 and 1.
            for (int i = 0; i < _waitCustomers.Count; i++)
            {
                _waitCustomers[i].WaitIndex = i;
                _waitCustomers[i].StartMove(false);
            }
        }
    }

    public void GetWaitCustomerOrder(Operation operation)
    {
        // First in, first served; with nobody waiting the operation is not handed to anyone.
        if (_waitOnTableCustomers.Count > 0)
        {
            _waitOnTableCustomers[0].OnOperationFree(operation);
            _waitOnTableCustomers.RemoveAt(0);
        }
    }

    public void AddWaitOnTableCustomer(Customer customer)
    {
        if (!_waitOnTableCustomers.Contains(customer))
        {
            _waitOnTableCustomers.Add(customer);
        }
    }

    public void RemoveWaitOnTableCustomer(Customer customer)
    {
        _waitOnTableCustomers.Remove(customer);
    }

    public void RemoveWaitCustomer(Customer customer)
    {
        _waitCustomers.Remove(customer);
        // Runs even if the customer was not in the list.
        CanFishing();
    }

    private void CanFishing()
    {
        if (_waitCustomers.Count < _waitLimit)
        {
            GameManager.Instance.fisherMan.GetComponent<FisherMan>().SetCanFishing(true);
        }
    }

    public void AddProgressNum()
    {
        progressCustomerNum++;
    }

    public void SubProgressNum()
    {
        // Clamped so the count never drops below zero.
        if (progressCustomerNum > 0)
            progressCustomerNum--;
    }

    public void AddDropItemCustomer(int customerId)
    {
        if (!_willDropItemCustomers.Contains(customerId))
        {
            _willDropItemCustomers.Add(customerId);
        }
    }

    /// <summary>
    /// True when no customer with this config ID has a pending drop.
    /// </summary>
    public bool CanDropItem(int customerId)
    {
        return !_willDropItemCustomers.Contains(customerId);
    }

    public void RemoveDropItemCustomer(Customer customer)
    {
        // Only customers with a pending drop can have registered their ID.
        if (customer.WillDropItemId > 0)
        {
            _willDropItemCustomers.Remove(customer.CustomerInfo.CustomerID);
        }
    }

    public void AddBalconyCustomer(Customer customer)
    {
        if (!_balconyCustomers.Contains(customer))
        {
            _balconyCustomers.Add(customer);
        }
    }

    public void RemoveBalconyCustomer(Customer customer)
    {
        _balconyCustomers.Remove(customer);
    }

    public int GetBalconyCustomerCount()
    {
        return _balconyCustomers.Count;
    }

    public Customer GetBalconyWillDropItemCustomer()
    {
        // First balcony customer, in order added, with a pending drop, or null.
        return _balconyCustomers.Find((customer) => customer.WillDropItemId > 0);
    }

    private void SetParkPlayPoses()
    {
        ParkPlayPoses = new List<ParkPlayPos>();
        // Pairs the three serialized lists by index, so both jump lists need at least as many
        // entries as parkPlayPoses.
        for (int i = 0; i < parkPlayPoses.Count; i++)
        {
            ParkPlayPoses.Add(new ParkPlayPos
            {
                Pos = parkPlayPoses[i],
                JumpPos = parkPlayJumpPoses[i],
                JumpOutPos = parkPlayJumpOutPoses[i],
                IsTaken = false
            });
        }

        // The fixed indices need at least nine spots: 0 maps to 0, 1 to 3 map to 2, 4 to 6 map to
        // 4, and 7 and 8 map to 6.
        ParkPlayPoses[0].BeforeOutParkPosIndex = 0;

        ParkPlayPoses[1].BeforeOutParkPosIndex = 2;
        ParkPlayPoses[2].BeforeOutParkPosIndex = 2;
        ParkPlayPoses[3].BeforeOutParkPosIndex = 2;

        ParkPlayPoses[4].BeforeOutParkPosIndex = 4;
        ParkPlayPoses[5].BeforeOutParkPosIndex = 4;
        ParkPlayPoses[6].BeforeOutParkPosIndex = 4;

        ParkPlayPoses[7].BeforeOutParkPosIndex = 6;
        ParkPlayPoses[8].BeforeOutParkPosIndex = 6;

    }

    public ParkPlayPos GetParkPlayPos()
    {
        var posFindAll = ParkPlayPoses.FindAll((pos) => !pos.IsTaken);

        if (posFindAll.Count == 0)
        {
            return null;
        }

        // Integer Range excludes the upper bound, so any free spot can be picked; the spot stays
        // taken until some caller clears IsTaken.
        var random = Random.Range(0, posFindAll.Count);
        posFindAll[random].IsTaken = true;
        return posFindAll[random];
    }

    public float GetRandomSpeed()
    {
        // Needs config 401 to parse to at least two values, the first being the lower bound.
        return Random.Range(_moveSpeedRange[0], _moveSpeedRange[1]);
    }
}

/// <summary>
/// One park spot with its jump-in and jump-out points, a taken flag and a mapped index set in
/// SetParkPlayPoses.
/// </summary>
public class ParkPlayPos
{
    public GameObject Pos;
    public GameObject JumpPos;
    public GameObject JumpOutPos;
    public bool IsTaken;
    public int BeforeOutParkPosIndex;
}
