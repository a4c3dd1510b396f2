using UnityEngine;
using ME;

public partial class MapItemInfo : ScriptableObject 
{
	[System.Serializable]
	public class BotInfo
	{
		public bool enabled;
		public bool spawnOnStart;
		public int carId = 3;
		public int lifes = 30;
		public float normalSpeed = 200;
		public AIBotCar.BotType type;
	}

	[System.Serializable]
	public class BaseBoost
	{
		public bool enabled;
	}

	[System.Serializable]
	public class TimeBoost : BaseBoost
	{
		public float time;
	}
	[System.Serializable]
	public class NitroBoost : BaseBoost
	{
		public float time;
	}

	[System.Serializable]
	public class IgnoredTricks 
	{
		public bool enabled;
		public TaskInfo.Id[] tricksIds;

		public bool IsValid(TaskInfo.Id taskId)
		{
			foreach (TaskInfo.Id id in tricksIds)
			{
				if (taskId == id)
					return false;
			}
			return true;
		}
	}

	[System.Serializable]
	public class Info
	{
		#region Types

		[System.Serializable]
		public class TypeInfo
		{
			#region Vars

			public int maxPoliceStars = 5;
			public string iconPath;
            public int offerId;
			public int needLevel;
			public string leaderboardIdAndroid;
			public string leaderboardIdIOS;
			public MapItemInfo needToCompletePreviousMap;
			public GameplayInfo defaultGameplayInfo;
			public TrafficLanesInfo defaultLanesInfo;
			public SceneInfo[] defaultSceneInfos;
            public LevelBlocksInfo defaultBlocksInfo;
			public IgnoredTricks defaultIgnoredTricks;
			public TimeBoost timeBoost;
			public NitroBoost nitroBoost;
			public BotInfo bossInfo;
			#endregion

			#region Methods

			public string GetLeaderboardId()
			{
#if UNITY_IPHONE
				return leaderboardIdIOS;
#else
				return leaderboardIdAndroid;
#endif
			}

			public SceneInfo GetSceneInfo()
			{
				return defaultSceneInfos.RandomElement();
			}


			public Texture2D GetIcon()
			{
				return Utilities.GetFromCache<Texture2D>(iconPath, Utilities.CacheType.MapInfo);
			}
			#endregion
		}

		#endregion

		#region Vars

		public string title;
		public string iconPath;
		public string picturePath;
		public string glassTexturePath;
		

		public TypeInfo missionInfo;
		public TypeInfo freeRideInfo;
		public TypeInfo multiplayerInfo;
		public TypeInfo careerInfo;
		public Mission.Item.Modules modules;

		#endregion

		#region Methods

		public string GetLeaderboardId(RaceController.RaceType raceType)
		{
			var id = string.Empty;
			switch (raceType)
			{
				case RaceController.RaceType.Missions:
					id = missionInfo.GetLeaderboardId();
					break;
				case RaceController.RaceType.FreeRide:
					id = freeRideInfo.GetLeaderboardId();
					break;
				case RaceController.RaceType.Career:
					id = careerInfo.GetLeaderboardId();
					break;
				case RaceController.RaceType.Multiplayer:
					id = multiplayerInfo.GetLeaderboardId();
					break;
			}
			return id;
			
		}

		public Texture2D GetCampaignIcon()
		{
			var icon = missionInfo.GetIcon();
			return icon != null ? icon : Utilities.GetFromCache<Texture2D>(iconPath, Utilities.CacheType.MapInfo);
		}

		public Texture2D GetFreeRideIcon()
		{
			var icon = freeRideInfo.GetIcon();
			return icon != null ? icon : Utilities.GetFromCache<Texture2D>(iconPath, Utilities.CacheType.MapInfo);
		}

		public Texture2D GetCareerIcon()
		{
            var icon = careerInfo.GetIcon();
			return icon != null ? icon : Utilities.GetFromCache<Texture2D>(iconPath, Utilities.CacheType.MapInfo);
		}

		public Texture2D GetMultiplayerIcon()
		{
            var icon = multiplayerInfo.GetIcon();
			return icon != null ? icon : Utilities.GetFromCache<Texture2D>(iconPath, Utilities.CacheType.MapInfo);
		}

