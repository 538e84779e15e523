using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// Hands out the object's component of type T. With no scene, the object may not hold one
        /// yet; then it is added, so the controller exists on the object as it would in the scene.
        /// </summary>
        public static void CacheComponent<T>(this GameObject gameObject, out T component) where T : Component
        {
            component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
        }
    }
}
