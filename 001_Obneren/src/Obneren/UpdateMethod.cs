/*
 * Picks which Unity loop, Update, FixedUpdate or LateUpdate, runs the work.
 */
using UnityEngine;

namespace Obneren
{
    public enum UpdateMethod
    {
        Update,
        FixedUpdate,
        LateUpdate
    }
}
