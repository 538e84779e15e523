/*
 * Named object pool that pre-creates objects, hands out pooled ones, and can return all at once,
 * optionally resetting parents.
 */
using UnityEngine;

namespace Obneren
{
    public interface IPool
    {
        public string Name { get; }

        public void Init();

        public GameObject GetPooledObject();
        public void CreatePoolObjects(int count);
        public void ReturnToPoolEverything(bool resetParent = false);

        public void Clear();
    }
}
