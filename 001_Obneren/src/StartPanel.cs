/*
 * A start menu panel. Awake wires the buttons for start, settings, quit, Steam store pages and a
 * DLC popup. OnStartClick hides the menu, starts the fisherman, shows the task panel and enables
 * tip calculation.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;

public class StartPanel : UIPanel
{
    [SerializeField] Button startButton;
    [SerializeField] Button settingButton;
    [SerializeField] Button quitButton;
    [SerializeField] Button wishListButton;
    [SerializeField] Button dlcButton;
    [SerializeField] GameObject dlcPanel;
    [SerializeField] Button closeDlcBtn;
    [SerializeField] Button goDlcBtn;
    void Awake()
    {
        startButton.onClick.AddListener(OnStartClick);
        settingButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            UIManager.Instance.OpenPanelOutBack(UIManager.Instance.SettingPanel);
        });
        quitButton.onClick.AddListener(Application.Quit);
        wishListButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            Application.OpenURL($"steam://store/{SteamManager.WishID}?utm_source=game&utm_medium=start");
        });
        // The wishlist button appears only in the demo; the DLC button appears only in the full
        // game when the DLC is not installed.
        wishListButton.SetActive(GameManager.Instance.IsDemo);
        dlcButton.SetActive(!GameManager.Instance.IsDemo && !SteamManager.IsDlcInstalled());
        dlcButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            dlcPanel.SetActive(true);
        });
        // The popup starts hidden; dlcButton opens it and closeDlcBtn closes it.
        dlcPanel.SetActive(false);
        closeDlcBtn.onClick.AddListener(() =>
        {
            dlcPanel.SetActive(false);
        });
        goDlcBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
            Application.OpenURL($"steam://store/{SteamManager.DlcId}?utm_source=game&utm_medium=start");
        });
    }

    void OnStartClick()
    {
        AudioManager.Instance.PlayAudio(AudioType.GameStart);
        Hide();
        GameManager.Instance.fisherMan.GetComponent<FisherMan>().StartFishing();
        // Showing the task panel can undo itself: its OnEnable hides it again when there is no
        // current task.
        UIManager.Instance.TaskPanel.SetActive(true);
        this.GetModel<GameModel>().CanCalTip = true;
    }
}
