// Stand-in for UniWindowController (Kirurobo): the desktop window as plain held values, and the drag handle's end-of-drag callback.
using System;
using UnityEngine;

namespace Kirurobo
{
    /// <summary>
    /// There is no desktop window to move: position, size and the fit/topmost settings are only
    /// kept, and one monitor is reported.
    /// </summary>
    public class UniWindowController : MonoBehaviour
    {
        public static UniWindowController current { get; private set; }

        public int monitorToFit { get; set; }

        public bool shouldFitMonitor { get; set; }

        public bool isTopmost { get; set; }

        public Vector2 windowPosition { get; set; }

        public Vector2 windowSize { get; set; }

        private void Awake()
        {
            current = this;
        }

        public static int GetMonitorCount()
        {
            return 1;
        }
    }

    /// <summary>
    /// The handle the window is dragged by; EndDragCallback is called when a drag ends.
    /// </summary>
    public class UniWindowMoveHandle : MonoBehaviour
    {
        public Action EndDragCallback;
    }
}
