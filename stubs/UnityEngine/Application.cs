// Stand-in for UnityEngine.Application (Unity engine API): desktop player facts, data folder, Quit, OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug log line (tests and the host listen here).</summary>
        public static event LogCallback logMessageReceived;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>GAME_DATA_DIR when set (read each time), else ~/.local/share/Obneren; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    dir = Path.Combine(home, ".local", "share", "Obneren");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Asks EngineLoop to quit at the end of the current frame (then EngineLoop.HasQuit is true).</summary>
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
