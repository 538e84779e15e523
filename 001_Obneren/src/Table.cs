/*
 * Coordinates one table's seats and its shared surface. Seats reserve and release through it,
 * dishes are stacked on one of two plates, and a trash pile is added after each eaten dish. When a
 * seat finishes, FinishEat waits until no seat is still eating, then runs Clean for each trash
 * pile in turn; player clicks shorten each wait. It then clears progress bars and trash, frees
 * seats whose customer has left, and asks CustomerManager to seat waiting customers. Speed-up
 * settings are passed on to every seat, and seats get their table reference only in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;

public class Table : NormalQController {
  /// <summary>
  /// True only when every seat is taken; a table with no seats counts as taken.
  /// </summary>
  public bool IsTaken {
    get {
      foreach (TableSeat tableSeat in this.seats) {
        if (!tableSeat.IsTaken) {
          return false;
        }
      }
      return true;
    }
  }

  public bool IsUnlock { get; private set; }

  public bool IsCleaning { get; private set; }

  public int Index { get; private set; }

  public List<TableSeat> seats;

  [SerializeField]
  private SpriteRenderer bg;

  [SerializeField]
  private SpriteRenderer sprite;

  [SerializeField]
  private Transform dishParent1;

  [SerializeField]
  private Transform dishParent2;

  [SerializeField]
  private Transform trashParent;

  private readonly List<DishTrash> _trashes = new();

  private float _speedUpOrderPercent;
  private int _speedUpCleanPercent;
  private float _cleanTimer;
  private Vector3 _originalScale;

  /// <summary>
  /// Seconds added to the clean timer per click while cleaning, read from config in Start.
  /// </summary>
  private float _clickSpeedCleanTime;

  /// <summary>
  /// Records the background's resting scale before any click pulse can change it. Then it hands
  /// every seat this table and resets both plates, all trash and every progress bar.
  /// </summary>
  private void Start() {
    this._originalScale = this.bg.transform.localScale;
    this._clickSpeedCleanTime = ConfigLoader.GetConfig<ConstConfig>(5).Value;
    this.ClearProgress();
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.Init(this);
    }

    this.ClearDish(0);
    this.ClearDish(1);
    this.ClearTrash();
  }

  /// <summary>
  /// Hides the whole table object when locked; index selects its entry in UnlockTableInfos and must
  /// be set before GetUnlockTableInfo or SetSprite are used.
  /// </summary>
  public void SetUnlock(bool unlock, int index) {
    this.IsUnlock = unlock;
    this.Index = index;
    this.gameObject.SetActive(unlock);
    this.SetSprite(this.Index);
  }

  public UnlockTableInfo GetUnlockTableInfo() {
    return this.GetModel<ItemModel>().UnlockTableInfos[this.Index];
  }

  /// <summary>
  /// The index argument is not read; the table's own Index picks the item whose icon is shown, and
  /// seats refresh their sprites afterwards.
  /// </summary>
  public void SetSprite(int index) {
    if (!this.IsUnlock) {
      return;
    }

    ItemConfig config = ConfigLoader.GetConfig<ItemConfig>(this.GetUnlockTableInfo().UsedItemId);
    this.sprite.sprite = ResManager.Instance.Load<Sprite>(config.IconPath);
    this.SetSeats();
  }

  public void SetSeats() {
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.SetSprite();
    }
  }

  private void ClearProgress() {
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.ClearProgress();
    }
  }

  public void SpeedUpEat(float time) {
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.SpeedUpEat(time);
    }
  }
  
  public void SpeedUpOrderPercent(int percent) {
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.SpeedUpOrderPercent(percent);
    }
  }

  public void SpeedUpCleanPercent(int percent) {
    this._speedUpCleanPercent = percent;
    foreach (TableSeat tableSeat in this.seats) {
      tableSeat.SpeedUpCleanPercent(percent);
    }
  }

  /// <summary>
  /// Clicks are ignored under a UI overlay or when no cleaning runs. Each accepted click pushes the
  /// clean timer forward and pulses the background to 1.2x scale and back, 0.2 s each way.
  /// </summary>
  private void OnMouseDown() {
    if (GameManager.Instance.IsUIOverlay()) {
      return;
    }
    
    if (this.IsCleaning) {
      this._cleanTimer += this._clickSpeedCleanTime;
      this.bg.transform.DOScale(this._originalScale * 1.2f, 0.2f)
        .OnComplete(() => { this.bg.transform.DOScale(this._originalScale, 0.2f); });
    }
  }

  /// <summary>
  /// Waits out one trash pile's clean time, shortened by the clean speed-up percent: a CleanTime of
  /// 10 with 30 percent gives 7 s. The timer restarts at zero for each pile, so clicks only count
  /// toward the pile being cleaned.
  /// </summary>
  private IEnumerator Clean(DishTrash trash) {
    this.IsCleaning = true;
    float cleanTime = trash.Config.CleanTime;
    if (this._speedUpCleanPercent > 0) {
      cleanTime *= 1 - this._speedUpCleanPercent / 100f;
    }

    this._cleanTimer = 0;
    while (this._cleanTimer < cleanTime) {
      this._cleanTimer += Time.deltaTime;
      yield return null;
    }

    trash.gameObject.SetActive(false);
  }

  /// <summary>
  /// Reserves the first free seat by marking it taken and returns its object, or null when all
  /// seats are taken.
  /// </summary>
  public GameObject GetSeat() {
    foreach (TableSeat tableSeat in this.seats) {
      if (!tableSeat.IsTaken) {
        tableSeat.IsTaken = true;
        return tableSeat.gameObject;
      }
    }

    return null;
  }

  /// <summary>
  /// Reserves nothing, and returns null instead of an empty list when no seat is free, so callers
  /// must check for null.
  /// </summary>
  public List<GameObject> GetAvailableSeats() {
    List<GameObject> availableSeats = null;
    foreach (TableSeat tableSeat in this.seats) {
      if (!tableSeat.IsTaken) {
        availableSeats ??= new List<GameObject>();
        availableSeats.Add(tableSeat.gameObject);
      }
    }

    return availableSeats;
  }

  /// <summary>
  /// Index 0 selects the first plate and any other value the second; SetDish and HideLastDish use
  /// the same rule.
  /// </summary>
  public void ClearDish(int index) {
    foreach (Transform child in index == 0 ? this.dishParent1 : this.dishParent2) {
      child.SetActive(false);
    }
  }

  /// <summary>
  /// The child named "0" is the base dish; when more than one dish is served, extra copies are
  /// stacked above it.
  /// </summary>
  public void SetDish(int index, string iconPath, int dishCount) {
    Transform dishParent = index == 0 ? this.dishParent1 : this.dishParent2;
    SpriteRenderer dish = dishParent.Find(0.ToString()).GetComponent<SpriteRenderer>();
    dish.sprite = ResManager.Instance.Load<Sprite>(iconPath);
    dish.transform.SetActive(true);

    if (dishCount > 1) {
      this.SetMultipleDish(dish, dishParent, dishCount);
    }
  }

  /// <summary>
  /// Reuses or clones one child per extra dish, named by its index. Dish i sits 0.36 units per step
  /// above the base and one sorting order higher, so a count of 3 puts copies at 0.36 and 0.72,
  /// drawn over the base.
  /// </summary>
  private void SetMultipleDish(SpriteRenderer dish, Transform dishParent, int count) {
    for (int i = 1; i < count; i++) {
      Transform cloneTransform = null;
      if (dish.transform.childCount > i) {
        cloneTransform = dishParent.Find(i.ToString());
      }

      if (cloneTransform == null) {
        cloneTransform = Util.Clone(dish.transform, dishParent, i, false);
      }

      cloneTransform.localPosition = Vector3.zero + i * 0.36f * Vector3.up;
      cloneTransform.localScale = Vector3.one;

      SpriteRenderer cloneSpriteRenderer = cloneTransform.GetComponent<SpriteRenderer>();
      cloneSpriteRenderer.sortingOrder = dish.sortingOrder + i;
      cloneSpriteRenderer.sprite = dish.sprite;
    }
  }

  /// <summary>
  /// Hides the last active child, so stacked copies disappear top first; does nothing when none is
  /// active.
  /// </summary>
  public void HideLastDish(int seatIndex) {
    Transform dishParent = seatIndex == 0 ? this.dishParent1 : this.dishParent2;

    for (int i = dishParent.transform.childCount - 1; i >= 0; i--) {
      Transform child = dishParent.transform.GetChild(i);
      if (child.gameObject.activeSelf) {
        child.SetActive(false);
        return;
      }
    }
  }

  private void ClearTrash() {
    foreach (Transform child in this.trashParent) {
      child.SetActive(false);
    }
  }

  /// <summary>
  /// Only the last seat to stop eating gets past this check; earlier finishers return here and
  /// leave cleaning to it.
  /// </summary>
  public IEnumerator FinishEat(Customer customer, int dishCount) {
    foreach (TableSeat tableSeat in this.seats) {
      if (tableSeat.IsEating) {
        yield break;
      }
    }

    foreach (DishTrash trash in this._trashes) {
      yield return this.Clean(trash);
    }

    this.ClearProgress();
    this.ClearTrash();
    this.IsCleaning = false;

    // Seats still holding a customer with a target seat stay taken; the rest are released before
    // waiting customers are seated.
    foreach (TableSeat tableSeat in this.seats) {
      if (!tableSeat.IsCustomerOnTable()) {
        tableSeat.IsTaken = false;
      }
    }

    CustomerManager.Instance.WaitCustomerToTable();
  }

  /// <summary>
  /// Counts active trash piles, then activates one more pile named after that count plus one,
  /// cloning the template child "0" when no reused child is found. It initialises the pile with the
  /// dish config, its index and the template's sorting order. The loop body runs exactly once; with
  /// 2 active piles it handles pile 3.
  /// </summary>
  public void SetTrash(ItemConfig config) {
    Transform clone = this.trashParent.Find(0.ToString());
    int activeChildCount = 0;
    foreach (Transform child in this.trashParent) {
      if (child.gameObject.activeSelf) {
        activeChildCount++;
      }
    }

    Transform cloneTransform = null;

    for (int i = activeChildCount + 1; i < activeChildCount + 2; i++) {
      if (clone.transform.childCount > i) {
        cloneTransform = this.trashParent.Find(i.ToString());
      }

      if (cloneTransform == null) {
        cloneTransform = Util.Clone(clone.transform, this.trashParent, i);
      }

      cloneTransform.GetComponent<DishTrash>()
        .Init(config, i, clone.GetComponent<SpriteRenderer>().sortingOrder);
      cloneTransform.SetActive(true);
    }


    // The list is rebuilt from every active child, last to first, so it matches what is shown
    // after each addition.
    this._trashes.Clear();

    for (int i = this.trashParent.childCount - 1; i >= 0; i--) {
      Transform child = this.trashParent.GetChild(i);
      if (child.gameObject.activeSelf) {
        this._trashes.Add(child.GetComponent<DishTrash>());
      }
    }
  }
}
