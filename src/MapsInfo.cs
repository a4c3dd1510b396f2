/*
 * Keeps lists of asset paths for all maps and for each game mode, and loads them as MapItemInfo
 * through Utilities.GetFromCache using the MapInfo cache. The array getters resolve every path in
 * the chosen list. The index getters read one path directly.
 */
using UnityEngine;
using ME;

public class MapsInfo : ScriptableObject 
{
	#region Vars

	public string[] allMapsPaths;
	public string[] careerMapsPaths;
	public string[] tutorialMapsPaths;
	public string[] missionsMapsPaths;
	public string[] multiplayerMapsPaths;
    public string[] freeRideMapsPaths;
	
	#endregion
	
	#region Methods

	public MapItemInfo GetRandomMap()
	{
		// Picks one path from allMapsPaths with RandomElement and loads it.
		return Utilities.GetFromCache<MapItemInfo>(allMapsPaths.RandomElement(), Utilities.CacheType.MapInfo);
	}

	public MapItemInfo[] GetAllMaps()
	{
		return Utilities.GetFromCache<MapItemInfo>(allMapsPaths, Utilities.CacheType.MapInfo);
	}

    public MapItemInfo GetCareerMapFromIndex(int index)
    {
        // The index is not checked, so a value outside the array throws IndexOutOfRangeException.
        return Utilities.GetFromCache<MapItemInfo>(careerMapsPaths[index], Utilities.CacheType.MapInfo);
    }
	
	public MapItemInfo[] GetCareerMaps()
	{
		return Utilities.GetFromCache<MapItemInfo>(careerMapsPaths, Utilities.CacheType.MapInfo);
	}

    public MapItemInfo GetMissionMapFromIndex(int index)
    {
        return Utilities.GetFromCache<MapItemInfo>(missionsMapsPaths[index], Utilities.CacheType.MapInfo);
    }

	public MapItemInfo[] GetMissionMaps()
	{
		return Utilities.GetFromCache<MapItemInfo>(missionsMapsPaths, Utilities.CacheType.MapInfo);
	}
	
	public MapItemInfo GetMultiplayerMapFromIndex(int index)
	{
		return Utilities.GetFromCache<MapItemInfo>(multiplayerMapsPaths[index], Utilities.CacheType.MapInfo);
	}
    
	public MapItemInfo[] GetMultiplayerMaps()
	{
		return Utilities.GetFromCache<MapItemInfo>(multiplayerMapsPaths, Utilities.CacheType.MapInfo);
	}

    public MapItemInfo GetFreeRideMapFromIndex(int index)
    {
        return Utilities.GetFromCache<MapItemInfo>(freeRideMapsPaths[index], Utilities.CacheType.MapInfo);
    }

    public MapItemInfo[] GetFreeRideMaps()
    {
        return Utilities.GetFromCache<MapItemInfo>(freeRideMapsPaths, Utilities.CacheType.MapInfo);
    }

	public MapItemInfo[] GetTutorialMaps()
	{
		return Utilities.GetFromCache<MapItemInfo>(tutorialMapsPaths, Utilities.CacheType.MapInfo);
	}
	#endregion
}
