/*
 * Lists vinyl decals: id, share flag, cost, an inspector-assigned icon and a texture path.
 * GetTexture fetches the full texture by that path through the VinylInfo cache at call time.
 */
using UnityEngine;
using System;

public class VinylsInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        // VARIABLES
                
        public int id;
        
        public bool canShare;
		
        public Cost cost;
		
        [SerializeField] Texture2D icon;
		
        public string texturePath;
        
        // PUBLIC METHODS
        
        public Texture2D GetIcon()
        {
            return icon;
        }
		
		public Texture2D GetTexture()
		{
			return ME.Utilities.GetFromCache<Texture2D>(texturePath, ME.Utilities.CacheType.VinylInfo);
        }
    };
    
    // VARIABLES

    public Item[] items;
};
