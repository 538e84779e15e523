// Stand-in for UnityEngine.Animator (Unity engine API): keeps its parameters and the state last played;
// no animation clips run.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public int fullPathHash;
        /// <summary>Seconds of the state's clip; no clips exist here, so 0.</summary>
        public float length;
        public float normalizedTime;
        public float speed;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private int _stateHash;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>Name of the state last passed to Play (null before any).</summary>
        public string currentStateName { get; private set; }

        /// <summary>A stable id for a name (FNV-1a of its UTF-16 code units).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _bools.TryGetValue(id, out bool v) && v;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out int v) ? v : 0;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out float v) ? v : 0f;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => _triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);

        public void Play(string stateName)
        {
            // Unlike Unity, where Play takes effect on the next update, the state changes at once.
            currentStateName = stateName;
            _stateHash = StringToHash(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer is ignored, and normalizedTime stays 0 instead of advancing as in Unity;
            // fullPathHash equals the short hash, while Unity's includes the layer path.
            return new AnimatorStateInfo
            {
                shortNameHash = _stateHash,
                fullPathHash = _stateHash,
                length = 0f,
                normalizedTime = 0f,
                speed = speed,
            };
        }
    }
}
