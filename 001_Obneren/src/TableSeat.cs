/*
 * Drives one seat's meal. EatDish scales the eat time by table and counter reductions and runs a
 * fill-bar timer per dish. After each dish it has the table hide a plate and add a trash pile,
 * pays out coins, and finally hands off to Table.FinishEat. IsTaken is set by the table when it
 * reserves or frees seats, and the shared progress timer lets SpeedUpEat move the current dish
 * forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QFramework;
using UnityEngine;

public class TableSeat : NormalQController {
  public bool IsTaken {
    get => this._isTaken;
    set => this._isTaken = value;
  }

  public bool IsEating { get; private set; }

  [SerializeField]
  private SpriteRenderer progressFill;

  [SerializeField]
  private GameObject moneyPos;

  [SerializeField]
  private SpriteRenderer sprite;

  public GameObject jumpPoint;
  public GameObject jumpDownPoint;
  public GameObject seatPoint;
  public int seatIndex;

  public Table Table;
  private float _timer;

  private bool _isTaken;
  private float _speedUpOrderPercent;
  private int _speedUpCleanPercent;

  private List<int> _coinRatios = new();

  private UnlockSeatInfo _unlockSeatInfo;

  public Customer Customer;

  private void Awake() {
    this.sprite.transform.SetActive(false);
  }

  /// <summary>
  /// Must run before SetSprite, which reads Table; also loads the coin type weights.
  /// </summary>
  public void Init(Table table) {
    this.Table = table;
    this._coinRatios = Util.ParseStringToIntList(ConfigLoader.GetConfig<ConstConfig>(351).StringValue);
  }

  public void SetSprite() {
    if (!this.Table.IsUnlock) {
      return;
    }

    // Seat items are looked up by the table's Index. Without an entry, the seat sprite stays
    // hidden and _unlockSeatInfo stays unset, which GetDishOrderTime reads.
    if (this.GetModel<ItemModel>().UnlockSeatInfos.TryGetValue(this.Table.Index, out UnlockSeatInfo info)) {
      this._unlockSeatInfo = info;
      ItemConfig config = ConfigLoader.GetConfig<ItemConfig>(info.UsedItemId);
      this.sprite.sprite = ResManager.Instance.Load<Sprite>(config.IconPath);
      this.sprite.transform.SetActive(true);
    }
  }

  public IEnumerator EatDish(CustomerInfo customerInfo, int dishCount, Customer customer) {
    this.IsEating = true;
    float eatTime = customerInfo.EatTime + customerInfo.OrderItemInfo.EatTime;

    UnlockTableInfo unlockTableInfo = this.Table.GetUnlockTableInfo();
    ItemConfig model = this.GetModel<ItemModel>().GetUsingItemInfo(ItemType.PickUpCounter);
    // Example: base 5 s plus dish 3 s gives 8 s; reductions of 10 and 15 percent cut it by 25
    // percent to 6 s per dish.
    eatTime *= 1 - (unlockTableInfo.GetDecEatTimePercent(unlockTableInfo.UsedItemId) + model.DecCustomerEatTime) / 100f;

    for (int i = 0; i < dishCount; i++) {
      // The last dish runs 1 s shorter to leave room for the 1 s wait after Big, keeping its total
      // length.
      if (i == dishCount - 1) {
        eatTime -= 1;
      }
      yield return this.StartCoroutine(this.SetProgress(eatTime));
      if (i == dishCount - 1) {
        customer.Big();
        yield return new WaitForSeconds(1f);
      }

      this.Table.HideLastDish(this.seatIndex);
      this.Table.SetTrash(customerInfo.OrderItemInfo.ItemConfig);
      int count = customerInfo.OrderItemInfo.Price * GameManager.Instance.DishPriceRatio;
      this.ShowCoin(count, customerInfo);
    }

    this.ClearProgress();
    this.IsEating = false;
    this.StartCoroutine(this.Table.FinishEat(customer, dishCount));
  }

  public bool IsCustomerOnTable() {
    return this.Customer != null && this.Customer.TargetSeat != null;
  }

  /// <summary>
  /// Restarts the timer and grows the bar's height from 0 to 1 over time seconds; a time of 0 or
  /// less finishes at once.
  /// </summary>
  private IEnumerator SetProgress(float time) {
    this._timer = 0;

    while (this._timer < time) {
      this._timer += Time.deltaTime;
      float fillAmount = Mathf.Clamp01(this._timer / time);
      this.progressFill.size = new Vector2(1, fillAmount);
      yield return null;
    }
  }

  /// <summary>
  /// Example: 10 s with a 20 percent speed-up waits 8 s.
  /// </summary>
  public IEnumerator Order(float customerOrderTime) {
    if (this._speedUpOrderPercent > 0) {
      customerOrderTime *= 1 - this._speedUpOrderPercent / 100f;
    }

    yield return new WaitForSeconds(customerOrderTime);
  }

  public void ClearProgress() {
    // Zero width hides the bar, while SetProgress keeps width 1.
    this.progressFill.size = Vector2.up;
  }

  /// <summary>
  /// Order items with ID 5 or more draw a weighted coin type: weights 50, 30, 20 become cumulative
  /// 50, 80, 100, and a roll of 65 picks type 1. Other items pass -1.
  /// </summary>
  private void ShowCoin(int count, CustomerInfo customerInfo) {
    int type = -1;
    if (customerInfo.OrderItemInfo.ID >= 5) {
      int total = 0;
      List<int> ratio = new();
      foreach (int n in this._coinRatios) {
        total += n;
        ratio.Add(total);
      }

      int random = UnityEngine.Random.Range(0, total);
      for (int i = 0; i < ratio.Count; i++) {
        if (random < ratio[i]) {
          type = i;
          break;
        }
      }
    }

    GameManager.Instance.ShowMoney(count, this.moneyPos.transform, type);
  }

  /// <summary>
  /// Only advances the dish in progress, since each SetProgress call restarts the timer.
  /// </summary>
  public void SpeedUpEat(float time) {
    this._timer += time;
  }

  public void SpeedUpOrderPercent(int percent) {
    this._speedUpOrderPercent = percent;
  }

  public void SpeedUpCleanPercent(int percent) {
    this._speedUpCleanPercent = percent;
  }

  /// <summary>
  /// Example: OrderTime 10 with seat and table reductions of 10 and 20 percent gives 7.
  /// </summary>
  public float GetDishOrderTime(ItemConfig itemConfig) {
    ItemConfig usingItemConfig =
      ConfigLoader.GetConfig<ItemConfig>(this._unlockSeatInfo.UsedItemId);
    ItemConfig tableItemConfig =
      ConfigLoader.GetConfig<ItemConfig>(this.Table.GetUnlockTableInfo().UsedItemId);
    return itemConfig.OrderTime * (1 - (usingItemConfig.DecOrderTime + tableItemConfig.DecOrderTime) / 100f);
  }
}
