/*
 * Runs the lifecycle of a race through static methods that reach this component via the instance
 * field set in Awake. StartRace checks fuel and any multiplayer cost, resets the gameplay
 * subsystems, enters the Starting state and pauses, then shows a loader that fills object pools
 * before the race becomes Started and resumes. While Starting or Started, static getters read map,
 * scene, lane, boost and gameplay settings for the mode named by lastRaceType, and mission items
 * override their map defaults. EndRace either offers a continue after a crash, which leads to a
 * coroutine restart, or tears the race down and shows results.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Static callbacks let other systems observe the race. Most static methods dereference instance
/// without a check, so Awake must have run before they are called.
/// </summary>
public class RaceController : MonoBehaviourExt {
	public enum EndType {
		Quit,
		Crash,
		CrashOffroad,
		MissionSuccess,
		MissionFailed,
		SuccessFreeRideOrMultiplayer,
		MultiplayerDisconnected,
		TimeOut
	}

	public enum RaceType {
		Career,
		Missions,
		FreeRide,
		Multiplayer,
		Any
	}

	/// <summary>
	/// Values are tested with bitwise AND, so they act as flags: Default is 0, FuelFree 1,
	/// WithoutContinue 2, and FuelFreeAndWithoutContinue 3 holds both bits; for example 3 &amp; 1
	/// == 1 makes IsStartFuelFree true.
	/// </summary>
	public enum StartType {
		Default,
		FuelFree,
		WithoutContinue,
		FuelFreeAndWithoutContinue
	}

	/// <summary>
	/// Starting covers the span from StartRace until the loader finishes. The config getters accept
	/// both Starting and Started, while points, time counting and unforced EndRace calls need
	/// Started.
	/// </summary>
	public enum State {
		Stopped,
		Started,
		Starting
	}

	public static System.Action 				onStartShow;
	public static System.Action 				onEndShow;
	public static System.Action 				onStart;
	public static System.Action 				onRestart;
	public static System.Action 				onEnd;
	public static System.Action 				onPause;
	public static System.Action 				onResume;
	public static System.Action<int> 			onPointsEarned;
	public static System.Action<int>  			onPointsChanged;
	public static System.Action<int>			onInGameTimeAdd;

	/// <summary>
	/// Kept static after a race ends, so EndRace_INTERNAL and the getters still see the mode of the
	/// last race.
	/// </summary>
	public static RaceType						lastRaceType 					= RaceType.Career;
	public static StartType						lastRaceStartType				= StartType.Default;

	/// <summary>
	/// Chosen from the lane count in StartRace_INTERNAL and read later by WaitLoading when it fills
	/// the pools.
	/// </summary>
	private static ObjectPoolFill.FillType		lastPoolFillType;
	
	private bool 								isPaused;
	
	private State 								state							= State.Stopped;
	/// <summary>
	/// Set to 0 at each new race and incremented on each restart, so it counts the restarts within
	/// the current race.
	/// </summary>
	private int 								tryingCounter;

	private RaceResult 							currentRaceResult;

	private float 								startTime;

	/// <summary>
	/// Holds one pending callback, stored by Crash and consumed by CallContinueCrash.
	/// </summary>
	private System.Action 						onCrashContinue;

	private static RaceController 				instance						= null;

	private static SceneInfo 					sceneInfo						= null;

	/// <summary>
	/// Trick filter for the running race. A null value means no trick is ignored.
	/// </summary>
	private static MapItemInfo.IgnoredTricks 	ignoredTricks					= null;

	private Car 								currentPlayerCar;

	private bool 								freeRideOrMultiplayerCompleted;

	/// <summary>
	/// Gates the per-frame time and distance counting in Update. SetCarParameters turns it on at
	/// both start and restart.
	/// </summary>
	private bool								distanceTrickActive				= false;
	private int									playerDistance					= 0;

	private float								drivingTime						= 0f;
	private float								allTime							= 0f;

	/// <summary>
	/// Cache for GetSceneInfo, cleared at each race start so the new race looks up its scene again.
	/// It is separate from sceneInfo, which holds the value applied to Main and is cleared on quit.
	/// </summary>
	private static SceneInfo 					currentSceneInfo				= null;

	public void Awake() {
		instance = this;
	}

	public void OnEnable() {
		GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
	}

	public void OnDisable() {
		GlobalEvents.OnPlayerCarSpawn.Unregister(OnPlayerCarSpawn);
	}

	/// <summary>
	/// Called at race start so counting begins from zero. playerDistance goes back to 0 so it can
	/// be compared with the new car's totalDistance.
	/// </summary>
	private void ResetDrivingTime() {
		drivingTime 	= 0f;
		allTime 		= 0f;

		playerDistance 	= 0;
	}

	/// <summary>
	/// Counts driving time and distance only while the race is Started, not paused, and the
	/// distance trick is active.
	/// </summary>
	public void Update() {
		if(instance == null) {
			return;
		}

		if(!IsStarted()) {
			return;
		}

		if(IsPaused()) {
			return;
		}

		if(distanceTrickActive) {
			float deltaTime = Time.deltaTime;

			// drivingTime carries the fraction below one second from frame to frame. At most one
			// second is reported per frame, and any excess is reported on later frames.
			drivingTime += deltaTime;
			allTime += deltaTime;

			if(drivingTime >= 1f) {
				drivingTime -= 1f;

				Achievements.RegisterProgress(CombosInfo.Item.Type.ProtractedTime, AchievementsInfo.Key.DrivingTime, 1);
				if(onInGameTimeAdd != null) {
					onInGameTimeAdd(1);
				}
			}

			if(currentPlayerCar != null) {
				// Only whole-unit gains are reported. With playerDistance at 12 and totalDistance
				// at 14.7, the floor is 14, so a difference of 2 goes to the events and
				// achievements.
				int newPlayerDistance = Mathf.FloorToInt(currentPlayerCar.totalDistance);

				if(newPlayerDistance > playerDistance) {
					int distanceDifference = newPlayerDistance - playerDistance;

					playerDistance = newPlayerDistance;

					GameEventsController.Register(TaskInfo.Id.Distance, distanceDifference, true);
					Achievements.RegisterProgress(CombosInfo.Item.Type.ProtractedValue, AchievementsInfo.Key.Distance, distanceDifference);
				}
			}
		}
	}

	/// <summary>
	/// These two methods toggle Update's counting without touching the values already accumulated.
	/// </summary>
	public static void StopDistanceTrick() {
		instance.distanceTrickActive = false;
	}

	public static void ResumeDistanceTrick() {
		instance.distanceTrickActive = true;
	}

	/// <summary>
	/// A null filter ignores nothing. Otherwise a trick is ignored whenever the filter does not
	/// accept its id.
	/// </summary>
	public static bool IsTrickInIgnore(TaskInfo.Id id) {
		if(ignoredTricks == null) {
			return false;
		}

		return !ignoredTricks.IsValid(id);
	}

	public static MapItemInfo.IgnoredTricks GetCurrentIgnoredTricks() {
		return ignoredTricks;
	}

	public static void ApplyIgnoredTricks(MapItemInfo.IgnoredTricks tricks) {
		ignoredTricks = tricks;
	}

	public static bool GetFreeRideOrMultiplayerCompletedState() {
		return instance.freeRideOrMultiplayerCompleted;
	}

	public static void SetFreeRideOrMultiplayerCompletedState() {
		instance.freeRideOrMultiplayerCompleted = true;
	}

	/// <summary>
	/// Calling Crash again before CallContinueCrash replaces the earlier callback.
	/// </summary>
	public static void Crash(System.Action onContinue) {
		instance.onCrashContinue = onContinue;
	}

	public static void CallContinueCrash() {
		if(instance.onCrashContinue != null) {
			instance.onCrashContinue();
		}
		// Cleared after the call, so each stored callback runs at most once.
		instance.onCrashContinue = null;
	}

	/// <summary>
	/// Registered in OnEnable, so this reference follows every player car spawn and Update reads it
	/// to count distance.
	/// </summary>
	private void OnPlayerCarSpawn(Car playerCar) {
		instance.currentPlayerCar = playerCar;
	}

	public static Car GetCurrentPlayerCar() {
		return instance.currentPlayerCar;
	}

	/// <summary>
	/// Only missions can open with a dialog. This returns true when the mission has a valid start
	/// voice or a valid start dialog, or when its first task group has a valid start dialog.
	/// StartRace_INTERNAL uses the answer to keep the game paused after loading.
	/// </summary>
	public static bool HasDialogOnStart() {
		if(lastRaceType == RaceType.Missions) {
			if(Missions.itemInfo.voiceOnStart != null && Missions.itemInfo.voiceOnStart.IsValid()) {
				return true;
			}

			if(Missions.itemInfo.dialogOnStart != null && Missions.itemInfo.dialogOnStart.IsValid()) {
				return true;
			}

			MapItemInfo.Mission.Item.TaskGroup[] groups = Missions.itemInfo.GetTasksGroups();

			if(groups != null && groups.Length > 0) {
				TaskDialog dialog = groups[0].dialogOnStart;

				if(dialog != null && dialog.IsValid()) {
					return true;
				}
			}

			return false;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Subtracts the moment the race became Started from Time.time, which stops advancing while
	/// timeScale is 0. For example, a start at 10.0 and a current time of 73.6 give 64.
	/// </summary>
	public static int GetSecondsFromStart() {
		return Mathf.RoundToInt(Time.time - instance.startTime);
	}

	/// <summary>
	/// Returns null outside Starting and Started. RaceType.Any matches no case, so it also yields
	/// null.
	/// </summary>
	public static MapItemInfo GetMapInfo() {
		if(!IsStarting()) {
			return null;
		}

		MapItemInfo mapInfo = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				mapInfo = Missions.mapInfo;
				break;
			}
			case RaceType.Multiplayer: {
				mapInfo = Multiplayer.mapInfo;
				break;
			}
			case RaceType.FreeRide: {
				mapInfo = FreeRide.mapInfo;
				break;
			}
			case RaceType.Career: {
				mapInfo = Career.mapInfo;
				break;
			}
		}

		return mapInfo;
	}

	/// <summary>
	/// This method is not gated by state. A mission item value of 0 falls back to its map's mission
	/// setting, and any final value of 0 or less becomes 5. StartRace_INTERNAL calls it after
	/// setting lastRaceType, so the new mode is read.
	/// </summary>
	public static int GetPoliceStarsCount() {
		int value = 0;

		switch(lastRaceType) {
			case RaceType.Missions: {
				value = Missions.itemInfo.maxPoliceStars;
				if(value == 0) {
					value = Missions.mapInfo.info.missionInfo.maxPoliceStars;
				}
				break;
			}
			case RaceType.Multiplayer: {
				value = Multiplayer.mapInfo.info.multiplayerInfo.maxPoliceStars;
				break;
			}
			case RaceType.FreeRide: {
				value = FreeRide.mapInfo.info.freeRideInfo.maxPoliceStars;
				break;
			}
			case RaceType.Career: {
				value = Career.mapInfo.info.careerInfo.maxPoliceStars;
				break;
			}
		}

		return value > 0 ? value : 5;
	}

	public static MapItemInfo.IgnoredTricks GetIgnoredTricks() {
		if(!IsStarting()) {
			return null;
		}

		MapItemInfo.IgnoredTricks ignoredTricks = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				ignoredTricks = Missions.mapInfo.info.missionInfo.defaultIgnoredTricks;
				break;
			}
			case RaceType.Multiplayer: {
				ignoredTricks = Multiplayer.mapInfo.info.multiplayerInfo.defaultIgnoredTricks;
				break;
			}
			case RaceType.FreeRide: {
				ignoredTricks = FreeRide.mapInfo.info.freeRideInfo.defaultIgnoredTricks;
				break;
			}
			case RaceType.Career: {
				ignoredTricks = Career.mapInfo.info.careerInfo.defaultIgnoredTricks;
				break;
			}
		}

		// A disabled filter comes back as null, which IsTrickInIgnore treats as ignoring nothing.
		if(!ignoredTricks.enabled) {
			ignoredTricks = null;
		}

		return ignoredTricks;
	}

	/// <summary>
	/// Missions use the item's blocks when set and the map default otherwise. Other modes use only
	/// the map default.
	/// </summary>
	public static LevelBlocksInfo GetBlocksInfo() {
		if(!IsStarting()) {
			return null;
		}

		LevelBlocksInfo blocksInfo = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				if(Missions.itemInfo.blocksInfo == null) {
					blocksInfo = Missions.mapInfo.info.missionInfo.defaultBlocksInfo;
				} else {
					blocksInfo = Missions.itemInfo.blocksInfo;
				}
				break;
			}
			case RaceType.Multiplayer: {
				blocksInfo = Multiplayer.mapInfo.info.multiplayerInfo.defaultBlocksInfo;
				break;
			}
			case RaceType.FreeRide: {
				blocksInfo = FreeRide.mapInfo.info.freeRideInfo.defaultBlocksInfo;
				break;
			}
			case RaceType.Career: {
				blocksInfo = Career.mapInfo.info.careerInfo.defaultBlocksInfo;
				break;
			}
		}

		return blocksInfo;
	}

	public static SceneInfo GetSceneInfo() {
		if(!IsStarting()) {
			return null;
		}

		// The cached result is reused until StartRace_INTERNAL clears currentSceneInfo.
		if(currentSceneInfo != null) {
			return currentSceneInfo;
		}

		SceneInfo sceneInfo = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				if(Missions.itemInfo.sceneInfo == null) {
					sceneInfo = Missions.mapInfo.info.missionInfo.GetSceneInfo();
				} else {
					sceneInfo = Missions.itemInfo.sceneInfo;
				}
				break;
			}
			case RaceType.Multiplayer: {
				sceneInfo = Multiplayer.mapInfo.info.multiplayerInfo.GetSceneInfo();
				break;
			}
			case RaceType.FreeRide: {
				sceneInfo = FreeRide.mapInfo.info.freeRideInfo.GetSceneInfo();
				break;
			}
			case RaceType.Career: {
				sceneInfo = Career.mapInfo.info.careerInfo.GetSceneInfo();
				break;
			}
		}

		currentSceneInfo = sceneInfo;
		return sceneInfo;
	}

	/// <summary>
	/// The result is 0 when not starting, when the controller is neither a time nor a nitro boost,
	/// or when no matching boost is enabled. In missions, an enabled item boost takes precedence
	/// over the map's mission boost.
	/// </summary>
	public static float GetBoostTime(BaseBoostController controller) {
		if(!IsStarting()) {
			return 0f;
		}

		bool isTime = controller is TimeBoostController;
		bool isNitro = controller is NitroBoostController;

		float value = 0f;

		switch(lastRaceType) {
			case RaceType.Missions: {
				if(isTime) {
					if(Missions.itemInfo.timeBoost.enabled) {
						value = Missions.itemInfo.timeBoost.time;
					} else {
						if(Missions.mapInfo.info.missionInfo.timeBoost.enabled) {
							value = Missions.mapInfo.info.missionInfo.timeBoost.time;
						}
					}
				} else if(isNitro) {
					if(Missions.itemInfo.nitroBoost.enabled) {
						value = Missions.itemInfo.nitroBoost.time;
					} else {
						if(Missions.mapInfo.info.missionInfo.nitroBoost.enabled) {
							value = Missions.mapInfo.info.missionInfo.nitroBoost.time;
						}
					}
				}

				break;
			}
			case RaceType.Multiplayer: {
				if(isTime && Multiplayer.mapInfo.info.multiplayerInfo.timeBoost.enabled) {
					value = Multiplayer.mapInfo.info.multiplayerInfo.timeBoost.time;
				} else if(isNitro && Multiplayer.mapInfo.info.multiplayerInfo.nitroBoost.enabled) {
					value = Multiplayer.mapInfo.info.multiplayerInfo.nitroBoost.time;
				}

				break;
			}
			case RaceType.FreeRide: {
				if(isTime && FreeRide.mapInfo.info.freeRideInfo.timeBoost.enabled) {
					value = FreeRide.mapInfo.info.freeRideInfo.timeBoost.time;
				} else if(isNitro && FreeRide.mapInfo.info.freeRideInfo.nitroBoost.enabled) {
					value = FreeRide.mapInfo.info.freeRideInfo.nitroBoost.time;
				}

				break;
			}
			case RaceType.Career: {
				if(isTime && Career.mapInfo.info.careerInfo.timeBoost.enabled) {
					value = Career.mapInfo.info.careerInfo.timeBoost.time;
				} else if(isNitro && Career.mapInfo.info.careerInfo.nitroBoost.enabled) {
					value = Career.mapInfo.info.careerInfo.nitroBoost.time;
				}

				break;
			}
		}

		return value;
	}

	/// <summary>
	/// Follows the same item-over-map-default rule as GetBlocksInfo. The lane count of the result
	/// picks the pool fill type at race start.
	/// </summary>
	public static TrafficLanesInfo GetLanesInfo() {
		if(!IsStarting()) {
			return null;
		}

		TrafficLanesInfo lanesInfo = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				if(Missions.itemInfo.lanesInfo == null) {
					lanesInfo = Missions.mapInfo.info.missionInfo.defaultLanesInfo;
				} else {
					lanesInfo = Missions.itemInfo.lanesInfo;
				}
				break;
			}
			case RaceType.Multiplayer: {
				lanesInfo = Multiplayer.mapInfo.info.multiplayerInfo.defaultLanesInfo;
				break;
			}
			case RaceType.FreeRide: {
				lanesInfo = FreeRide.mapInfo.info.freeRideInfo.defaultLanesInfo;
				break;
			}
			case RaceType.Career: {
				lanesInfo = Career.mapInfo.info.careerInfo.defaultLanesInfo;
				break;
			}
		}

		return lanesInfo;
	}

	public static GameplayInfo GetGameplayInfo() {
		if(!IsStarting()) {
			return null;
		}

		GameplayInfo gameplayInfo = null;

		switch(lastRaceType) {
			case RaceType.Missions: {
				if(Missions.itemInfo.gameplayInfo == null) {
					gameplayInfo = Missions.mapInfo.info.missionInfo.defaultGameplayInfo;
				} else {
					gameplayInfo = Missions.itemInfo.gameplayInfo;
				}
				break;
			}
			case RaceType.Multiplayer: {
				gameplayInfo = Multiplayer.mapInfo.info.multiplayerInfo.defaultGameplayInfo;
				break;
			}
			case RaceType.FreeRide: {
				gameplayInfo = FreeRide.mapInfo.info.freeRideInfo.defaultGameplayInfo;
				break;
			}
			case RaceType.Career: {
				gameplayInfo = Career.mapInfo.info.careerInfo.defaultGameplayInfo;
				break;
			}
		}

		// Falls back to the global gameplay settings when the mode provides none.
		if(gameplayInfo == null) {
			gameplayInfo = Gameplay.GetInfo();
		}

		return gameplayInfo;
	}

	/// <summary>
	/// Returns 0 until a race has created a result.
	/// </summary>
	public static int GetStars() {
		if(instance == null) {
			return 0;
		}

		if(instance.currentRaceResult == null) {
			return 0;
		}

		return instance.currentRaceResult.stars;
	}

	public static void SetStars(int stars) {
		if(instance == null) {
			return;
		}

		if(instance.currentRaceResult == null) {
			return;
		}

		instance.currentRaceResult.stars = stars;
	}

	/// <summary>
	/// Points count only while Started. Listeners receive the earned amount and then the new total:
	/// with 120 points, adding 30 fires onPointsEarned(30) and then onPointsChanged(150).
	/// </summary>
	public static void AddPoints(int points) {
		if(instance == null) {
			return;
		}

		if(instance.currentRaceResult == null) {
			return;
		}

		if(!IsStarted()) {
			return;
		}

		instance.currentRaceResult.points += points;

		GameEventsController.Register(TaskInfo.Id.Points, points, true);

		if(onPointsEarned != null) {
			onPointsEarned(points);
		}

		if(onPointsChanged != null) {
			onPointsChanged(instance.currentRaceResult.points);
		}
	}

	public static int GetPoints() {
		if(instance == null) {
			return 0;
		}

		if(instance.currentRaceResult == null) {
			return 0;
		}

		return instance.currentRaceResult.points;
	}

	/// <summary>
	/// Passing withTimeScale as false leaves Time.timeScale unchanged but still sets isPaused. That
	/// flag alone stops Update's counting and makes EndRace ignore unforced calls.
	/// </summary>
	public static void Pause(bool withTimeScale = true) {
		if(withTimeScale) {
			Time.timeScale = 0f;
		}

		instance.isPaused = true;

		if(onPause != null) {
			onPause();
		}
	}

	/// <summary>
	/// Sets timeScale to exactly 1 rather than restoring any earlier value.
	/// </summary>
	public static void Resume(bool withTimeScale = true) {
		if(withTimeScale) {
			Time.timeScale = 1f;
		}

		instance.isPaused = false;

		if(onResume != null) {
			onResume();
		}
	}

	public static bool IsPaused() {
		return instance.isPaused;
	}

	public static bool IsStarted() {
		return instance.state == State.Started;
	}

	/// <summary>
	/// True for both Starting and Started, so the config getters work during loading.
	/// </summary>
	public static bool IsStarting() {
		return instance.state == State.Starting || instance.state == State.Started;
	}

	public static bool IsStopped() {
		return instance.state == State.Stopped;
	}

	public static void RegisterRestart() {
		instance.tryingCounter++;
	}

	public static int GetCurrentRaceTry() {
		return instance.tryingCounter;
	}

	/// <summary>
	/// The restart runs as a coroutine on the instance, so it completes several frames after this
	/// call returns.
	/// </summary>
	public static void RestartRace() {
		instance.StartCoroutine(instance.RestartRace_INTERNAL());
	}

	public static bool IsStartFuelFree() {
		return (lastRaceStartType & StartType.FuelFree) == StartType.FuelFree;
	}

	/// <summary>
	/// A mission whose last task allows no respawn counts as without continue, even when the start
	/// type lacks that flag.
	/// </summary>
	public static bool IsStartWithoutContinue() {
		if(lastRaceType == RaceType.Missions && MissionsTasksModule.GetLastTaskInfoRespawnType() == TaskInfo.RespawnType.NoRespawn) {
			return true;
		}

		return (lastRaceStartType & StartType.WithoutContinue) == StartType.WithoutContinue;
	}

	private static void RegisterStartType(StartType startType) {
		lastRaceStartType = startType;
	}

	public static bool StartRace(RaceType raceType) {
		return StartRace(raceType, 0, StartType.Default);
	}

	public static bool StartRace(RaceType raceType, StartType startType) {
		return StartRace(raceType, 0, startType);
	}

	public static bool StartRace(RaceType raceType, int carId) {
		return StartRace(raceType, carId, StartType.Default);
	}

	/// <summary>
	/// A player flagged as a cheater is shown a video first, and the start goes ahead either way.
	/// </summary>
	public static bool StartRace(RaceType raceType, int carId, StartType startType) {
		if(UserData.IsCheater()) {
			GoogleAnalytics.PlayerEvents.ShowVideoCheater();

			VideoService.ShowVideo(() => {}, () => {}, string.Empty);
		}

		return StartRace_INTERNAL(raceType, carId, startType);
	}

	private static bool StartRace_INTERNAL(RaceType raceType, int carId, StartType startType) {
		// Only the Started state blocks a new start, so a call made during Starting is not
		// rejected here.
		if(IsStarted()) {
			return false;
		}

		ContinueRaceWindowEvent.videoUsed = false;

		RegisterStartType(startType);

		int fuel = UserData.GetFuel();

		// A fuel-free start needs no fuel. Otherwise at least one unit is required, and one unit
		// is spent further down.
		if(fuel > 0 || IsStartFuelFree()) {
			if(raceType == RaceType.Multiplayer) {
				// Multiplayer also costs currency. If the player cannot pay, the shop opens, and a
				// later purchase retries through StartRace(raceType), which uses car id 0 and the
				// default start type.
				if(UserData.CanSpend(Multiplayer.mapInfo.GetMultiplayerCost())) {
					UserData.Spend(Multiplayer.mapInfo.GetMultiplayerCost());
				} else {
					WindowsExt.ShowShop(Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), Multiplayer.mapInfo.GetMultiplayerCost()), () => {
						StartRace(raceType);
					}, null);

					return false;
				}
			}

			Main.CreateSelectedCarInstance(carId);

			SoundsManager.PlayMenuStartRace();

			if(!IsStartFuelFree()) {
				UserData.SubFuel(1);
			}

			Windows.CloseAllWindows(true);

			GameEventsController.Reset();

			instance.freeRideOrMultiplayerCompleted = false;

			Combo.Reset(false);
			Combo.Reset();
			PoliceStars.Reset();
			Nitro.Reset();
			Offroad.Reset();
			Speedometer.Reset();
			InputController.Reset();

			TrafficGenerator.SetActive(true);

			SetCarParameters();
			Offroad.SetRefillTime(5);

			EveryplayController.StartRecording();

			instance.ResetDrivingTime();

			// lastRaceType must be set before GetPoliceStarsCount and the getters below, because
			// they all read it.
			lastRaceType 		= raceType;
			instance.tryingCounter	= 0;
			instance.currentRaceResult = new RaceResult();

			PoliceStars.SetMaxLength(GetPoliceStarsCount());

			// The state must be Starting before the getters below run, since they return null or 0
			// outside Starting and Started.
			instance.state 		= State.Starting;

			if(raceType == RaceType.Missions) {
				Missions.RegisterStartRace(HasDialogOnStart(), () => {
					Windows.Show(Windows.Type.GameUI);
				});
			} else if(raceType == RaceType.FreeRide) {
				FreeRide.RegisterStartRace();

				FreeRide.mapInfo.info.modules.Apply(Windows.Show(Windows.Type.GameUI));
			} else if(raceType == RaceType.Career) {
				Career.RegisterStartRace();

				Career.mapInfo.info.modules.Apply(Windows.Show(Windows.Type.GameUI));
			} else if(raceType == RaceType.Multiplayer) {
				Multiplayer.RegisterStartRace();

				Multiplayer.mapInfo.info.modules.Apply(Windows.Show(Windows.Type.GameUI));
			}

			// Pausing before loading keeps time frozen until onStart resumes it.
			Pause();

			ApplyIgnoredTricks(GetIgnoredTricks());

			// Clearing the cache makes GetSceneInfo resolve this race's scene instead of reusing
			// the previous race's.
			currentSceneInfo = null;

			sceneInfo = GetSceneInfo();

			Main.ApplySceneInfo(sceneInfo);

			ObjectPoolFill.FillType fillType = ObjectPoolFill.FillType.Any;
			TrafficLanesInfo lanesInfo = GetLanesInfo();
			// Lane counts of 4, 5 and 6 select a matching pool fill, and any other count keeps
			// FillType.Any.
			int lanesCount = lanesInfo.GetCount();

			switch(lanesCount) {
				case 4: {
					fillType = ObjectPoolFill.FillType.LanesCount4;
					break;
				}
				case 5: {
					fillType = ObjectPoolFill.FillType.LanesCount5;
					break;
				}
				case 6: {
					fillType = ObjectPoolFill.FillType.LanesCount6;
					break;
				}
			}

			lastPoolFillType = fillType;

			instance.StartRace_INTERNAL(raceType);

			return true;
		} else {
			Windows.Show(Windows.Type.Fuel);

			WindowsExt.ShowTimedMessage(Localization.Localize("Fuel.NotEnough.Caption"));

			return false;
		}
	}

	/// <summary>
	/// Calls are ignored unless the race is Started and not paused, or the call is forced. The
	/// pause set by a crash therefore turns repeated end calls into no-ops until the player
	/// decides.
	/// </summary>
	public static void EndRace(EndType endType, bool forced = false) {
		if(!IsStarted() && !forced) {
			return;
		}

		if(IsPaused() && !forced) {
			return;
		}

		// onQuit tears the race down: black screen, scene and traffic cleanup, menu scene, state
		// back to Stopped, onEnd, subsystem stops, and finally the results coroutine.
		System.Action onQuit = delegate {
			WindowsExt.ShowBlackScreen(3f);

			if(sceneInfo != null) {
				sceneInfo.Clear();
			}
			sceneInfo = null;

			TrafficGenerator.DespawnAll(false);

			RoadBlockRewindPoints.Clear();

			Main.ApplyMenuSceneInfo();

			RacePlugin.isActive = false;

			instance.state = State.Stopped;

			if(onEnd != null) {
				onEnd();
			}

			AITrampoline.Clear();

			GlobalEvents.OnClearPoolRequired.Call();

			Combo.Stop();
			PoliceStars.Stop();
			Nitro.Stop();
			Speedometer.Stop();
			InputController.Stop();

			EveryplayController.EndRecording();

			Main.RevertCarId();

			Windows.CloseAllWindows(true);

			ME.Utilities.ClearCache(ME.Utilities.CacheType.ShopInfo);
			ME.Utilities.ResetCacheAll();

			instance.StartCoroutine(instance.EndRace_INTERNAL(endType));
		};

		if(endType == EndType.Crash || endType == EndType.CrashOffroad) {
			// When imm is true the crash rewind is skipped and the restart happens at once; when
			// false, the crash visual rewinds first. Both paths resume and then restart, and
			// RestartRace_INTERNAL re-arms the counters.
			System.Action<bool> onContinue = delegate(bool imm) {
				System.Action after = delegate {
					Resume();

					RestartRace();
				};

				EveryplayController.ResumeRecording();

				if(imm) {
					after();
				} else {
					CrashVisual.RewindCrash(after);
				}
			};

			Pause();

			EveryplayController.PauseRecording();

			// A free continue needs no window and restarts immediately.
			if(ContinueRaceWindowEvent.IsFree()) {
				onContinue(true);
			} else {
				WindowsExt.ShowContinueRace(() => {
					onContinue(false);
				}, () => {
					if(instance.freeRideOrMultiplayerCompleted) {
						Window successWindow = Windows.Show(Windows.Type.MissionSuccessLogo);

						successWindow.OnHideStart += delegate(Window win) {
							Resume();

							onQuit();
						};
					} else {
						Resume();

						if(lastRaceType == RaceType.Missions) {
							Missions.SetCurrentFailed();
						} else {
							onQuit();
						}
					}
				});
			}
		} else {
			onQuit();
		}
	}

	/// <summary>
	/// Runs after onQuit. It frees unused assets, waits, shows the car shop and waits again, then
	/// hands the stored result to the mode. Only multiplayer and free ride open a finish screen
	/// here.
	/// </summary>
	private IEnumerator EndRace_INTERNAL(EndType endType) {
		Services.AdsSdkController.PrepareFullScreen();

		yield return Resources.UnloadUnusedAssets();

		yield return null;

		yield return WaitForSecondsFixed(1f);

		Windows.Show(Windows.Type.CarShop);

		yield return WaitForSecondsFixed(1f);

		yield return null;

		RaceResult results = instance.currentRaceResult;

		if(lastRaceType == RaceType.Multiplayer) {
			Multiplayer.RegisterEndRace(results);

			Windows.Show(Windows.Type.FinishScreenMultiplayer, results);
		} else if(lastRaceType == RaceType.FreeRide) {
			FreeRide.RegisterEndRace(results);

			Windows.Show(Windows.Type.FinishScreenFreeRide, results);
		} else if(lastRaceType == RaceType.Career) {
			Career.RegisterEndRace(results);
		} else if(lastRaceType == RaceType.Missions) {
			Missions.RegisterEndRace(results, endType);
		}

		if(endType == EndType.MultiplayerDisconnected) {
			WindowsExt.ShowMultiplayerDisconnected();
		}

		// A persistent count of finished races. The starter kit offer appears on the 5th and 30th
		// finish if the kit has not been bought.
		int raceFinishCounter = PlayerPrefs.GetInt("Temp.RaceCounter", 0);
		raceFinishCounter++;
		PlayerPrefs.SetInt("Temp.RaceCounter", raceFinishCounter);

		if(raceFinishCounter == 5 || raceFinishCounter == 30) {
			if(!Shop.IsStarterKitPurchased()) {
				WindowsExt.ShowShopStarterKit(null, null);
			}
		}

		ItemShareController.TryToUse();

		if(onEndShow != null) {
			onEndShow();
		}
	}

	/// <summary>
	/// Reads nitro and offroad times from the current car's data and re-enables distance counting.
	/// It is called both at start and at every restart.
	/// </summary>
	private static void SetCarParameters() {
		int currentCarId = UserData.GetCurrentCar();
		CarsInfo.Item currentCar = Cars.GetCar(currentCarId);

		Nitro.SetTime(currentCar.nitro);
		Offroad.SetTime(currentCar.offroad);

		ResumeDistanceTrick();
	}

	/// <summary>
	/// Waits three frames before resetting state. Nitro and offroad are reset only when the
	/// continue was not free.
	/// </summary>
	private IEnumerator RestartRace_INTERNAL() {
		yield return null;

		yield return null;

		yield return null;

		if(!ContinueRaceWindowEvent.IsFree()) {
			Nitro.Reset();
			Offroad.Reset();
		}

		RegisterRestart();

		GameEventsController.Reset();

		SetCarParameters();

		if(onRestart != null) {
			onRestart();
		}
	}

	/// <summary>
	/// The loader runs WaitLoading, and its callback then turns the race Started. A start dialog
	/// leaves the game paused so the dialog flow can resume it. Multiplayer waits for the server
	/// start and quits on failure, while missions wait for the mission's start show.
	/// </summary>
	private void StartRace_INTERNAL(RaceType raceType) {
		WindowsExt.ShowLoader(GetMapInfo(), WaitLoading, delegate {
			bool hasDialogOnStart = HasDialogOnStart();

			System.Action onStart = delegate {
				if(!hasDialogOnStart) {
					Resume();
				}

				instance.state = State.Started;

				// startTime is taken here rather than in StartRace, so GetSecondsFromStart leaves
				// out the loading time.
				instance.startTime = Time.time;

				RacePlugin.isActive = true;

				if(RaceController.onStart != null) {
					RaceController.onStart();
				}
			};

			if(lastRaceType == RaceType.Multiplayer) {
				Window window = Windows.Show(Windows.Type.MultiplayerStarting);

				ServerCommon.StartRace(() => {
					window.Hide(true);

					onStart();
				}, () => {
					window.Hide(true);

					GameEventsController.Quit(false);
				});
			} else if(raceType == RaceType.Missions) {
				Missions.RegisterStartShowRace(() => {
					onStart();
				});
			} else {
				onStart();
			}
		});
	}

	/// <summary>
	/// Frees unused assets and asks every pool to fill using the variant picked from the lane
	/// count. It then runs Main's loading routine with the loader's progress callback if one is
	/// set, fires onStartShow, and frees assets again.
	/// </summary>
	private IEnumerator WaitLoading(System.Action<float> onProgressReport) {
		yield return Resources.UnloadUnusedAssets();

		yield return null;

		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.VFX, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Police, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.HeavyTraffic, 	lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Traffic, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Trampolines, 	lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Props, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Effects, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.Boosts, 		lastPoolFillType);
		GlobalEvents.OnFillPoolRequired.Call(ObjectPool.PoolType.FinishLines, 	lastPoolFillType);

		if(Main.gameLoadingIEnumerator != null) {
			yield return StartCoroutine(Main.gameLoadingIEnumerator(onProgressReport));
		}

		if(onStartShow != null) {
			onStartShow();
		}

		yield return Resources.UnloadUnusedAssets();

		yield return null;
	}
}
