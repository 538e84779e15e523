/*
 * Preview subclass whose Init and SpawnProduct overrides just call the base versions, adding no
 * behavior.
 */
namespace Obneren.ScrewPuzzle
{
    public class DummySkinPreview3D : SkinPreview3D
    {
        public override void Init()
        {
            base.Init();
        }

        public override void SpawnProduct(SkinStoreProductData data)
        {
            base.SpawnProduct(data);
        }
    }
}
