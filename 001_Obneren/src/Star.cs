/*
 * Shows starNum stars by hiding every child, then activating the children named "0" to starNum - 1
 * and cloning the template for any that are missing.
 */
using UnityEngine;


public class Star : MonoBehaviour
{
    [SerializeField] GameObject starTemplate;
    public void Init(int starNum)
    {
        foreach (Transform childTransform in transform)
        {
            childTransform.gameObject.SetActive(false);
        }
        for (int i = 0; i < starNum; i++)
        {
            Transform checkTf = transform.Find(i.ToString());
            if (checkTf == null)
            {
                checkTf = Util.Clone(starTemplate.transform, transform, i);
            }
            checkTf.gameObject.SetActive(true);
        }
    }
}
