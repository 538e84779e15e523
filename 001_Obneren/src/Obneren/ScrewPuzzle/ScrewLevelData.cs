using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// One level as stored in Resources/ScrewLevels/Levels.json. Holes are board positions [x, y];
    /// screws and planks refer to holes by their index in holes.
    /// </summary>
    public class ScrewLevelData
    {
        public string name;
        /// <summary>
        /// Board holes, active from the start.
        /// </summary>
        public float[][] holes;
        /// <summary>
        /// Holes that stay inactive until the AddExtraHole power-up opens them, one per use.
        /// </summary>
        public float[][] extraHoles;
        /// <summary>
        /// Indices of the holes that hold a screw at the start.
        /// </summary>
        public int[] screws;
        public List<ScrewPlankData> planks;
    }

    public class ScrewPlankData
    {
        /// <summary>
        /// A PlankType value.
        /// </summary>
        public int type;
        /// <summary>
        /// The plank's own holes: it stays up while a screw sits in any of them.
        /// </summary>
        public int[] holes;
        /// <summary>
        /// Holes the plank lies over: no screw may enter them, and a screw in them can't be taken
        /// out, while the plank is up.
        /// </summary>
        public int[] covers;
    }

    /// <summary>
    /// The levels of the screw puzzle, read from a JSON TextAsset: {"levels":[{...},...]}.
    /// </summary>
    public class ScrewLevelDatabase
    {
        public List<ScrewLevelData> levels;

        public List<ScrewLevelData> Levels => levels;

        public static ScrewLevelDatabase Load(string path)
        {
            TextAsset textAsset = ResManager.Instance.Load<TextAsset>(path);
            string json = textAsset != null ? textAsset.text : null;
            if (string.IsNullOrWhiteSpace(json))
            {
                Debug.LogError("[Screw Puzzle]: level database " + path + " can't be found!");
                return new ScrewLevelDatabase { levels = new List<ScrewLevelData>() };
            }

            return JsonMapper.ToObject<ScrewLevelDatabase>(json);
        }

        public int GetRandomLevelInd()
        {
            return Random.Range(0, levels.Count);
        }

        public ScrewLevelData GetLevel(int index)
        {
            return levels[index];
        }
    }
}
