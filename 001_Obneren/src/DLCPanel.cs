/*
 * Shows a panel whose close button hides it and whose go button plays the click sound and opens
 * the Steam store page for the DLC id from SteamManager. Both listeners are added once in Awake.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class DLCPanel : UIPanel
{
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Button goBtn;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Animator lockAnim;
    [SerializeField]
    private Animator openAnim;
    [SerializeField]
    private GameObject cat;
    [SerializeField]
    private GameObject text;
    
    private bool _isOpen;
    private UniTask _task;

    private void Awake()
    {
        closeBtn.onClick.AddListener(Hide);
        goBtn.onClick.AddListener(OnGoBtn);
    }

    private void OnGoBtn()
    {
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        Application.OpenURL($"steam://store/{SteamManager.DlcId}?utm_source=game&utm_medium=start");
    }
}
