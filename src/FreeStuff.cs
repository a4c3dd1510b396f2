/*
 * Wraps the free-offer catalogue. It persists one pending start key through CheatToolkit and
 * consumes that key on the next CheckOnStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeStuff : MonoBehaviourExt
{
    public FreeStuffInfo info;
    
    private static FreeStuff instance;

    public void Awake()
    {
        instance = this;
    }

    public static void CheckOnStart()
    {
        var key = CheatToolkit.GetInt("FreeStuff.currentKey", -1);
        // A stored value of -1 means no key is pending.
        if (key >= 0)
        {
            instance.info.TryToActivateKey(key);
            // The key is cleared and saved right after the activation attempt, so it is used once
            // whether or not activation succeeds.
            CheatToolkit.SetInt("FreeStuff.currentKey", -1);
            CheatToolkit.Save();
        }
    }
    
    public static bool IsCompleted(int offerId)
    {
        // Offer id 0 and ids missing from the catalogue count as completed.
        if (offerId == 0) return true;
        var item = GetItem(offerId);
        if (item != null) return item.IsCompleted();
        else return true;
    }

    public static FreeStuffInfo.Item GetItem(int offerId)
    {
        foreach (var item in instance.info.items)
        {
            if (item.id == offerId) return item;
        }
        
        return null;
    }

    public static FreeStuffInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static FreeStuffInfo.Item[] GetIncompletedItems()
    {
        var result = new List<FreeStuffInfo.Item>();
        var items = instance.info.items;
        foreach (var item in items)
        {
            // Only unfinished offers that are marked for the offers list are returned.
            if (item.IsCompleted() == false && item.showInOffersList == true)
            {
                result.Add(item);
            }
        }
        return result.ToArray();
    }

    public static void RegisterStartKey(int key)
    {
        CheatToolkit.SetInt("FreeStuff.currentKey", key);
        CheatToolkit.Save();
    }
}
