/*
 * Holds a pool of bot profiles, each with a localized name and an avatar fetched by path from the
 * bots-avatar cache. GetRandomItem picks one at random.
 */
using UnityEngine;
using System;

public class BotsInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        // VARIABLES

        public string avatarPath;
        public string username;
		
        // PUBLIC METHODS
		
        public string GetName()
        {
            return Localization.Localize(username);
        }
        
        public Texture2D GetAvatarSmall()
        {
            return ME.Utilities.GetFromCache<Texture2D>(avatarPath, ME.Utilities.CacheType.BotsAvatars);
        }
    };
    
    // VARIABLES

    public Item[] items;
    
    // PUBLIC METHODS
    
	public Item GetRandomItem()
	{
		// The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
		// come up. An empty array throws.
		return items[UnityEngine.Random.Range(0, items.Length)];
	}
};
