using System;
using UnityEngine;

// Fills a pool with its prefabs when the race asks for it, and empties it after the race
public class ObjectPoolFill : MonoBehaviour
{
    public enum FillType
    {
        Any,
        LanesCount4,
        LanesCount5,
        LanesCount6,
    }

    [Serializable]
    public class Item
    {
        public Component prefab;
        public int count = 1;
        public FillType fillType = FillType.Any;
    }

    public ObjectPool.PoolType poolType;
    public Item[] items;

    public void Awake()
    {
        GlobalEvents.OnFillPoolRequired.Register(this, OnFillPoolRequired);
        GlobalEvents.OnClearPoolRequired.Register(this, OnClearPoolRequired);
    }

    public void OnDestroy()
    {
        GlobalEvents.OnFillPoolRequired.Unregister(OnFillPoolRequired);
        GlobalEvents.OnClearPoolRequired.Unregister(OnClearPoolRequired);
    }

    private void OnFillPoolRequired(ObjectPool.PoolType type, FillType fillType)
    {
        if (type != poolType || items == null) return;

        var pool = ObjectPool.GetPool(poolType);
        foreach (var item in items)
        {
            if (item.prefab == null) continue;
            if (item.fillType == FillType.Any || item.fillType == fillType)
            {
                pool.Add(item.prefab, item.count);
            }
        }
    }

    private void OnClearPoolRequired()
    {
        ObjectPool.GetPool(poolType).Clear();
    }
}
