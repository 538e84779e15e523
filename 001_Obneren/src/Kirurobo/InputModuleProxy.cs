/*
 * Empty subclass of StandaloneInputModule that changes none of its behaviour.
 */
using UnityEngine.EventSystems;

namespace Kirurobo
{
    public class InputModuleProxy : StandaloneInputModule
    {

    }

}
