/*
 * Serves map and mission lookups as static calls over the MapsInfo of the component whose Awake
 * ran last, so each call needs Awake to have run first. Lookups by id scan the arrays that info
 * returns and give null when nothing matches. The BetweenLevels filters collect maps of one race
 * type that the user has not unlocked and whose required level lies in an inclusive range.
 * Missions uses this class to find a mission's map and item and to measure overall mission
 * progress.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using static ServerCommon;

public class Maps : MonoBehaviourExt
{
    /// <summary>
    /// Loader that GetFirstLoader returns as is, not drawn from the map list.
    /// </summary>
    public LoaderWindowEvent.LoaderInfo firstLoaderInfo;
    public MapsInfo info;

    private static Maps instance;

    #region methods
    public void Awake()
    {
        instance = this;
    }
    #endregion

    #region static
    public static LoaderWindowEvent.LoaderInfo GetFirstLoader()
    {
        return instance.firstLoaderInfo;
    }

    /// <summary>
    /// Draws a map from info and calls Preload on its loader before handing the loader back.
    /// </summary>
    public static LoaderWindowEvent.LoaderInfo GetRandomLoader()
    {
        LoaderWindowEvent.LoaderInfo info = instance.info.GetRandomMap().loaderInfo;
        info.Preload();

        return info;
    }
    #endregion

    /// <summary>
    /// Linear scan over all maps; the first map with a matching id wins, null if none does.
    /// </summary>
    public static MapItemInfo GetMapInfo(int mapId)
    {
        MapItemInfo[] maps = instance.info.GetAllMaps();
        foreach (MapItemInfo map in maps)
            if (map.id == mapId)
                return map;

        return null;
    }

    /// <summary>
    /// Matches the id only against each mission's easy item; null when no mission map holds it.
    /// </summary>
    public static MapItemInfo.Mission.Item GetMissionInfo(int missionId)
    {
        MapItemInfo[] maps = instance.info.GetMissionMaps();
        foreach (MapItemInfo map in maps)
        {
            MapItemInfo.Mission[] missions = map.GetMissions();
            foreach (MapItemInfo.Mission mission in missions)
            {
                if (mission.easy.id == missionId)
                {
                    return mission.easy;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetMissionInfo but returns the owning map, so both agree on which map a
    /// mission id belongs to.
    /// </summary>
    public static MapItemInfo GetMapInfoFromMissionId(int missionId)
    {
        MapItemInfo[] maps = instance.info.GetMissionMaps();
        foreach (MapItemInfo map in maps)
        {
            MapItemInfo.Mission[] missions = map.GetMissions();
            foreach (MapItemInfo.Mission mission in missions)
            {
                if (mission.easy.id == missionId)
                {
                    return map;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Ratio of completed missions to all missions across mission maps, from 0 to 1; e.g. 3 of 12
    /// completed gives 0.25. With no missions count stays 0 and the float division yields NaN
    /// rather than throwing.
    /// </summary>
    public static float GetMissionsProgress()
    {
        int count = 0;
        int complete = 0;

        MapItemInfo[] maps = instance.info.GetMissionMaps();
        foreach (MapItemInfo map in maps)
        {
            foreach (MapItemInfo.Mission mission in map.missions)
            {
                count++;

                if (mission.IsCompleted())
                    complete++;
            }
        }

        return (float)complete / count;
    }

    /// <summary>
    /// Searches only multiplayer maps, so an id of a map outside that set returns null.
    /// </summary>
    public static MapItemInfo GetMultiplayerMap(int id)
    {
        MapItemInfo[] maps = instance.info.GetMultiplayerMaps();
        foreach (MapItemInfo map in maps)
            if (map.id == id)
                return map;

        return null;
    }

    /// <summary>
    /// Keeps career maps still locked for the user whose careerInfo.needLevel lies within
    /// fromLevel..toLevel inclusive; e.g. range 3..5 keeps locked maps needing 3, 4 or 5. No match
    /// yields an empty array, not null.
    /// </summary>
    public static MapItemInfo[] GetCareerBetweenLevels(int fromLevel, int toLevel)
    {
        List<MapItemInfo> maps = new List<MapItemInfo>();
        MapItemInfo[] allMaps = instance.info.GetCareerMaps();
        foreach (MapItemInfo map in allMaps)
        {
            if (!UserData.IsMapUnlocked(RaceController.RaceType.Career, map.id)
                && map.info.careerInfo.needLevel >= fromLevel && map.info.careerInfo.needLevel <= toLevel)
                maps.Add(map);
        }

        return maps.ToArray();
    }

    /// <summary>
    /// Same filter as the career version, using free-ride unlock state and freeRideInfo.needLevel.
    /// </summary>
    public static MapItemInfo[] GetFreeRideBetweenLevels(int fromLevel, int toLevel)
    {
        List<MapItemInfo> maps = new List<MapItemInfo>();
        MapItemInfo[] allMaps = instance.info.GetFreeRideMaps();
        foreach (MapItemInfo map in allMaps)
        {
            if (!UserData.IsMapUnlocked(RaceController.RaceType.FreeRide, map.id)
                && map.info.freeRideInfo.needLevel >= fromLevel && map.info.freeRideInfo.needLevel <= toLevel)
                maps.Add(map);
        }

        return maps.ToArray();
    }

    /// <summary>
    /// Same filter for multiplayer maps and multiplayerInfo.needLevel.
    /// </summary>
    public static MapItemInfo[] GetMultiplayerBetweenLevels(int fromLevel, int toLevel)
    {
        List<MapItemInfo> maps = new List<MapItemInfo>();
        MapItemInfo[] allMaps = instance.info.GetMultiplayerMaps();
        foreach (MapItemInfo map in allMaps)
        {
            if (!UserData.IsMapUnlocked(RaceController.RaceType.Multiplayer, map.id)
                && map.info.multiplayerInfo.needLevel >= fromLevel && map.info.multiplayerInfo.needLevel <= toLevel)
                maps.Add(map);
        }

        return maps.ToArray();
    }

    /// <summary>
    /// Same filter for mission maps and missionInfo.needLevel.
    /// </summary>
    public static MapItemInfo[] GetMissionsBetweenLevels(int fromLevel, int toLevel)
    {
        List<MapItemInfo> maps = new List<MapItemInfo>();
        MapItemInfo[] allMaps = instance.info.GetMissionMaps();
        foreach (MapItemInfo map in allMaps)
        {
            if (!UserData.IsMapUnlocked(RaceController.RaceType.Missions, map.id)
                && map.info.missionInfo.needLevel >= fromLevel && map.info.missionInfo.needLevel <= toLevel)
                maps.Add(map);
        }

        return maps.ToArray();
    }

    public static MapItemInfo[] GetTutorialMaps()
    {
        return instance.info.GetTutorialMaps();
    }

    public static MapItemInfo[] GetMissionsMaps()
    {
        return instance.info.GetMissionMaps();
    }

    /// <summary>
    /// Count comes from the length of the configured path array, not from the loaded map array.
    /// </summary>
    public static int GetMissionsMapsCount()
    {
        return instance.info.missionsMapsPaths.Length;
    }

    /// <summary>
    /// The index follows the mission map order held by info.
    /// </summary>
    public static MapItemInfo GetMapInfoFromMissionIndex(int index)
    {
        return instance.info.GetMissionMapFromIndex(index);
    }

    public static MapItemInfo[] GetMultiplayerMaps()
    {
        return instance.info.GetMultiplayerMaps();
    }

    public static int GetMultiplayerMapsCount()
    {
        return instance.info.multiplayerMapsPaths.Length;
    }

    public static MapItemInfo GetMapInfoFromMultiplayerIndex(int index)
    {
        return instance.info.GetMultiplayerMapFromIndex(index);
    }

    public static MapItemInfo[] GetFreeRideMaps()
    {
        return instance.info.GetFreeRideMaps();
    }

    public static int GetFreeRideMapsCount()
    {
        return instance.info.freeRideMapsPaths.Length;
    }

    public static MapItemInfo GetMapInfoFromFreeRideIndex(int index)
    {
        return instance.info.GetFreeRideMapFromIndex(index);
    }

    public static int GetCareerMapsCount()
    {
        return instance.info.careerMapsPaths.Length;
    }

    public static MapItemInfo[] GetCareerMaps()
    {
        return instance.info.GetCareerMaps();
    }

    public static MapItemInfo GetMapInfoFromCareerIndex(int index)
    {
        return instance.info.GetCareerMapFromIndex(index);
    }
}
