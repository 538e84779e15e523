/*
 * Checks that every JSON table under Resources/Configs loads through ConfigLoader with exactly its
 * rows. It also checks that a table with a repeated ID is reported and refused on every request,
 * and that LocalizationManager returns and rewrites text in the chosen language. Call reaches
 * ConfigLoader's public static generic methods by reflection, so a table whose type is known only
 * at run time can be loaded. CaptureLog points Console output at a StringWriter because assertions
 * read the logged text. Its finally restores the streams even when an assertion throws inside the
 * action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shipped tables, ConfigLoader's error path, and LocalizationManager.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>
        /// Tables are read from the test output folder. RepeatedIdIsReportedAndTableNotServed
        /// writes its temporary file here as well.
        /// </summary>
        static string ConfigDir => Path.Combine(AppContext.BaseDirectory, "Resources", "Configs");

        static object Call(string method, Type config, params object[] args)
        {
            // Picks the first method with the given name and argument count. When arguments are
            // given, its first parameter type must equal the first argument's exact run-time type,
            // so a base type will not match. First throws if nothing matches.
            var m = typeof(ConfigLoader).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length
                            && (args.Length == 0 || x.GetParameters()[0].ParameterType == args[0].GetType()));
            // The method is closed over the config type and invoked with a null target because it
            // is static.
            return m.MakeGenericMethod(config).Invoke(null, args);
        }

        /// <summary>
        /// Runs action with Console output captured (Debug.Log* print there) and returns the text.
        /// </summary>
        static string CaptureLog(Action action)
        {
            var oldOut = Console.Out;
            var oldErr = Console.Error;
            // One writer takes both streams, so error and normal output stay in the order they
            // were written.
            var writer = new StringWriter();
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
            }
            return writer.ToString();
        }

        [Fact]
        public void EveryShippedTableLoadsWithAllItsIds()
        {
            var files = Directory.GetFiles(ConfigDir, "*.json");
            Assert.NotEmpty(files);
            string log = CaptureLog(() =>
            {
                foreach (var file in files)
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    // The file name must be a type name in ConfigLoader's assembly, for example
                    // ThemeConfig.json for ThemeConfig, and that type must derive from Config.
                    Type type = typeof(ConfigLoader).Assembly.GetType(name);
                    Assert.True(type != null && typeof(Config).IsAssignableFrom(type), "no config class " + name);

                    var table = (IDictionary)Call("GetConfigs", type);
                    Assert.True(table != null, "not served: " + name);
                    // The IDs are read straight from the file's info array. The loaded table must
                    // have the same count and contain each of them, so a dropped row or a
                    // duplicate fails the test.
                    var rows = JsonMapper.ToObject(File.ReadAllText(file))["info"];
                    var ids = Enumerable.Range(0, rows.Count).Select(i => (int)rows[i]["ID"]).ToList();
                    Assert.Equal(ids.Count, table.Count);
                    Assert.All(ids, id => Assert.True(table.Contains(id), name + " lacks " + id));
                }
            });
            // The loader's error text must not appear in anything logged while the shipped tables
            // load.
            Assert.DoesNotContain("配置表", log);

            // IDs the code names.
            foreach (int id in new[] { 1, 4, 5, 6, 31, 32, 33, 41, 42, 50, 51, 52, 53, 54, 55, 61, 100, 101, 199, 200,
                         201, 202, 203, 204, 300, 301, 302, 303, 351, 401,
                         (int)ConstConfig.EnumID.SheepPlusScore, (int)ConstConfig.EnumID.ScrewPlusScore })
            {
                // Each ID listed here must exist in ConstConfig. The EnumID members are cast to
                // their int values.
                Assert.NotNull(ConfigLoader.GetConfig<ConstConfig>(id));
            }
            Assert.NotNull(ConfigLoader.GetConfig<ItemConfig>(4252));
            Assert.NotNull(ConfigLoader.GetConfig<ThemeConfig>(1));
            Assert.NotNull(ConfigLoader.GetConfig<ThemeConfig>(2));
            // At least one theme must be marked IsDlc.
            Assert.Contains(ConfigLoader.GetConfigsList<ThemeConfig>(), x => x.IsDlc);
        }

        [Fact]
        public void RepeatedIdIsReportedAndTableNotServed()
        {
            // A GUID in the name makes the path new, so no table already cached under it can be
            // returned.
            string name = "RepeatedId_" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(ConfigDir, name + ".json");
            // ID 1 is in rows 0 and 2. ID 2 is read before the duplicate, yet it must still come
            // back null.
            File.WriteAllText(file, "{\"info\":[{\"ID\":1,\"Value\":1},{\"ID\":2,\"Value\":2},{\"ID\":1,\"Value\":3}]}");
            try
            {
                string path = ConfigPath.GetPath(name);
                ConstConfig first = null;
                ConstConfig second = null;
                string log = CaptureLog(() =>
                {
                    first = ConfigLoader.GetConfig<ConstConfig>(path, 2);
                    second = ConfigLoader.GetConfig<ConstConfig>(path, 2);
                });
                // The loader's message for the duplicate must be in the captured log.
                Assert.Contains("ID：1重复", log);
                Assert.Null(first);
                // The partly read table must not be served from the cache either.
                Assert.Null(second);
                Assert.Null(ConfigLoader.GetConfigs<ConstConfig>(path));
            }
            finally
            {
                // Deleting in finally matters because EveryShippedTableLoadsWithAllItsIds loads
                // every *.json in this folder. A leftover file would fail that test.
                File.Delete(file);
            }
        }

        [Fact]
        public void LocalizationGivesTextInChosenLanguage()
        {
            TestEnv.Reset();
            var manager = LocalizationManager.Instance;
            int changes = 0;
            // Counts OnChangeLanguage calls. Both ChangeLanguage calls below fire it, including
            // the first one to English, giving 2.
            manager.OnChangeLanguage.Register(() => changes++);
            var label = new GameObject("label").AddComponent<TextMeshProUGUI>();

            manager.ChangeLanguage(SystemLanguage.English);
            Assert.Equal("Score: ", manager.Get(8001));
            // Get returns the raw template but writes the formatted text, with "5" filled in, into
            // the label.
            Assert.Equal("{0} min", manager.Get(57, label, null, "5"));
            Assert.Equal("5 min", label.text);

            manager.ChangeLanguage(SystemLanguage.ChineseSimplified);
            Assert.Equal(SystemLanguage.ChineseSimplified, manager.GetLanguage());
            Assert.Equal("分数：", manager.Get(8001));
            // The label given earlier is written again in the new language.
            Assert.Equal("5分钟", label.text);
            Assert.Equal(2, changes);
            // The text index and the language map both ways: ChineseSimplified is index 0, and
            // index 2 is English.
            Assert.Equal(0, LocalizationUtility.GetLanguageTextIndex(SystemLanguage.ChineseSimplified));
            Assert.Equal(SystemLanguage.English, LocalizationUtility.GetSystemLanguageByIndex(2));
        }

        [Fact]
        public void TextsReadAsWhereTheCodeShowsThem()
        {
            // The reset keeps a language chosen in another test from carrying over.
            TestEnv.Reset();
            var manager = LocalizationManager.Instance;
            manager.ChangeLanguage(SystemLanguage.English);
            Assert.EndsWith("you win", manager.Get(8013)); // blackjack win
            Assert.EndsWith("you lose", manager.Get(8022)); // blackjack loss
            Assert.Equal("Call", manager.Get(8260)); // poker AI call
            Assert.Equal("Select", manager.Get(7025)); // dish not on the board
            Assert.DoesNotContain("+", manager.Get(7003)); // ThemeEffect appends "+N"
        }
    }
}
