using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestEnv;

namespace Game.Tests
{
    /// <summary>
    /// The first scene (Host.Scene) on GameArchitecture, for the restaurant's tests; errors the
    /// game logs are collected.
    /// </summary>
    public abstract class RestaurantScene : IDisposable
    {
        private readonly List<string> errors = new List<string>();

        protected static T M<T>() where T : class, IModel
        {
            return GameArchitecture.Interface.GetModel<T>();
        }

        protected static T Panel<T>(GameObject go) where T : Component
        {
            return go.GetComponent<T>();
        }

        /// <summary>Runs the listeners of the button held in the field, as the player's click does.</summary>
        protected static void Click(object obj, string button)
        {
            Get<Button>(obj, button).onClick.Invoke();
        }

        protected static void StartGame()
        {
            Click(Panel<StartPanel>(UIManager.Instance.StartPanel), "startButton");
        }

        protected static List<GameObject> Tables => Get<List<GameObject>>(GameManager.Instance, "tables");

        protected static List<GameObject> Stations => Get<List<GameObject>>(GameManager.Instance, "operations");

        protected static ObjectPool Customers => Get<ObjectPool>(CustomerManager.Instance, "_customerPool");

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                errors.Add(condition + "\n" + stackTrace);
            }
        }

        /// <summary>
        /// Boots the first scene. A first boot starts on an empty save folder; a second boot keeps
        /// the folder, as the next run of the program would. beforeStart may set a value
        /// before the first frame runs Start.
        /// </summary>
        protected void Boot(bool secondRun = false, Action beforeStart = null)
        {
            TestEnv.Reset(keepSaveFolder: secondRun);
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
            Host.Scene.Load();
            beforeStart?.Invoke();
            EngineLoop.Step();
        }

        /// <summary>No error was logged since the test began.</summary>
        protected void NoErrors()
        {
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }

        /// <summary>The scene's one object with the component.</summary>
        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Single();
        }
    }
}
