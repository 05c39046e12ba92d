using System.Collections.Generic;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// A dictionary whose values can be reached by a primary key or by a secondary key.
    /// baseDictionary holds the values by primary key.
    /// </summary>
    public class MultiKeyDictionary<K, L, V>
    {
        internal readonly Dictionary<K, V> baseDictionary = new Dictionary<K, V>();
        internal readonly Dictionary<L, K> subDictionary = new Dictionary<L, K>();
        /// <summary>
        /// This reverse map lets Remove by primary key also drop the secondary key.
        /// </summary>
        internal readonly Dictionary<K, L> primaryToSubkeyMapping = new Dictionary<K, L>();

        /// <summary>
        /// If K and L are the same type, calls to the paired indexers, ContainsKey and TryGetValue
        /// become ambiguous.
        /// </summary>
        public V this[K primaryKey] => baseDictionary[primaryKey];

        public V this[L subKey] => baseDictionary[subDictionary[subKey]];

        public int Count => baseDictionary.Count;

        /// <summary>
        /// Each insert throws on a duplicate key, and the inserts made before the failing one are
        /// not undone.
        /// </summary>
        public void Add(K primaryKey, L subKey, V value)
        {
            baseDictionary.Add(primaryKey, value);
            subDictionary.Add(subKey, primaryKey);
            primaryToSubkeyMapping.Add(primaryKey, subKey);
        }

        public bool ContainsKey(K primaryKey) => baseDictionary.ContainsKey(primaryKey);

        public bool ContainsKey(L subKey) => subDictionary.ContainsKey(subKey);

        public bool TryGetValue(K primaryKey, out V value) => baseDictionary.TryGetValue(primaryKey, out value);

        public bool TryGetValue(L subKey, out V value)
        {
            value = default(V);
            return subDictionary.TryGetValue(subKey, out var primaryKey) && baseDictionary.TryGetValue(primaryKey, out value);
        }

        public void Remove(K primaryKey)
        {
            if (primaryToSubkeyMapping.TryGetValue(primaryKey, out var subKey))
            {
                subDictionary.Remove(subKey);
                primaryToSubkeyMapping.Remove(primaryKey);
            }
            // Removing an unknown key does nothing.
            baseDictionary.Remove(primaryKey);
        }

        /// <summary>
        /// Returns a copy, so changing the list does not affect the dictionary.
        /// </summary>
        public List<V> Values => new List<V>(baseDictionary.Values);
    }
}
