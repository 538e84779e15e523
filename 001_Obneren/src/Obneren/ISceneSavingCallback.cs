/*
 * Callback invoked through OnSceneSaving, for scene saving.
 */
using UnityEngine;

namespace Obneren
{
    public interface ISceneSavingCallback
    {
        public void OnSceneSaving();
    }
}
