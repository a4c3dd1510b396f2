/*
 * Chooses a preset for the race in progress, or null when no race has started. Map filters are
 * tried first, matching on map id when the filter's mapId is positive and on mission id otherwise
 * (-1 outside mission races). The first filter that yields a preset wins, and the global items are
 * the fallback.
 */
using UnityEngine;

public class PresetsInfo : ScriptableObject {

	[System.Serializable]
	public class MapFilter {
		[SerializeField] int mapId;
		[SerializeField] int missionId;
		[SerializeField] Item[] items;
		
		public bool IsValid(int mapId, int missionId)
		{
			if(this.mapId > 0)
			{
				return this.mapId == mapId;
			}
			return this.missionId == missionId;
		}
		
		public PresetInfo GetPresetInfo(int seconds)
		{
			// The first item whose window covers the time decides, even if later items also match.
			foreach(var item in items)
			{
				if(item.IsValid(seconds))
				{
					return item.GetPresetInfo();
				}
			}
			return null;
		}
	}
	
	[System.Serializable]
	public class Item {
		public int from;
		public int to;
		public PresetInfo[] presets;
		
		public bool IsValid(int seconds)
		{
			// Bounds are inclusive and zero leaves a side open: from 30, to 0 accepts 45 seconds
			// but not 20.
			if((from == 0 || seconds >= from)
			&& (to == 0 || seconds <= to))
			{
				return true;
			}
			return false;
		}
		
		public PresetInfo GetPresetInfo()
		{
			return presets.RandomElement();
		}
	}
	
	[SerializeField] MapFilter[] filters;
	[SerializeField] Item[] items;
	
	public PresetInfo GetPresetInfo()
	{
		if(!RaceController.IsStarted())
		{
			return null;
		}
		
		var seconds = RaceController.GetSecondsFromStart();
		var mapId = RaceController.GetMapInfo().id;
		var missionId = RaceController.lastRaceType == RaceController.RaceType.Missions ? Missions.itemInfo.id : -1;
		
		PresetInfo result = null;
		
		foreach(var filter in filters)
		{
			if(filter.IsValid(mapId, missionId))
			{
				result = filter.GetPresetInfo(seconds);
				if(result != null)
				{
					break;
				}
			}
		}
		if(result == null)
		{
			foreach(var item in items)
			{
				if(item.IsValid(seconds))
				{
					result = item.GetPresetInfo();
					if(result != null)
					{
						break;
					}
				}
			}
		}
		
		return result;
	}
}
