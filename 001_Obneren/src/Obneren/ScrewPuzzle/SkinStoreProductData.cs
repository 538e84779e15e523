using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class SkinStoreProductData : ScriptableObject
    {
        [SerializeField] GameObject previewPrefab;
        [SerializeField] int tabId;
        [SerializeField] bool isDummy;

        public GameObject PreviewPrefab => previewPrefab;
        /// <summary>
        /// Index into the database's tabs.
        /// </summary>
        public int TabId => tabId;
        /// <summary>
        /// A placeholder entry, never unlocked.
        /// </summary>
        public bool IsDummy => isDummy;

        /// <summary>
        /// Nothing to prepare: the product is all serialized data.
        /// </summary>
        public void Init()
        {
        }
    }
}