		public Texture2D GetPicture()
		{
			return Utilities.GetFromCache<Texture2D>(picturePath, Utilities.CacheType.MapInfo);
		}
		public Texture2D GetGlassTexture()
		{
			return Utilities.GetFromCache<Texture2D>(glassTexturePath, Utilities.CacheType.MapInfo);
		}
		
		
		#endregion
	}

	#region Vars

	public int id;
	public bool comingSoon;
	public LoaderWindowEvent.LoaderInfo loaderInfo;
	public Info info;
	public CareerInfo careerInfo;
	public Cost multiplayerCost;
	public Mission[] missions;

	#endregion

	#region Methods

	private static void ShowDialog_INTERNAL(TaskDialog dialog, DialogsInGameSubmodule dialogsSubmodule, Tweener tweener, System.Action onContinue, bool pause = false)
	{
		if (dialog != null)
		{
			var car = PlayerCar.GetCar();
			if(car != null)
			{
				car.shift = car.targetShift = 0f;
			}
			RoadBlockSpawner.StartSpawnEmptyOnly();
			InputController.SetEventDispatchActive(false);
			TrafficGenerator.SetActive(false);
			Missions.SetDistanceCoefficient(0f);
			if (RaceController.IsStarted())
			{
				GlobalEvents.OnSetCollisionsActive.Call(false);
				TrafficGenerator.DespawnAll(true);
			}

			System.Action onClose = () =>
				{
					TrafficGenerator.SetActive(true);
					InputController.SetEventDispatchActive(true);
					RoadBlockSpawner.StopSpawnEmptyOnly();
					Missions.SetDistanceCoefficient(1f);
					if (RaceController.IsStarted())
					{
						GlobalEvents.OnSetCollisionsActive.Call(true);
					}
					WindowsExt.HideGameVideoView();
					if(onContinue != null)
						onContinue();
				};

			WindowsExt.ShowGameVideoView(null);
			if (tweener != null)
			{
				tweener.removeTweens(dialog);
				tweener.addTween(dialog, 2f, 1f, 0f).tag(dialog)
					.onComplete((obj) =>	WindowsExt.ShowDialog(dialog, pause, onClose));
			}
			else
			{
				WindowsExt.ShowDialog(dialog, pause, onClose);
			}
		}
		else
		{
			if (onContinue != null)
				onContinue();
		}
	}

	public string GetLeaderboardId(RaceController.RaceType raceType)
	{
		return info.GetLeaderboardId(raceType);
	}

	public bool IsLastMission(int id, int complexity)
	{
		var missions = GetMissions();
		var item = missions[missions.Length-1].GetItem(complexity);
		return (item.id == id);
	}

	public bool IsAllMissionsCompleted(int complexity)
	{
		foreach(var mission in missions)
		{
			if(!mission.IsCompleted(complexity, 1))
			{
				return false;
			}
		}
		return true;
	}

	public Cost GetMultiplayerWonAward()
	{	
		return multiplayerCost * 2;
	}
	
	public Cost GetMultiplayerCost()
	{
		return multiplayerCost;
	}

	public string GetTitle()
	{
		return Localization.Localize(info.title);
	}
	
	public Texture2D GetGlassTexture()
	{
		return info.GetGlassTexture();
	}
	
	public Texture2D GetCampaignIcon()
	{
		return info.GetCampaignIcon();
	}
	public Texture2D GetFreeRideIcon()
	{
		return info.GetFreeRideIcon();
	}
	public Texture2D GetCareerIcon()
	{
		return info.GetCareerIcon();
	}
	public Texture2D GetMultiplayerIcon()
	{
		return info.GetMultiplayerIcon();
	}
	public Texture2D GetPicture()
	{
		return info.GetPicture();
	}

	public Mission[] GetMissions()
	{
		return missions;
	}

	public Mission GetMissionPreviousItem(Mission item)
	{
		Mission prevItem = null;
		var items = GetMissions();
		foreach(var tempItem in items)
		{
			if(item == tempItem)
			{
				break;
			}

			prevItem = tempItem;
		}
		return prevItem;
	}

	#endregion
}
