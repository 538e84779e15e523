// The content of the restaurant's panels that their code reads: the templates it clones with the
// children it finds by name (an item's stars among them), the list entries it indexes and the
// sprites it picks by index. Plainest form: counts from what the code reads and from the config
// tables where the code counts their rows.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scene
    {
        /// <summary>Star rows of the upgrade pages: an item or employee tops out at five stars.</summary>
        private const int StarRows = 5;

        static partial void BuildPanels(UIManager ui)
        {
            var restaurant = ui.RestaurantPanel.GetComponent<RestaurantPanel>();
            BuildItemPanel(restaurant, typeof(NormalItem));
            Template(restaurant, "otherTemplate", "otherGrid", typeof(NormalItem));
            // A toggle for each table (GameManager's eight) and each table's seats; the seat
            // toggles' sibling order is their slot.
            Set(restaurant, "tableToggles", Toggles(restaurant.transform, "TableToggles", 8));
            Set(restaurant, "otherToggles", Toggles(restaurant.transform, "SeatToggles", 8));

            var kitchen = ui.KitchenPanel.GetComponent<KitchenPanel>();
            BuildItemPanel(kitchen, typeof(NormalItem));
            Template(kitchen, "otherTemplate", "otherGrid", typeof(NormalItem));
            Set(kitchen, "potToggles", Toggles(kitchen.transform, "PotToggles", 2)); // the two stations
            Set(kitchen, "otherToggles", TypeToggles(kitchen.transform, "OtherToggles", Classification.KitchenOther));

            var front = ui.FrontPanel.GetComponent<FrontPanel>();
            BuildItemPanel(front, typeof(NormalItem));
            Template(front, "otherTemplate", "otherGrid", typeof(NormalItem));
            Template(front, "downTemplate", "downGrid", typeof(NormalItem));
            Set(front, "otherToggles", TypeToggles(front.transform, "OtherToggles", Classification.FrontYard));
            Set(front, "downToggles", TypeToggles(front.transform, "DownToggles", Classification.FrontYardOther));

            // A hidden dish counts three unlocks (tables, kitchen, front), one progress row each.
            var dish = ui.DishPanel.GetComponent<DishPanel>();
            BuildItemPanel(dish, typeof(Item));
            Template(dish, "themeNormalItemTemplate", "themeNormalGrid", typeof(Item));
            Set(dish, "progressList", Children<HideDishProgress>(dish.transform, "HideDishProgress", 3));

            var employee = ui.EmployeePanel.GetComponent<EmployeePanel>();
            Template(employee, "employeeTemplate", "employeeGrid", typeof(EmployeeShow));
            Set(employee, "upgradeEmployee", Card(employee.transform, "UpgradeEmployee", typeof(EmployeeShow)).GetComponent<EmployeeShow>());
            BuildUpgradePage(employee, Get<Button>(employee, "upgradeBtn"));

            // Four progress rows (dishes, tables, kitchen, front) and the four effect types.
            var theme = ui.ThemePanel.GetComponent<ThemePanel>();
            Set(theme, "themeTemplate", Child(Get<GameObject>(theme, "themeGrid").transform, "Template", typeof(Theme)));
            Set(theme, "progressList", Children<ThemeProgress>(theme.transform, "ThemeProgress", 4));
            Set(theme, "effects", Children<ThemeEffect>(theme.transform, "ThemeEffect", Enum.GetValues(typeof(ThemeEffect.EffectType)).Length));

            // Row 0 is the template of the track rows; a disc for each of the 21 tracks and the
            // DLC's 6 (AudioManager's counts).
            var music = ui.MusicPanel.GetComponent<MusicPanel>();
            var row = Child(Get<Transform>(music, "content"), "0", typeof(Button), typeof(MusicItem)).GetComponent<MusicItem>();
            row.txt = Child(row.transform, "txt", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Set(music, "lstDiscs", Enumerable.Range(1, 21).Select(i => Resources.Load<Sprite>("Disc/" + i)).ToList());
            Set(music, "lstDiscsDlc", Enumerable.Range(22, 6).Select(i => Resources.Load<Sprite>("Disc/" + i)).ToList());
            // The three play modes are one choice.
            var modes = Child(music.transform, "PlayModes", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (string mode in new[] { "btnRandomOrder", "btnList", "btnLoopOne" })
            {
                Get<Toggle>(music, mode).group = modes;
            }
        }

        /// <summary>
        /// ItemPanelBase's theme tabs (the template, then the all-items tab), its item template
        /// and the upgrade page.
        /// </summary>
        private static void BuildItemPanel(ItemPanelBase panel, Type item)
        {
            var tabs = Get<GameObject>(panel, "toggleParent").AddComponent<ToggleGroup>();
            Set(panel, "toggleTemplate", Tab(tabs, "Template", true));
            Set(panel, "toggle", Tab(tabs, "All", false));
            Template(panel, "itemTemplate", "itemGrid", item);
            Set(panel, "upgradeItem", Card(panel.transform, "UpgradeItem", typeof(Item)).GetComponent<Item>());
            BuildUpgradePage(panel, Get<Button>(panel, "upgradeBtn"));
        }

        /// <summary>The upgrade button's max-level text and a name and effect text for each star.</summary>
        private static void BuildUpgradePage(Component panel, Button upgrade)
        {
            Child(upgrade.transform, "txtMax");
            Set(panel, "levelNames", Children<TextMeshProUGUI>(panel.transform, "LevelName", StarRows));
            Set(panel, "levelDescribes", Children<TextMeshProUGUI>(panel.transform, "LevelDescribe", StarRows));
        }

        /// <summary>A theme tab in the tabs' group: its label pair, and the lock that covers a locked theme's tab.</summary>
        private static Toggle Tab(ToggleGroup group, string name, bool locked)
        {
            var tab = Child(group.transform, name, typeof(Toggle));
            tab.GetComponent<Toggle>().group = group;
            Child(Child(tab.transform, "bg").transform, "Label", typeof(TextMeshProUGUI));
            Child(Child(tab.transform, "checkBg").transform, "Label", typeof(TextMeshProUGUI));
            if (locked)
            {
                Child(tab.transform, "Lock", typeof(Button));
            }
            return tab.GetComponent<Toggle>();
        }

        /// <summary>The card template that the panel clones into the grid.</summary>
        private static void Template(Component panel, string field, string grid, Type card)
        {
            Set(panel, field, Card(Get<GameObject>(panel, grid).transform, "Template", card));
        }

        /// <summary>An item or employee card with its star row and the star that row clones.</summary>
        private static GameObject Card(Transform parent, string name, Type type)
        {
            var card = Child(parent, name, type);
            var star = Child(card.transform, "Star", typeof(Star)).GetComponent<Star>();
            Set(star, "starTemplate", Child(star.transform, "StarTemplate"));
            Set(card.GetComponent(type), "star", star);
            return card;
        }

        /// <summary>A group of toggles, one on at a time.</summary>
        private static List<Toggle> Toggles(Transform panel, string name, int count)
        {
            var group = Child(panel, name, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            var toggles = Children<Toggle>(group.transform, "", count);
            toggles.ForEach(toggle => toggle.group = group);
            return toggles;
        }

        /// <summary>A toggle for each item type of the classification, in the config's order.</summary>
        private static List<ItemTypeToggle> TypeToggles(Transform panel, string name, Classification classification)
        {
            var group = Child(panel, name, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            return ItemTypes(classification).Select(type =>
            {
                var toggle = Child(group.transform, type.ToString(), typeof(Toggle), typeof(ItemTypeToggle)).GetComponent<ItemTypeToggle>();
                toggle.GetComponent<Toggle>().group = group;
                Set(toggle, "itemType", type);
                return toggle;
            }).ToList();
        }

        private static List<T> Children<T>(Transform parent, string name, int count) where T : Component
        {
            return Enumerable.Range(0, count).Select(i => Child(parent, name + i, typeof(T)).GetComponent<T>()).ToList();
        }
    }
}
