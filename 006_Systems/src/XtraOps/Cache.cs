using System;
using System.Collections.Generic;

namespace XtraOps
{
    /// <summary>Remembers results by key (compared by the given comparer); computes missing ones with the given function.</summary>
    public class Cache<TKey, TValue>
    {
        /// <summary>
        /// Runs only on a miss in Get; Store and TryGet never call it.
        /// </summary>
        readonly Func<TKey, TValue> compute;
        readonly Dictionary<TKey, TValue> entries;

        public Cache(Func<TKey, TValue> _compute, IEqualityComparer<TKey> comparer = null)
        {
            compute = _compute;
            // A null comparer falls back to the key type's default equality.
            entries = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
        }

        /// <summary>The remembered result for the key, if any.</summary>
        public bool TryGet(TKey _key, out TValue _value) => entries.TryGetValue(_key, out _value);

        /// <summary>
        /// Overwrites any earlier result for the key, so a later Get returns this value without
        /// computing.
        /// </summary>
        public void Store(TKey _key, TValue _value) => entries[_key] = _value;

        /// <summary>The remembered result, or the computed one (then remembered).</summary>
        public TValue Get(TKey _key)
        {
            // The result is stored even when it is null or default, so compute runs at most once
            // per key until Clear. If compute throws, nothing is stored.
            if (!entries.TryGetValue(_key, out TValue value)) entries[_key] = value = compute(_key);
            return value;
        }

        public void Clear() => entries.Clear();
    }
}
