using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// "A.B.SkillConfig" -> "SkillConfig"
    /// </summary>
    public static string RemoveNameSpece(string typeName)
    {
        int index = typeName.LastIndexOf('.');
        return index < 0 ? typeName : typeName.Substring(index + 1);
    }

    /// <summary>
    /// Shows or hides the GameObject holding the component.
    /// </summary>
    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }
}
