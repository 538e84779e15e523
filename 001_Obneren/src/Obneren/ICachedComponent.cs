/*
 * Pairs Cache and Apply calls for one Unity Component type T.
 */
using UnityEngine;

namespace Obneren
{
    public interface ICachedComponent<T> where T : Component
    {
        public void Apply(T component);
        public void Cache(T component);
    }
}
