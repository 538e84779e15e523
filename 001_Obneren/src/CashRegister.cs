/*
 * Builds up tips on a timer and pays them out: while CanCalTip holds, each 60 seconds of play
 * calls the model's GetTip, the label follows Tip from the start, and the button passes tipParent
 * to GameManager, then calls TakeTip.
 */
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CashRegister : NormalQController
{
    [SerializeField] private TextMeshProUGUI tipText;
    [SerializeField] private Button tipBtn;
    [SerializeField] private GameObject tipParent;
    private float _timer;
    private GameModel _gameModel;

    private void Start()
    {
        _gameModel = this.GetModel<GameModel>();
        _gameModel.Tip.RegisterWithInitValue(UpdateTipText).UnRegisterWhenGameObjectDestroyed(gameObject);
        tipBtn.onClick.AddListener(() =>
        {
            GameManager.Instance.GetTipsMoney(tipParent);
            _gameModel.TakeTip();
        });
    }

    private void Update()
    {
        if(!_gameModel.CanCalTip) return;
        _timer += Time.deltaTime;
        // The timer resets to 0 instead of subtracting 60, so any overshoot from a long frame is
        // dropped; it holds while CanCalTip is false.
        if (_timer >= 60)
        {
            _timer = 0;
            _gameModel.GetTip();
        }
    }

    private void UpdateTipText(int tip)
    {
        tipText.text = tip.ToString();
    }
}
