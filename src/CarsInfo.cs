/*
 * Describes each car as serialized data: price, unlock rules, stat values, localized texts and
 * asset paths. It also holds the stat maxima and the materials that show a car's textures.
 * Textures and the garage view are fetched by path through the CarInfo cache. The outer ClearCache
 * calls each non-current car's ClearCache, which passes only the cache type, not a path.
 * SetDiffuse and SetAO push one texture to every listed material.
 */
using UnityEngine;
using System;

public class CarsInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        public int id;
        
        public Cost cost;
        public int unlockCostGold;
        public bool hideInList;
        public int needLevel;
        public TaskDialog dialogOnBuy;
        
        public SoundsManager.SoundEffectOnce engineSounds;

        public int nitro;

        public int offroad;

        public int points;

        public int speedVisual;

        public int speed;

        public int weight;

        [SerializeField] string _history;
        /// <summary>
        /// Localized on each read; the serialized field holds the localization key.
        /// </summary>
        public string history
        {
            get{ return Localization.Localize(_history); }
        }
        
        public bool HasHistory()
        {
            // Whitespace-only history counts as no history, because the text is trimmed before the
            // empty check.
            return !string.IsNullOrEmpty(_history.Trim());
        }

        [SerializeField] string _caption;
        public string caption
        {
            get{ return Localization.Localize(_caption); }
        }
            
        [SerializeField] string _fullCaption;
        public string fullCaption
        {
            get{ return Localization.Localize(_fullCaption); }
        }

        public ComboInfo[] combos;

        public string brandIconPath;

        public string carShopLogoPath;

        public string diffusePath;

        public string aoPath;

        public string carViewPath;

        public int defaultColorId;
        public int defaultVinylId;
        public WheelsInfo.Item defaultWheel;

        public bool supportedWheels = true;
        public bool supportedColors = true;
        public bool supportedVinyls = true;
        public bool supportedNeons = true;
        public int bonusLifes = 1;
        public int bonusFuelRespawnTime = 20;
        public int bonusFuelMax = 1;
        public int acceleration = 10;
        public float airControlsMultiplier = 0.8f;
        public int freeRidePointsFrom = 100;
        public int freeRidePointsTo = 1000;
        
        // PUBLIC METHODS

        public bool ContainsCombo(ComboInfo comboInfo)
        {
            // Linear scan comparing with ==; returns on the first match.
            foreach (var combo in combos)
                if (combo == comboInfo)
                    return true;
            return false;
        }

        public void ClearCache()
        {
            Release();
        }
        
        public void Release()
        {
            // Passes only the CarInfo cache type, with no path, so the call is not limited to this
            // car's assets.
            ME.Utilities.ClearCache(ME.Utilities.CacheType.CarInfo);
        }

        public CarViewGarage GetCarView()
        {
            return ME.Utilities.GetFromCache<CarViewGarage>(carViewPath, ME.Utilities.CacheType.CarInfo);
        }

        public Texture2D GetDiffuseTexture()
        {
            return ME.Utilities.GetFromCache<Texture2D>(diffusePath, ME.Utilities.CacheType.CarInfo);
        }
        
        public Texture2D GetAOTexture()
        {
            return ME.Utilities.GetFromCache<Texture2D>(aoPath, ME.Utilities.CacheType.CarInfo);
        }
		
        public Texture2D GetBrandIconTexture()
        {
            return ME.Utilities.GetFromCache<Texture2D>(brandIconPath, ME.Utilities.CacheType.CarInfo);
        }
        
        public Texture2D GetCarShopLogoTexture()
        {
            return ME.Utilities.GetFromCache<Texture2D>(carShopLogoPath, ME.Utilities.CacheType.CarInfo);
        }
        
		public int GetPoints()
		{
			// The integer Range excludes its maximum, so the defaults give 100 to 999.
			return UnityEngine.Random.Range(freeRidePointsFrom, freeRidePointsTo);
		}
    };

    // VARIABLES

    public Material[] diffuseMaterials;

    public Material[] aoMaterials;

    public int nitroMax;

    public int offroadMax;

    public int pointsMax;

    public int speedMax;

    public int bonusLifesMax;

    public int accelerationMax;

    public Item[] items;
    
    // PUBLIC METHODS
    
	public void ClearCache()
	{
	    // Skips the car the user currently has selected. Every other item's ClearCache is called.
	    int currentCarId = UserData.GetCurrentCar();
		foreach (var item in items)
		{
            if (item.id != currentCarId)
			    item.ClearCache();
		}
	}
    
	public void SetDiffuse(Texture2D texture)
	{
		foreach (var item in diffuseMaterials)
			item.mainTexture = texture;
	}
	
	public void SetAO(Texture2D texture)
	{
		// Sets the "_AOTex" shader property, which the AO materials' shader must define.
		foreach (var item in aoMaterials)
			item.SetTexture("_AOTex", texture);
	}
};
