using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public static class RuntimeEditorUtils
    {
        /// <summary>
        /// The asset of that name from Resources; null when there is none.
        /// </summary>
        public static T GetAssetByName<T>(string name) where T : Object
        {
            return ResManager.Instance.Load<T>(name);
        }
    }
}
