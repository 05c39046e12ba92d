using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// The server's in-process cache (MemoryCache.Default). Entries are kept per region
    /// (CACHEREGION_*): the region is part of the key, so the same key may stand in two regions.
    /// </summary>
    public static class CacheHelper
    {
        private static readonly MemoryCache Cache = MemoryCache.Default;

        private static string RegionKey(string key, string region)
        {
            return region + "|" + key;
        }

        public static bool Exists(string key, string region)
        {
            return Cache.Contains(RegionKey(key, region));
        }

        public static object Get(string key, string region)
        {
            return Cache.Get(RegionKey(key, region));
        }

        /// <summary>
        /// The entry as T; default(T) when it is missing or of another type.
        /// </summary>
        public static T Get<T>(string key, string region)
        {
            var value = Cache.Get(RegionKey(key, region));
            return value is T typed ? typed : default(T);
        }

        /// <summary>
        /// Adds or replaces the entry; the policy gives its expiration and change monitors. A
        /// null value removes the entry, since the cache holds no nulls.
        /// </summary>
        public static void Set(string key, object value, CacheItemPolicy policy, string region)
        {
            if (value == null)
            {
                Remove(key, region);
                return;
            }
            Cache.Set(RegionKey(key, region), value, policy ?? new CacheItemPolicy());
        }

        public static void Remove(string key, string region)
        {
            Cache.Remove(RegionKey(key, region));
        }

        /// <summary>
        /// The values of all entries of the region.
        /// </summary>
        public static List<object> GetAllEntriesForDomain(string region)
        {
            var prefix = region + "|";
            return Cache.Where(e => e.Key.StartsWith(prefix, System.StringComparison.Ordinal)).Select(e => e.Value).ToList();
        }
    }
}
