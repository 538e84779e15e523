using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Gives each test a fresh engine loop, an empty save folder and a new game architecture, as a
    /// new run of the program would; and the ways a test reaches into the scene's objects.
    /// </summary>
    public static class TestEnv
    {
        /// <summary>
        /// Starts afresh; keepSaveFolder keeps the save folder, as the next run of the program would.
        /// </summary>
        public static void Reset(bool keepSaveFolder = false)
        {
            EngineLoop.Reset();
            Input.ResetInputAxes();
            if (!keepSaveFolder)
            {
                string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            }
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

        /// <summary>
        /// The value of an instance field (of any access, declared on the object's type or a base).
        /// </summary>
        public static T Get<T>(object obj, string field)
        {
            return Host.Scene.Get<T>(obj, field);
        }

        /// <summary>
        /// Sets an instance field, as the scene's serialized reference would.
        /// </summary>
        public static void Set(object obj, string field, object value)
        {
            Host.Scene.Set(obj, field, value);
        }

        /// <summary>
        /// A left click on the target, as the event system delivers the player's.
        /// </summary>
        public static void Click(IPointerClickHandler target)
        {
            target.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }
    }
}
