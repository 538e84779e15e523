using UnityEngine;

/// <summary>
/// An unlocked employee in the scene, shown with its configured animations. Every EffectConfig.Time
/// seconds it applies its star's effect through GameManager: a cook speeds up every station by
/// Attr1 percent, a waiter speeds up ordering and a cleaner cleaning at Attr2 random unlocked
/// tables by Attr1 percent (the tables of the previous round go back to normal first).
/// </summary>
public class Employee : MonoBehaviour
{
    [SerializeField] private Animator animator;

    public EmployeeInfo Info { get; private set; }

    private float _effectTimer;

    public void Init(EmployeeInfo info)
    {
        Info = info;
        animator.runtimeAnimatorController = ResManager.Instance.Load<RuntimeAnimatorController>(info.Config.Animator);
    }

    private void Update()
    {
        var effect = Info?.EffectConfig;
        if (effect == null)
        {
            return;
        }

        _effectTimer += Time.deltaTime;
        if (_effectTimer < effect.Time)
        {
            return;
        }

        _effectTimer = 0;
        switch ((EmployeeType)effect.EffType)
        {
            case EmployeeType.Cook:
                GameManager.Instance.SpeedUpCook(effect.Attr1);
                break;
            case EmployeeType.Waiter:
                GameManager.Instance.RestSpeedUpDish();
                GameManager.Instance.SpeedUpDish(effect.Attr1, effect.Attr2);
                break;
            case EmployeeType.Cleaner:
                GameManager.Instance.RestSpeedUpClean();
                GameManager.Instance.SpeedUpClean(effect.Attr1, effect.Attr2);
                break;
        }
    }
}
