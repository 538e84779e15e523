// The first scene, as the engine would load it: one GameObject for each root object whose
// Instance the game reads at start, and the UI panels that UIManager holds. The engine stand-in
// gives every unset scene reference a blank placeholder; no scene content is made up here.
using System;
using System.Reflection;
using Kirurobo;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        /// <summary>
        /// UIManager's panel fields and the component each panel carries.
        /// </summary>
        private static readonly (string field, Type type, bool active)[] Panels =
        {
            ("MainPanel", typeof(MainPanel), true),
            ("StartPanel", typeof(StartPanel), true),
            ("TaskPanel", typeof(TaskPanel), false),
            ("DishPanel", typeof(DishPanel), false),
            ("RestaurantPanel", typeof(RestaurantPanel), false),
            ("KitchenPanel", typeof(KitchenPanel), false),
            ("FrontPanel", typeof(FrontPanel), false),
            ("EmployeePanel", typeof(EmployeePanel), false),
            ("ThemePanel", typeof(ThemePanel), false),
            ("SettingPanel", typeof(SettingPanel), false),
            ("MusicPanel", typeof(MusicPanel), false),
            ("CatLuckPanel", typeof(CatLuckPanel), false),
            ("ADPanel", typeof(ADPanel1), false),
            ("FishingPanel", typeof(FishingPanel), false),
            ("LittleGame21Point", typeof(LittleGamePanel), false),
            ("LittleGameBigPizza", typeof(PizzaGameManager), false),
            ("LittleGameTigerMines", typeof(TigerMinesweeperGameManager), false),
            ("LittleGameFruit", typeof(FruitPanel), false),
            ("LittleGameTetris", typeof(Tetris), false),
            ("LittleGamePoker", typeof(PokerGameManager), false),
            ("SheepMatchPanel", typeof(SheepMatchPanel), false),
            ("ScrewPuzzlePanel", typeof(ScrewPuzzlePanel), false),
            ("confirmPanel", typeof(ConfirmPanel), false),
            ("getItemPanel", typeof(GetItemPanel), false),
        };

        /// <summary>
        /// Creates the scene's objects inactive, joins the panels to UIManager, then activates the
        /// roots in the order the game's Awake calls read each other.
        /// </summary>
        public static void Load()
        {
            var camera = Root<Camera>("Main Camera");
            camera.gameObject.tag = "MainCamera";
            var roots = new Component[]
            {
                camera,
                Root<UniWindowController>("UniWindowController"),
                Root<SteamManager>("SteamManager"),
                Root<DataManager>("DataManager"),
                Root<MonoUtils>("MonoUtils"),
                Root<AudioManager>("AudioManager"),
                Root<CrossFadeMusic>("CrossFadeMusic"),
                Root<GameManager>("GameManager"),
                Root<CustomerManager>("CustomerManager"),
                Root<Map>("Map"),
                Root<PostMail>("PostMail"),
                Root<TipsManager>("TipsManager"),
                Root<UIManager>("UIManager"),
            };
            var uiManager = (UIManager)roots[roots.Length - 1];
            var canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            foreach (var (field, type, active) in Panels)
            {
                var panel = new GameObject(field);
                panel.SetActive(active);
                panel.transform.SetParent(canvas.transform, false);
                panel.AddComponent(type);
                typeof(UIManager).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(uiManager, panel);
            }

            foreach (var root in roots)
            {
                root.gameObject.SetActive(true);
            }
            canvas.SetActive(true);
        }

        private static T Root<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }
}
