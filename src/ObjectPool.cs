using System;
using System.Collections.Generic;
using UnityEngine;

// Pools of inactive instances, one pool per type, looked up with GetPool
public class ObjectPool : MonoBehaviour
{
    public enum PoolType
    {
        VFX,
        Police,
        HeavyTraffic,
        Traffic,
        Trampolines,
        Props,
        Effects,
        Boosts,
        FinishLines,
        RoadBlocks,
    }

    private class Item
    {
        public string key;
        public Component source;
        public GameObject instance;
        public bool busy;
    }

    public PoolType type;

    private readonly List<Item> items = new List<Item>();

    private static readonly Dictionary<PoolType, ObjectPool> pools = new Dictionary<PoolType, ObjectPool>();

    public static ObjectPool GetPool(PoolType type)
    {
        ObjectPool pool;
        if (pools.TryGetValue(type, out pool) && pool != null) return pool;

        pool = null;
        foreach (var scenePool in FindObjectsOfType<ObjectPool>())
        {
            if (scenePool.type == type)
            {
                pool = scenePool;
                break;
            }
        }
        if (pool == null)
        {
            pool = new GameObject("ObjectPool." + type).AddComponent<ObjectPool>();
            pool.type = type;
        }
        pools[type] = pool;
        return pool;
    }

    // Makes count inactive copies of proto; instances are matched to prefabs by name
    public void Add<T>(T proto, int count, Action<T> init = null) where T : Component
    {
        if (proto == null) return;
        for (int i = 0; i < count; ++i)
        {
            var obj = UnityEngine.Object.Instantiate(proto);
            obj.name = proto.name;
            obj.transform.parent = transform;
            if (init != null) init(obj);
            obj.gameObject.SetActive(false);
            items.Add(new Item { key = proto.name, source = proto, instance = obj.gameObject });
        }
    }

    // A free instance of prefab; when there is none, a new one if create is set, else null.
    // Without create the instance stays inactive: the caller places it and then activates it (RoadBlockSpawner)
    public T Instantiate<T>(T prefab, bool create) where T : Component
    {
        if (prefab == null) return null;
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            if (!item.busy && item.key == prefab.name && item.instance != null)
            {
                var component = item.instance.GetComponent<T>();
                if (component == null) continue;
                item.busy = true;
                if (create) item.instance.SetActive(true);
                return component;
            }
        }
        if (!create) return null;

        var obj = UnityEngine.Object.Instantiate(prefab);
        obj.name = prefab.name;
        obj.transform.parent = transform;
        var created = new Item { key = prefab.name, source = prefab, instance = obj.gameObject };
        items.Add(created);
        Take(created);
        return obj;
    }

    // A random free instance that has a T, or null
    public T InstantiateRandom<T>() where T : Component
    {
        var free = new List<KeyValuePair<Item, T>>();
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            if (item.busy || item.instance == null) continue;
            var component = item.instance.GetComponent<T>();
            if (component != null) free.Add(new KeyValuePair<Item, T>(item, component));
        }
        if (free.Count == 0) return null;

        var chosen = free[UnityEngine.Random.Range(0, free.Count)];
        Take(chosen.Key);
        return chosen.Value;
    }

    // The prototype the pool was filled from (or one of its instances) that has a T
    public T GetSourceItem<T>() where T : Component
    {
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            var component = item.source != null ? item.source.GetComponent<T>() : null;
            if (component == null && item.instance != null) component = item.instance.GetComponent<T>();
            if (component != null) return component;
        }
        return null;
    }

    // Returns an instance to the pool; false when it does not belong to this pool
    public bool Destroy(object obj)
    {
        GameObject go = null;
        var component = obj as Component;
        if (component != null) go = component.gameObject;
        else go = obj as GameObject;
        if (go == null) return false;

        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            if (item.instance != go) continue;
            if (item.busy)
            {
                item.busy = false;
                go.SetActive(false);
                go.transform.parent = transform;
            }
            return true;
        }
        return false;
    }

    public void Clear()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].instance != null) UnityEngine.Object.Destroy(items[i].instance);
        }
        items.Clear();
    }

    private static void Take(Item item)
    {
        item.busy = true;
        item.instance.SetActive(true);
    }
}
