using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Gives each test a fresh engine loop, an empty save folder and a new game architecture, as a
    /// new run of the program would.
    /// </summary>
    public static class TestEnv
    {
        public static void Reset()
        {
            EngineLoop.Reset();
            Input.ResetInputAxes();
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            ClearStatics(typeof(QFramework.Architecture<GameArchitecture>));
            ClearStatics(typeof(LocalizationManager));
        }

        /// <summary>
        /// Forgets the static instances a type keeps of itself, so the next use makes a new one.
        /// </summary>
        public static void ClearStatics(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsInitOnly && !field.IsLiteral && !field.FieldType.IsValueType)
                {
                    field.SetValue(null, null);
                }
            }
        }

        /// <summary>
        /// Creates a GameObject with the component, as the scene would hold it.
        /// </summary>
        public static T Create<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
