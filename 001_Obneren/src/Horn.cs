/*
 * Opens the music panel through UIManager when the linked button is clicked; the listener is added
 * once in Awake.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

public class Horn : MonoBehaviour
{
    [SerializeField] private Button btn;

    private void Awake()
    {
        btn.onClick.AddListener(On_ClickDown);
    }

    private void On_ClickDown()
    {
        UIManager.Instance.OpenPanelOutBack(UIManager.Instance.MusicPanel);
    }
}
