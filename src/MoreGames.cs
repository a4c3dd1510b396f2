/*
 * Exposes the list of items from the assigned MoreGamesInfo through a static accessor.
 */
using UnityEngine;

public class MoreGames : MonoBehaviourExt
{
    public MoreGamesInfo info;
    
    private static MoreGames instance;

    public void Awake()
    {
        instance = this;
    }

    public static MoreGamesInfo.Item[] GetItems()
    {
        return instance.info.items;
    }
}
