// The first scene, as the engine would load it: one GameObject for each root object whose
// Instance the game reads at start, the UI panels that UIManager holds, and the objects, children
// and list entries that the game's code reads from its scene, in their plainest form: no art, no
// layout, counts from what the code reads, a position only where the code's own value gives one.
// The engine stand-in gives every other unset scene reference a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kirurobo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scene
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// UIManager's panel fields, the component each panel carries and the group its saved
        /// position is kept under.
        /// </summary>
        private static readonly (string field, Type type, bool active, EM_UIGroup group)[] Panels =
        {
            ("MainPanel", typeof(MainPanel), true, EM_UIGroup.MainPanel),
            ("StartPanel", typeof(StartPanel), true, EM_UIGroup.StartPanel),
            ("TaskPanel", typeof(TaskPanel), false, EM_UIGroup.TaskPanel),
            ("DishPanel", typeof(DishPanel), false, EM_UIGroup.DishPanel),
            ("RestaurantPanel", typeof(RestaurantPanel), false, EM_UIGroup.RestaurantPanel),
            ("KitchenPanel", typeof(KitchenPanel), false, EM_UIGroup.KitchenPanel),
            ("FrontPanel", typeof(FrontPanel), false, EM_UIGroup.FrontPanel),
            ("EmployeePanel", typeof(EmployeePanel), false, EM_UIGroup.EmployeePanel),
            ("ThemePanel", typeof(ThemePanel), false, EM_UIGroup.ThemePanel),
            ("SettingPanel", typeof(SettingPanel), false, EM_UIGroup.SettingPanel),
            ("MusicPanel", typeof(MusicPanel), false, EM_UIGroup.MusicPanel),
            ("CatLuckPanel", typeof(CatLuckPanel), false, EM_UIGroup.CatLuckPanel),
            ("ADPanel", typeof(ADPanel1), false, EM_UIGroup.ADPanel),
            ("FishingPanel", typeof(FishingPanel), false, EM_UIGroup.FishingPanel),
            ("LittleGame21Point", typeof(LittleGamePanel), false, EM_UIGroup.LittleGame21Point),
            ("LittleGameBigPizza", typeof(PizzaGameManager), false, EM_UIGroup.LittleGameBigPizza),
            ("LittleGameTigerMines", typeof(TigerMinesweeperGameManager), false, EM_UIGroup.LittleGameTigerMines),
            ("LittleGameFruit", typeof(FruitPanel), false, EM_UIGroup.LittleGameFruit),
            ("LittleGameTetris", typeof(Tetris), false, EM_UIGroup.Tetris),
            ("LittleGamePoker", typeof(PokerGameManager), false, EM_UIGroup.LittlePoker),
            ("SheepMatchPanel", typeof(SheepMatchPanel), false, EM_UIGroup.SheepMatchPanel),
            ("ScrewPuzzlePanel", typeof(ScrewPuzzlePanel), false, EM_UIGroup.ScrewPuzzlePanel),
            ("confirmPanel", typeof(ConfirmPanel), false, EM_UIGroup.ConfirmPanel),
            ("getItemPanel", typeof(GetItemPanel), false, EM_UIGroup.GetItemPanel),
        };

        /// <summary>
        /// The back yard's mini-game objects; a click on one opens its panel.
        /// </summary>
        private static readonly Type[] ParkGames =
        {
            typeof(ParkFruit), typeof(ParkPizza), typeof(ParkPoker), typeof(Park21Point),
            typeof(ParkSheepMatch), typeof(ParkScrewPuzzle), typeof(ParkTetris), typeof(ParkTigerMines),
        };

        /// <summary>
        /// Creates the scene's objects inactive, joins the panels to UIManager and fills in the
        /// scene content, then activates the roots in the order the game's Awake calls read each
        /// other.
        /// </summary>
        public static void Load()
        {
            var camera = Root<Camera>("Main Camera");
            camera.gameObject.tag = "MainCamera";
            var crossFade = Root<CrossFadeMusic>("CrossFadeMusic");
            var roots = new Component[]
            {
                camera,
                Root<UniWindowController>("UniWindowController"),
                Root<SteamManager>("SteamManager"),
                Root<DataManager>("DataManager"),
                Root<MonoUtils>("MonoUtils"),
                Root<AudioManager>("AudioManager"),
                crossFade,
                Root<GameManager>("GameManager"),
                Root<CustomerManager>("CustomerManager"),
                Root<Map>("Map"),
                Root<PostMail>("PostMail"),
                Root<TipsManager>("TipsManager"),
                Root<UIManager>("UIManager"),
            };
            var uiManager = (UIManager)roots[roots.Length - 1];
            var canvas = Child(null, "Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            foreach (var (field, type, active, group) in Panels)
            {
                var panel = Child(canvas.transform, field, type);
                panel.SetActive(active);
                Set(panel.GetComponent(type), "uiGroup", group);
                Set(uiManager, field, panel);
            }
            Child(canvas.transform, "ScreenScalePanel", typeof(ScreenScalePanel));

            var world = new GameObject("World");
            world.SetActive(false);
            BuildRestaurant(roots.OfType<GameManager>().Single(), world.transform);
            BuildAudio(roots.OfType<AudioManager>().Single(), crossFade);
            BuildCustomers(roots.OfType<CustomerManager>().Single());
            BuildWorld(roots.OfType<Map>().Single(), camera, world.transform);
            BuildMainPanel(uiManager);
            BuildPanels(uiManager);
            BuildPuzzleGames(uiManager);
            BuildCardGames(uiManager);

            foreach (var root in roots)
            {
                root.gameObject.SetActive(true);
            }
            world.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>The content of the restaurant's panels (the shop, recipe book, employee, theme and music panels).</summary>
        static partial void BuildPanels(UIManager ui);

        /// <summary>The parts of the sheep match, screw puzzle, tetris and minesweeper panels.</summary>
        static partial void BuildPuzzleGames(UIManager ui);

        /// <summary>The parts of the pizza, poker, blackjack and fruit panels.</summary>
        static partial void BuildCardGames(UIManager ui);

        /// <summary>
        /// Eight tables of two seats (GameManager.GetAvailableSeats reads tables 0-7), each with
        /// the first dish and trash children that Table clones; two kitchen stations with their
        /// first dish; a place for each employee type; the placed decorations.
        /// </summary>
        private static void BuildRestaurant(GameManager game, Transform world)
        {
            var tables = new List<GameObject>();
            for (int t = 0; t < 8; t++)
            {
                var table = Child(world, "Table" + t, typeof(Table)).GetComponent<Table>();
                Child(Get<Transform>(table, "dishParent1"), "0", typeof(SpriteRenderer));
                Child(Get<Transform>(table, "dishParent2"), "0", typeof(SpriteRenderer));
                Child(Get<Transform>(table, "trashParent"), "0", typeof(SpriteRenderer), typeof(DishTrash));
                for (int s = 0; s < 2; s++)
                {
                    var seat = Child(table.transform, "Seat" + s, typeof(TableSeat)).GetComponent<TableSeat>();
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
                var operation = Child(world, "Operation" + o, typeof(Operation)).GetComponent<Operation>();
                Child(Get<Transform>(operation, "dishParent"), "0", typeof(SpriteRenderer));
                operations.Add(operation.gameObject);
            }
            Set(game, "tables", tables);
            Set(game, "operations", operations);
            foreach (EmployeeType type in Enum.GetValues(typeof(EmployeeType)))
            {
                game.employeParents[type] = Child(world, type + "Place");
            }
            // A placed item for each item type of the kitchen's and front yard's other items: its
            // name label and its sprite.
            foreach (ItemType type in ItemTypes(Classification.KitchenOther, Classification.FrontYard, Classification.FrontYardOther))
            {
                var placeable = Child(world, type.ToString(), typeof(SpriteRenderer), typeof(PlaceableItem));
                Set(placeable.GetComponent<PlaceableItem>(), "sprite", new List<SpriteRenderer> { placeable.GetComponent<SpriteRenderer>() });
                game.placeables[type] = placeable;
            }
        }

        /// <summary>An audio source with its (blank) clip for each sound; the BGM one is CrossFadeMusic's.</summary>
        private static void BuildAudio(AudioManager audio, CrossFadeMusic crossFade)
        {
            foreach (AudioType type in Enum.GetValues(typeof(AudioType)))
            {
                if (type == AudioType.BGM)
                {
                    audio.audioSources[type] = crossFade.audioSource;
                    continue;
                }
                var source = Child(audio.transform, type.ToString(), typeof(AudioSource)).GetComponent<AudioSource>();
                source.clip = Resources.Load<AudioClip>("Audio/" + type);
                audio.audioSources[type] = source;
            }
        }

        /// <summary>
        /// The customer prefab (its sprite below full size, as Customer.Big checks; the rich,
        /// boost and take-all ones are blank prefabs that get their script), the walk points and paths, and the nine park spots
        /// (CustomerManager.SetParkPlayPoses reads 0-8) with their jump points.
        /// </summary>
        private static void BuildCustomers(CustomerManager customers)
        {
            var customer = Root<Customer>("Customer"); // the prefab: inactive, cloned by the pool
            Get<SpriteRenderer>(customer, "spriteRenderer").transform.localScale = Vector3.one * 0.8f;
            Set(customers, "customerPrefab", customer.gameObject);
            customers.OutPoses = Points(customers.transform, 2, "Out");
            customers.OutParkPoses = Points(customers.transform, 8, "OutPark");
            customers.RichCustomerPaths = Points(customers.transform, 2, "RichPath");
            customers.BoostCustomerPaths = Points(customers.transform, 2, "BoostPath");
            customers.TakeAllCustomerPaths = Points(customers.transform, 2, "TakeAllPath");
            Set(customers, "parkPlayPoses", Points(customers.transform, 9, "Park"));
            Set(customers, "parkPlayJumpPoses", Points(customers.transform, 9, "ParkJump"));
            Set(customers, "parkPlayJumpOutPoses", Points(customers.transform, 9, "ParkJumpOut"));
        }

        /// <summary>
        /// The scene's clickable and skinned objects, the main panel's first money text and lock
        /// overlays, the settings' debug row and the two maps (the second at Map.map2Width).
        /// </summary>
        private static void BuildWorld(Map map, Camera camera, Transform world)
        {
            Child(world, "CashRegister", typeof(CashRegister));
            Child(world, "CounterBell", typeof(Animator), typeof(PickUpCounterBell));
            Set(Child(world, "ZhaoCaiMao", typeof(ZhaoCaiMao)).GetComponent<ZhaoCaiMao>(), "clickObjType", EM_ClickObjType.Zhaocaimao);
            Child(world, "ZhaoCaiMaoLuck", typeof(ZhaoCaiMaoLuck));
            Child(world, "Horn", typeof(Horn));
            Child(world, "Roof", typeof(SpriteRenderer), typeof(Roof));
            Child(world, "Grass", typeof(SpriteRenderer), typeof(Grass));
            Child(world, "Cloud", typeof(Animator), typeof(Cloud));
            Child(world, "ZhaoPai", typeof(SpriteRenderer), typeof(ZhaoPai));
            Child(world, "Frame", typeof(SpriteRenderer), typeof(Frame));
            var parkClouds = Child(world, "ParkCloudController", typeof(ParkCloudController));
            Set(parkClouds.GetComponent<ParkCloudController>(), "clouds", Enumerable.Range(0, 3)
                .Select(i => Child(parkClouds.transform, "ParkCloud" + i, typeof(SpriteRenderer), typeof(ParkCloud))).ToList());
            var littleGames = Get<GameObject>(map, "littleGames");
            foreach (Type park in ParkGames)
            {
                Child(littleGames.transform, park.Name, park);
            }

            Set(map, "mainCamera", camera);
            var map2 = Child(map.transform, "Map2");
            map2.transform.position = new Vector3(Get<float>(map, "map2Width"), 0, 0);
            Set(map, "maps", new[] { Child(map.transform, "Map1").transform, map2.transform });
        }

        /// <summary>
        /// The main panel's money label starts at "0" (MainPanel.UpdateMoney parses it) and its
        /// lock overlays are its lockButtons; the settings panel's debug buttons sit in a row.
        /// </summary>
        private static void BuildMainPanel(UIManager ui)
        {
            var main = ui.MainPanel.GetComponent<MainPanel>();
            Get<TextMeshProUGUI>(main, "moneyText").text = "0";
            Set(main, "lockButtons", new[] { "recipeLockBtn", "frontLockBtn", "themeLockBtn", "changeMap2LockBtn" }
                .Select(name => Get<Button>(main, name)).ToList());
            var settings = ui.SettingPanel.GetComponent<SettingPanel>();
            Get<Button>(settings, "testPxLeftButton").transform.SetParent(Child(settings.transform, "DebugRow").transform, false);
        }

        /// <summary>An inactive object with the component: a root until Load activates it, or a prefab.</summary>
        private static T Root<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>An object under the parent (none: a root) with the components.</summary>
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>The item types of the classifications' items, in ItemConfig's order.</summary>
        private static IEnumerable<ItemType> ItemTypes(params Classification[] classifications)
        {
            return ConfigLoader.GetConfigsList<ItemConfig>().Where(c => classifications.Contains((Classification)c.Type))
                .Select(c => (ItemType)c.ItemType).Distinct();
        }

        private static List<GameObject> Points(Transform parent, int count, string name)
        {
            return Enumerable.Range(0, count).Select(i => Child(parent, name + i)).ToList();
        }

        /// <summary>The value of a serialized field (of any access, declared on the type or a base).</summary>
        public static T Get<T>(object obj, string field)
        {
            return (T)Field(obj.GetType(), field).GetValue(obj);
        }

        /// <summary>Sets a serialized field, as the scene file's reference would.</summary>
        public static void Set(object obj, string field, object value)
        {
            Field(obj.GetType(), field).SetValue(obj, value);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, AnyInstance);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type?.Name, name);
        }
    }
}
