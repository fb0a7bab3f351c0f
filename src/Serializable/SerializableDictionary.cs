/*
 * A Dictionary that Unity can serialize. It copies its entries into an array of key and value
 * pairs before saving and rebuilds itself from that array after loading. The non-generic
 * subclasses fix common key and value types so they can be declared as serialized fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Utility.Serializable
{
    [System.Serializable]
    public class StringIntDict : SerializableDictionary<string, int> { }

    [System.Serializable]
    public class StringFloatDict : SerializableDictionary<string, float> { }

    [System.Serializable]
    public class StringBoolDict : SerializableDictionary<string, bool> { }

    [System.Serializable]
    public class StringStringDict : SerializableDictionary<string, string> { }

    [System.Serializable]
    public class StringVec2Dict : SerializableDictionary<string, Vector2> { }

    [System.Serializable]
    public class StringVec2IntDict : SerializableDictionary<string, Vector2Int> { }

    [System.Serializable]
    public class StringVec3Dict : SerializableDictionary<string, Vector3> { }

    [System.Serializable]
    public class StringVec3IntDict : SerializableDictionary<string, Vector3Int> { }

    [System.Serializable]
    public class StringPlayableDict : SerializableDictionary<string, PlayableAsset> { }
}

namespace Utility.Serializable
{
    [System.Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [System.Serializable]
        public struct KVPair
        {
            public TKey key;
            public TValue value;
        }

        [SerializeField]
        private KVPair[] kvPairs = default;

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Entries present before loading are dropped, so the dictionary matches the saved
            // pairs exactly.
            this.Clear();
            if (kvPairs != null)
            {
                for (int i = 0; kvPairs != null && i < kvPairs.Length; i++)
                {
                    var pair = kvPairs[i];
                    // A key repeated in the array keeps its first value, because Add would throw
                    // on the duplicate.
                    if (!ContainsKey(pair.key))
                    {
                        this.Add(pair.key, pair.value);
                    }
                }
            }
            // The array is only a transfer format; it is released here and rebuilt from the
            // dictionary on each save.
            kvPairs = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Sized to Count so each entry fills one slot, in enumeration order.
            this.kvPairs = new KVPair[this.Count];
            int i = 0;
            foreach (var pair in this)
            {
                this.kvPairs[i] = new KVPair()
                {
                    key = pair.Key,
                    value = pair.Value
                };
                i++;
            }
        }
    }
}
