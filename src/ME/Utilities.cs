global using Utilities = ME.Utilities;

using System.Collections.Generic;
using UnityEngine;

namespace ME
{
    // Cache over Resources.Load, kept by kind so a kind can be dropped at once
    public static class Utilities
    {
        public enum CacheType
        {
            MapInfo,
            LoaderInfo,
            BlockInfo,
            BotsAvatars,
            CarInfo,
            CharacterInfo,
            ShopInfo,
            UserAvatar,
            VinylInfo,
            Materials,
        }

        private static readonly Dictionary<CacheType, Dictionary<string, Object>> cache = new Dictionary<CacheType, Dictionary<string, Object>>();
        private static readonly Dictionary<string, int> keyValues = new Dictionary<string, int>();

        public static T GetFromCache<T>(string path, CacheType type) where T : Object
        {
            if (string.IsNullOrEmpty(path)) return null;

            Dictionary<string, Object> items;
            if (!cache.TryGetValue(type, out items))
            {
                items = new Dictionary<string, Object>();
                cache.Add(type, items);
            }

            Object item;
            if (items.TryGetValue(path, out item) && item != null)
            {
                var cached = item as T;
                if (cached != null) return cached;
            }

            var loaded = Resources.Load<T>(path);
            if (loaded != null) items[path] = loaded;
            return loaded;
        }

        public static T[] GetFromCache<T>(string[] paths, CacheType type) where T : Object
        {
            if (paths == null) return new T[0];
            var result = new T[paths.Length];
            for (int i = 0; i < paths.Length; ++i)
            {
                result[i] = GetFromCache<T>(paths[i], type);
            }
            return result;
        }

        public static void ClearCache(CacheType type)
        {
            cache.Remove(type);
        }

        public static void ResetCacheAll()
        {
            cache.Clear();
            keyValues.Clear();
        }

        public static void CacheKeyValue(string key, int value)
        {
            keyValues[key] = value;
        }

        public static bool CacheKeyValue(string key, out int value)
        {
            return keyValues.TryGetValue(key, out value);
        }
    }
}

public static class UtilitiesExtensions
{
    // The materials at these resource paths, cached
    public static Material[] GetFromCache(this string[] materialsPaths)
    {
        return ME.Utilities.GetFromCache<Material>(materialsPaths, ME.Utilities.CacheType.Materials);
    }
}
