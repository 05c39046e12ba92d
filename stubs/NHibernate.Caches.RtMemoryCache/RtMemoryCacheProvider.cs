// Stand-in for NHibernate.Caches.RtMemoryCache: an NHibernate cache provider whose regions live in
// System.Runtime.Caching.MemoryCache (sliding expiration from "expiration" / "cache.default_expiration", default 300 s).
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using NHibernate.Cache;

namespace NHibernate.Caches.RtMemoryCache
{
    public class RtMemoryCacheProvider : ICacheProvider
    {
        public ICache BuildCache(string regionName, IDictionary<string, string> properties)
        {
            return new RtMemoryCache(regionName ?? "nhibernate", properties);
        }

        public long NextTimestamp() => Timestamper.Next();

        public void Start(IDictionary<string, string> properties)
        {
        }

        public void Stop()
        {
        }
    }

    public class RtMemoryCache : CacheBase
    {
        private static readonly MemoryCache Store = MemoryCache.Default;
        private readonly string _prefix;
        private readonly TimeSpan _expiration;

        public RtMemoryCache(string regionName, IDictionary<string, string> properties)
        {
            RegionName = regionName;
            _prefix = "NH:" + regionName + ":";
            var seconds = 300;
            if (properties != null)
            {
                if (properties.TryGetValue("expiration", out var value) || properties.TryGetValue("cache.default_expiration", out value))
                    int.TryParse(value, out seconds);
            }
            _expiration = TimeSpan.FromSeconds(seconds);
        }

        public override string RegionName { get; }

        public override int Timeout => Timestamper.OneMs * 60000;

        private string Key(object key) => _prefix + key;

        public override object Get(object key) => key == null ? null : Store.Get(Key(key));

        public override void Put(object key, object value)
        {
            if (key == null || value == null) return;
            Store.Set(Key(key), value, new CacheItemPolicy { SlidingExpiration = _expiration });
        }

        public override void Remove(object key)
        {
            if (key != null) Store.Remove(Key(key));
        }

        public override void Clear()
        {
            foreach (var item in Store)
            {
                if (item.Key.StartsWith(_prefix, StringComparison.Ordinal))
                    Store.Remove(item.Key);
            }
        }

        public override void Destroy() => Clear();

        public override object Lock(object key) => null;

        public override void Unlock(object key, object lockValue)
        {
        }

        public override long NextTimestamp() => Timestamper.Next();
    }
}
