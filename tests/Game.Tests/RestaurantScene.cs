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
    /// The first scene (Host.Scene) on GameArchitecture with the restaurant content the blank
    /// placeholders leave out, for the restaurant's tests; errors the game logs are collected.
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
        /// the folder, as the next run of the program would. beforeStart may add scene objects
        /// before the first frame runs Start.
        /// </summary>
        protected void Boot(bool secondRun = false, Action beforeStart = null)
        {
            TestEnv.Reset(keepSaveFolder: secondRun);
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
            Host.Scene.Load();
            BuildRestaurant();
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

        protected static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        private static List<GameObject> Points(int count, string name)
        {
            return Enumerable.Range(0, count).Select(i => new GameObject(name + i)).ToList();
        }

        /// <summary>
        /// The scene content the blank placeholders leave out: eight tables of two seats
        /// (GameManager.GetAvailableSeats reads tables 0-7), two kitchen stations, an audio source
        /// for each sound (the BGM one shared with CrossFadeMusic), a place for each employee, a
        /// customer prefab (its sprite below full size, as Customer.Big checks), the walk points,
        /// the nine park spots, the money label's "0", the settings' debug row and the two maps.
        /// </summary>
        private static void BuildRestaurant()
        {
            var tables = new List<GameObject>();
            for (int t = 0; t < 8; t++)
            {
                var table = TestEnv.Create<Table>("Table" + t);
                Child(Get<Transform>(table, "dishParent1"), "0", typeof(SpriteRenderer));
                Child(Get<Transform>(table, "dishParent2"), "0", typeof(SpriteRenderer));
                Child(Get<Transform>(table, "trashParent"), "0", typeof(SpriteRenderer), typeof(DishTrash));
                for (int s = 0; s < 2; s++)
                {
                    var seat = Child(table.transform, "Seat" + s).AddComponent<TableSeat>();
                    seat.seatIndex = s;
                    seat.Table = table;
                    seat.Customer = null;
                    table.seats.Add(seat);
                }
                tables.Add(table.gameObject);
            }
            var operations = new List<GameObject>();
            for (int o = 0; o < 2; o++)
            {
                var operation = TestEnv.Create<Operation>("Operation" + o);
                Child(Get<Transform>(operation, "dishParent"), "0", typeof(SpriteRenderer));
                operations.Add(operation.gameObject);
            }
            Set(GameManager.Instance, "tables", tables);
            Set(GameManager.Instance, "operations", operations);
            foreach (EmployeeType type in Enum.GetValues(typeof(EmployeeType)))
            {
                GameManager.Instance.employeParents[type] = new GameObject(type + "Place");
            }

            var sources = AudioManager.Instance.audioSources;
            foreach (AudioType type in Enum.GetValues(typeof(AudioType)))
            {
                sources[type] = type == AudioType.BGM
                    ? CrossFadeMusic.Instance.audioSource
                    : Child(AudioManager.Instance.transform, type.ToString(), typeof(AudioSource)).GetComponent<AudioSource>();
            }
            sources[AudioType.ButtonClick].loop = true; // a blank clip has no length: only a looping source is seen playing
            sources[AudioType.ButtonClick].clip = ResManager.Instance.Load<AudioClip>("Audio/ButtonClick");

            var customers = CustomerManager.Instance;
            var prefab = new GameObject("Customer");
            prefab.SetActive(false);
            Get<SpriteRenderer>(prefab.AddComponent<Customer>(), "spriteRenderer").transform.localScale = Vector3.one * 0.8f;
            Set(customers, "customerPrefab", prefab);
            customers.OutPoses = Points(2, "Out");
            customers.OutParkPoses = Points(8, "OutPark");
            customers.BoostCustomerPaths = Points(2, "BoostPath");
            Set(customers, "parkPlayPoses", Points(9, "Park"));
            Set(customers, "parkPlayJumpPoses", Points(9, "ParkJump"));
            Set(customers, "parkPlayJumpOutPoses", Points(9, "ParkJumpOut"));

            Get<TMPro.TextMeshProUGUI>(Panel<MainPanel>(UIManager.Instance.MainPanel), "moneyText").text = "0";
            var settings = Panel<SettingPanel>(UIManager.Instance.SettingPanel);
            Get<Button>(settings, "testPxLeftButton").transform.SetParent(new GameObject("DebugRow").transform);
            var map2 = new GameObject("Map2");
            map2.transform.position = new Vector3(25.96f, 0, 0);
            Set(Map.Instance, "maps", new[] { new GameObject("Map1").transform, map2.transform });
        }
    }
}
