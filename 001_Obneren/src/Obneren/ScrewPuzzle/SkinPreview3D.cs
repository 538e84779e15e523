/*
 * Renders one store product into a RenderTexture for display. Init places this object at the
 * configured spawn position and routes the preview camera into a new texture sized to that camera,
 * so Texture stays null until Init runs; SpawnProduct then swaps which model is shown.
 */
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class SkinPreview3D : MonoBehaviour
    {
        [SerializeField] Camera previewCamera;
        [SerializeField] Transform prefabParent;
        [SerializeField] Vector3 spawnPosition;

        public GameObject Prefab { get; protected set; }
        public Transform PrefabParent => prefabParent;
        
        public RenderTexture Texture { get; protected set; }

        public virtual void Init()
        {
            transform.position = spawnPosition;

            Texture = new RenderTexture(previewCamera.scaledPixelWidth, previewCamera.scaledPixelHeight, 16);
            previewCamera.targetTexture = Texture;
        }

        public virtual void SpawnProduct(SkinStoreProductData data)
        {
            // Only one preview instance exists at a time, so the previous one is destroyed before
            // the next is created.
            if (Prefab != null) Destroy(Prefab);

            Prefab = Instantiate(data.PreviewPrefab);
            Prefab.transform.SetParent(prefabParent);
            Prefab.transform.localPosition = Vector3.zero;
            Prefab.transform.localRotation = Quaternion.identity;
            Prefab.transform.localScale = Vector3.one;
        }
    }
}
