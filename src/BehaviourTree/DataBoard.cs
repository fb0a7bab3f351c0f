/*
 * Shared blackboard for a tree. It holds a clock that UpdateTime advances; typed stores for
 * objects, ints, floats, bools and Vector3s; and a random source. Every Set first removes the key
 * from all stores, so a key lives in at most one store and a TryGet of another type misses it. It
 * implements IRandomSource so random nodes can shuffle with the board itself.
 */
using Utility.Random;
using System.Collections.Generic;
using UnityEngine;

namespace Utility.BehaviourTree
{
    //每个树根所拥有的DataBoard，实现信息的传递
    public class DataBoard : IRandomSource
    {
        public float Time { get; private set; }
        public float DeltaTime { get; private set; }
        public int Updates { get; private set; }

        /// <summary>
        /// Updates counts calls even when dt is 0. For example, UpdateTime(0.5f) twice from zero
        /// gives Time 1, DeltaTime 0.5 and Updates 2.
        /// </summary>
        public void UpdateTime(float dt)
        {
            DeltaTime = dt;
            Time += dt;
            Updates++;
        }

        /// <summary>
        /// rnd is not recreated here.
        /// </summary>
        public void Clear()
        {
            Time = 0f;
            DeltaTime = 0f;
            Updates = 0;
            objDict.Clear();
            intDict.Clear();
            floatDict.Clear();
            boolDict.Clear();
            vec3Dict.Clear();
        }

        private SystemRandom rnd = new SystemRandom();
        private Dictionary<string, object> objDict = new Dictionary<string, object>();
        private Dictionary<string, int> intDict = new Dictionary<string, int>();
        private Dictionary<string, float> floatDict = new Dictionary<string, float>();
        private Dictionary<string, bool> boolDict = new Dictionary<string, bool>();
        private Dictionary<string, Vector3> vec3Dict = new Dictionary<string, Vector3>();

        public IEnumerable<KeyValuePair<string, object>> ObjectKVPairs => objDict;
        public IEnumerable<KeyValuePair<string, int>> IntKVPairs => intDict;
        public IEnumerable<KeyValuePair<string, float>> FloatKVPairs => floatDict;
        public IEnumerable<KeyValuePair<string, bool>> BoolKVPairs => boolDict;
        public IEnumerable<KeyValuePair<string, Vector3>> Vec3KVPairs => vec3Dict;

        public void Remove(string key)
        {
            objDict.Remove(key);
            intDict.Remove(key);
            floatDict.Remove(key);
            boolDict.Remove(key);
            vec3Dict.Remove(key);
        }

        //object
        public bool TryGet<T>(string key, out T value) where T : class
        {
            value = default;
            if (objDict.TryGetValue(key, out var result))
            {
                // A stored object of another type makes this cast throw InvalidCastException
                // instead of returning false.
                value = (T)result;
                return true;
            }
            return false;
        }

        public void Set<T>(string key, T value) where T : class
        {
            // For example, Set("hp", 5) followed by Set("hp", 5f) leaves only the float, and
            // TryGet("hp", out int v) then returns false.
            Remove(key);
            objDict[key] = value;
        }

        //int
        public bool TryGet(string key, out int value)
        {
            return intDict.TryGetValue(key, out value);
        }

        public void Set(string key, int value)
        {
            Remove(key);
            intDict[key] = value;
        }

        //float
        public bool TryGet(string key, out float value)
        {
            return floatDict.TryGetValue(key, out value);
        }

        public void Set(string key, float value)
        {
            Remove(key);
            floatDict[key] = value;
        }
        //bool
        public bool TryGet(string key, out bool value)
        {
            return boolDict.TryGetValue(key, out value);
        }

        public void Set(string key, bool value)
        {
            Remove(key);
            boolDict[key] = value;
        }

        //vector3
        public bool TryGet(string key, out Vector3 value)
        {
            return vec3Dict.TryGetValue(key, out value);
        }

        public void Set(string key, Vector3 value)
        {
            Remove(key);
            vec3Dict[key] = value;
        }

        public double Sample()
        {
            // Calls Sample through IRandomSource on the internal SystemRandom.
            return ((IRandomSource)rnd).Sample();
        }
    }
}
