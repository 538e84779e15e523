using UnityEngine;

/// <summary>
/// An unlocked employee in the scene, shown with its configured animations.
/// </summary>
public class Employee : NormalQController
{
    [SerializeField] private Animator animator;

    public EmployeeInfo Info { get; private set; }

    public void Init(EmployeeInfo info)
    {
        Info = info;
        animator.runtimeAnimatorController = ResManager.Instance.Load<RuntimeAnimatorController>(info.Config.Animator);
    }
}
