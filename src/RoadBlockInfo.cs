/*
 * Asset data for a road block: rules for choosing the next block, the block prefab and traffic
 * presets to lay out, and lists of objects, police points and spawn points placed along its curve.
 * RequireNext picks the next asset by the same rule as RoadBlock.RequireNext, trying the filters
 * in order and falling back to a random default.
 */
using System;
using UnityEngine;

public class RoadBlockInfo : ScriptableObject
{
	public RequireNext requireNext;
	public Layout layout;
	public BlockObjects objects;
	public PolicePoints policePoints;
	public SpawnPoints spawnPoints;
	
	[Serializable]
	public class MapFilter
	{
		[SerializeField]
		private int mapId;
		
		[SerializeField]
		private int missionId;
		
		[SerializeField]
		private RoadBlockInfo[] items;
		
		/// <summary>
		/// A positive mapId takes precedence over missionId; with mapId 0, only the mission id is
		/// compared.
		/// </summary>
		public bool IsValid(int mapId, int missionId)
		{
			if(this.mapId > 0) return this.mapId == mapId;
			return this.missionId == missionId;
		}
		
		public RoadBlockInfo GetRoadBlock()
		{
			return items.RandomElement();
		}
	}
	
	[Serializable]
	public class RequireNext
	{
		[SerializeField]
		private MapFilter[] filters;
		
		[SerializeField] 
		private RoadBlockInfo[] defaults;
		
		public RoadBlockInfo GetRoadBlock()
		{
			int mapId = RaceController.GetMapInfo().id;
			int missionId = -1;
			if (RaceController.lastRaceType == RaceController.RaceType.Missions)
			{
				missionId = Missions.itemInfo.id;
			}

			RoadBlockInfo roadBlock = null;
			foreach(MapFilter filter in filters)
			{
				if(filter.IsValid(mapId, missionId))
				{
					roadBlock = filter.GetRoadBlock();
					if(roadBlock != null) break;
				}
			}
			
			if(roadBlock == null)
			{
				roadBlock = defaults.RandomElement();
			}

			return roadBlock;
		}
	}
	
	[Serializable]
	public class Layout
	{
		public RoadBlock baseInfo;
		public PresetsInfo presets;
	}
	
	[Serializable]
	public class BaseItem
	{
		/// <summary>
		/// Fraction of the curve from 0 to 1, limited to that range in the inspector; shift is
		/// stored beside it.
		/// </summary>
		[Range(0.0f, 1.0f)]
		public float curvePoint;
		public float shift;
	}
	
	[Serializable]
	public class BlockObjects
	{
		public Item[] items;
		
		[Serializable]
		public class Item : BaseItem
		{
			public RoadBlockItem item;
		}
	}
	
	[Serializable]
	public class PolicePoints
	{
		public Item[] items;
		
		[Serializable]
		public class Item : BaseItem
		{
			public RoadBlockItem item;
		}
	}
	
	[Serializable]
	public class SpawnPoints
	{
		public Item[] items;
		
		[Serializable]
		public class Item : BaseItem
		{
		}
	}

}
