/*
 * Gives this cloud the animator controller cloud{id} for the theme in use, loading it at start and
 * again whenever UsingThemeId changes, until the object is destroyed.
 */
using QFramework;
using UnityEngine;

public class Cloud : NormalQController
{
    // Start is called before the first frame update
    void Start()
    {
        this.GetModel<ThemeModel>().UsingThemeId.RegisterWithInitValue(id =>
        {
            GetComponent<Animator>().runtimeAnimatorController = 
                ResManager.Instance.Load<RuntimeAnimatorController>($"Icon/场景/云/cloud{id}");
        }).UnRegisterWhenGameObjectDestroyed(gameObject);
    }
}
