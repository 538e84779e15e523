using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    public class SkinStoreProductData : ScriptableObject
    {
    }
}
