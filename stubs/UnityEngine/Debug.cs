// Stand-in for UnityEngine.Debug (Unity engine API): log lines to the console, and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false in this stub, unlike Unity, where it is true in the Editor and in
            // development builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message), "");
        }

        public static void Log(object message, Object context)
        {
            // The context object is ignored here, while Unity uses it to link the console entry to
            // that object.
            Write(LogType.Log, Text(message), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message), "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message), "");
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, Text(message), "");
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null)
            {
                return;
            }
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string text, string stackTrace)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                string line = "[" + type + "] " + text;
                if (stackTrace.Length > 0)
                {
                    line += Environment.NewLine + stackTrace;
                }
                Console.Error.WriteLine(line);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
