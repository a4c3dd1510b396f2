using System.Collections.Generic;
using UnityEngine;

namespace Extensions
{
    // A value that stays valid for a while
    public class CacheItem<T>
    {
        public const float DEFAULT_LIFETIME = 300f;

        public readonly T value;
        private readonly float expireTime;

        public CacheItem(T value, float lifetime = DEFAULT_LIFETIME)
        {
            this.value = value;
            expireTime = Time.realtimeSinceStartup + lifetime;
        }

        public bool IsValid()
        {
            return Time.realtimeSinceStartup < expireTime;
        }
    }

    public class Cache<TKey, TValue>
    {
        private readonly Dictionary<TKey, CacheItem<TValue>> items = new Dictionary<TKey, CacheItem<TValue>>();

        public bool HasValidKey(TKey key)
        {
            CacheItem<TValue> item;
            return items.TryGetValue(key, out item) && item.IsValid();
        }

        public TValue GetValue(TKey key)
        {
            CacheItem<TValue> item;
            return items.TryGetValue(key, out item) && item.IsValid() ? item.value : default(TValue);
        }

        public void AddValue(TKey key, CacheItem<TValue> item)
        {
            items[key] = item;
        }

        public void ResetByKey(TKey key)
        {
            items.Remove(key);
        }
    }
}
