using DG.Tweening;
using Kirurobo;
using QFramework;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds the UI panels. A popup opens with an OutBack scale tween and can close the other popups;
/// the main and task panels are not popups and stay. It also applies the window settings of
/// GameModel (WindowPos is the window's height above the screen bottom) and switches the canvas
/// between overlay and camera space.
/// </summary>
public class UIManager : NormalQController
{
    public static UIManager Instance { get; private set; }

    [SerializeField] private Canvas canvas;
    [SerializeField] private GameObject confirmPanel;
    [SerializeField] private GameObject getItemPanel;
    [SerializeField] private float openDuration = 0.3f;

    public GameObject MainPanel;
    public GameObject TaskPanel;
    public GameObject StartPanel;
    public GameObject DishPanel;
    public GameObject RestaurantPanel;
    public GameObject KitchenPanel;
    public GameObject FrontPanel;
    public GameObject EmployeePanel;
    public GameObject ThemePanel;
    public GameObject SettingPanel;
    public GameObject MusicPanel;
    public GameObject CatLuckPanel;
    public GameObject ADPanel;
    public GameObject FishingPanel;
    public GameObject LittleGame21Point;
    public GameObject LittleGameBigPizza;
    public GameObject LittleGameTigerMines;
    public GameObject LittleGameFruit;
    public GameObject LittleGameTetris;
    public GameObject LittleGamePoker;
    public GameObject SheepMatchPanel;
    public GameObject ScrewPuzzlePanel;

    /// <summary>
    /// The mailbox's panel may open once the start menu is gone.
    /// </summary>
    public bool IsCanOpen
    {
        get { return !StartPanel.activeSelf; }
    }

    private GameObject[] Popups
    {
        get
        {
            return new[]
            {
                DishPanel, RestaurantPanel, KitchenPanel, FrontPanel, EmployeePanel, ThemePanel, SettingPanel,
                MusicPanel, CatLuckPanel, ADPanel, FishingPanel, LittleGame21Point, LittleGameBigPizza,
                LittleGameTigerMines, LittleGameFruit, LittleGameTetris, LittleGamePoker, SheepMatchPanel,
                ScrewPuzzlePanel, confirmPanel, getItemPanel
            };
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        var model = GetModel<GameModel>();
        model.WindowPos.RegisterWithInitValue(SetWinPos).UnRegisterWhenGameObjectDestroyed(gameObject);
        model.IsTopmost.RegisterWithInitValue(isTopmost => UniWindowController.current.isTopmost = isTopmost)
            .UnRegisterWhenGameObjectDestroyed(gameObject);
        // MonitorToFit counts from 0 and SetFitToMonitor from 1.
        model.MonitorToFit.RegisterWithInitValue(monitor => GameManager.Instance.SetFitToMonitor(monitor + 1))
            .UnRegisterWhenGameObjectDestroyed(gameObject);
    }

    public void OpenPanelOutBack(GameObject panel, bool closeOthers = false)
    {
        if (closeOthers)
        {
            ClosePopups(panel);
        }

        panel.SetActive(true);
        panel.transform.SetAsLastSibling();
        panel.transform.localScale = Vector3.zero;
        panel.transform.DOScale(1f, openDuration).SetEase(Ease.OutBack);
    }

    public void OpenConfirmPanel(string text, UnityAction onConfirm)
    {
        OpenPanelOutBack(confirmPanel);
        confirmPanel.GetComponent<ConfirmPanel>().Init(text, onConfirm, null);
    }

    public void OpenGetItemPanel(ItemConfig config)
    {
        OpenPanelOutBack(getItemPanel);
        getItemPanel.GetComponent<GetItemPanel>().Init(config);
    }

    public void CloseAllUIWithOutAD()
    {
        ClosePopups(ADPanel);
    }

    /// <summary>
    /// Back to the bare scene: every popup closes.
    /// </summary>
    public void InitUI()
    {
        ClosePopups(null);
    }

    public void SetWinPos(int pos)
    {
        UniWindowController.current.windowPosition = new Vector2(UniWindowController.current.windowPosition.x, pos);
    }

    /// <summary>
    /// The canvas is drawn by the main camera, so a second camera's scene can show under it.
    /// </summary>
    public void SetCanvasScreenSpace()
    {
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
    }

    public void SetCanvasOverlay()
    {
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
    }

    private void ClosePopups(GameObject keep)
    {
        foreach (var popup in Popups)
        {
            if (popup != keep)
            {
                popup.SetActive(false);
            }
        }
    }
}
