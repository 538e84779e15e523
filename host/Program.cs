// The start: a console program doing the engine's part. It points the save folder, creates the
// first scene's root objects, runs the player loop for some seconds of game time and quits.
using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project host -- [game|combat|gif] [--seconds N] [--data DIR]
        /// The save folder is --data, else the GAME_DATA_DIR setting, else a folder under the home.
        /// </summary>
        public static int Main(string[] args)
        {
            string mode = "game";
            float seconds = 60f;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                {
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    Environment.SetEnvironmentVariable("GAME_DATA_DIR", args[++i]);
                }
                else
                {
                    mode = args[i];
                }
            }

            Debug.Log("Save folder: " + Application.persistentDataPath);
            switch (mode)
            {
                case "combat":
                    CombatExample.Run(seconds);
                    break;
                case "gif":
                    GifExample.Run(seconds);
                    break;
                case "game":
                    Scene.Load();
                    EngineLoop.Run(seconds);
                    break;
                default:
                    Console.Error.WriteLine("usage: [game|combat|gif] [--seconds N] [--data DIR]");
                    return 2;
            }

            if (!EngineLoop.HasQuit)
            {
                EngineLoop.Quit();
            }
            return 0;
        }
    }
}
