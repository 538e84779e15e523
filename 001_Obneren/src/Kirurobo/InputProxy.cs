/*
 * Static pass-throughs to Unity's legacy Input class, so callers read mouse and key state through
 * one place.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kirurobo
{
    public class InputProxy
    {
        /// <summary>
        /// Read again on each access, in screen pixels.
        /// </summary>
        public static Vector3 mousePosition { get => GetMousePosition(); }

        public static bool GetKeyUp(string key)
        {
            return Input.GetKeyUp(key);
        }

        private static Vector3 GetMousePosition()
        {
            Vector3 pos = Input.mousePosition;
            return pos;
        }

        /// <summary>
        /// Button 0 is left, 1 right and 2 middle. This is true every frame the button is held,
        /// while Down and Up are true only on the frame it changes.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return Input.GetMouseButton(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Input.GetMouseButtonDown(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Input.GetMouseButtonUp(button);
        }
    }

}
