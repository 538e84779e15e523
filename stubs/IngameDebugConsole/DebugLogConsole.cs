// Stand-in for IngameDebugConsole's DebugLogConsole: console commands kept by name.
using System;
using System.Collections.Generic;

namespace IngameDebugConsole
{
    public static class DebugLogConsole
    {
        // A command added again under the same name replaces the earlier one.
        private static readonly Dictionary<string, ConsoleMethodInfo> Methods = new Dictionary<string, ConsoleMethodInfo>();

        private class ConsoleMethodInfo
        {
            public string Description;
            public Delegate Method;
        }

        public static void AddCommand(string command, string description, Action method)
        {
            Add(command, description, method);
        }

        public static void AddCommand<TResult>(string command, string description, Func<TResult> method)
        {
            Add(command, description, method);
        }

        private static void Add(string command, string description, Delegate method)
        {
            Methods[command] = new ConsoleMethodInfo { Description = description, Method = method };
        }
    }
}
