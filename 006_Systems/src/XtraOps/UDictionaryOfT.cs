/*
 * Keeps pairs in two parallel serialized lists and answers reads from a non-serialized dictionary
 * built from them on first use; the indexer writes to both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace XtraOps
{
    /// <summary>A dictionary that Unity can serialize: keys and values are kept in two lists, looked up through a cache.</summary>
    [Serializable]
    public class UDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();
        [NonSerialized] private Dictionary<TKey, TValue> cache;

        private Dictionary<TKey, TValue> Cache
        {
            get
            {
                // After deserialization the cache is null, so the first read rebuilds it.
                if (cache == null) RebuildCache_EDITOR();
                return cache;
            }
        }

        public TValue this[TKey _key]
        {
            // A missing key throws KeyNotFoundException, as Dictionary does.
            get => Cache[_key];
            set
            {
                // Linear search; an existing key is overwritten in place, not added again.
                int i = keys.IndexOf(_key);
                if (i < 0) { keys.Add(_key); values.Add(value); }
                else values[i] = value;
                Cache[_key] = value;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys => Cache.Keys;
        public bool ContainsKey(TKey _key) => Cache.ContainsKey(_key);
        public bool TryGetValue(TKey _key, out TValue _value) => Cache.TryGetValue(_key, out _value);

        /// <summary>Rebuilds the lookup from the serialized lists (after they were edited).</summary>
        public void RebuildCache_EDITOR()
        {
            cache = new Dictionary<TKey, TValue>();
            // Pairs stop at the shorter list; a repeated key keeps its later value: keys [a, b,
            // a], values [1, 2, 3] give a=3, b=2.
            for (int i = 0; i < keys.Count && i < values.Count; i++)
                cache[keys[i]] = values[i];
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Cache.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
