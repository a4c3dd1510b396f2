/*
 * Holds the upgrade catalogue and finds upgrades by id, returning null when no upgrade matches.
 */
using UnityEngine;

public class Upgrades : MonoBehaviourExt
{
    public UpgradesInfo info;
    
    private static Upgrades instance;

    public void Awake()
    {
        instance = this;
    }

    public static UpgradesInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static UpgradesInfo.Item GetUpgrade(int upgradeId)
    {
        foreach (var item in instance.info.items)
        {
            if (item.id == upgradeId) return item;
        }

        return null;
    }
}
