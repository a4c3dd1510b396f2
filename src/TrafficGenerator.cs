/*
 * Spawns, tracks and releases traffic on the road: cars come from a traffic object pool into the
 * instances list and go back to the pool, or are destroyed, when released. It also creates the
 * player car on the first road block after a reset, links lane neighbours at game start, and
 * manages one opponent car from the garage, which PrepareOpponentCar turns into an AI bot and
 * which is placed either at the start or in place of the next default car.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class TrafficGenerator : MonoBehaviour
{
	/// <summary>
	/// The opponent-related statics and UpdateAll reach the component through this, which Awake
	/// sets.
	/// </summary>
	public static TrafficGenerator instance { get; private set; }

	/// <summary>
	/// Gates SpawnCar unless forced is passed.
	/// </summary>
	private static bool isActive;

	public static void SetActive (bool state)
	{
		isActive = state;
	}

	public static bool IsActive ()
	{
		return isActive;
	}

	/// <summary>
	/// Both are reset to null whenever ReleaseAll runs.
	/// </summary>
	public static Car waitForCar;
	public static RoadBlock waitForRoadBlock;

	/*
	 * Processing
	 */
	
	private TrafficLanesInfo.TrafficLane[] lanes;
	private Car playerCar;
	/// <summary>
	/// True after a reset, so the next road block spawn places the player car at its start.
	/// </summary>
	private bool setupPlayerCar = true;

	public TrafficGeneratorParameters parameters;
	public LinkedList<ITrafficCar> instances = new LinkedList<ITrafficCar>();
	private ObjectPool objectPool;

	/// <summary>
	/// Releases, without effects, only the cars less than 100 units ahead of the player; the
	/// opponent is kept.
	/// </summary>
	public static void DespawnBackwards ()
	{
		GlobalEvents.OnReleaseAllCars.Call (false, true);
	}

	/// <summary>
	/// Through OnReleaseAllCars and ReleaseAll, releases every traffic car except the opponent and
	/// empties the list.
	/// </summary>
	public static void DespawnAll (bool playVFX)
	{
		GlobalEvents.OnReleaseAllCars.Call (playVFX, false);
	}

	public static void UpdateAll()
	{
		foreach (ITrafficCar trafficCar in instance.instances) {
			trafficCar.GetCar().Tick(0f);
		}
	}

	private CarViewGarage opponentInstance = null;

	public static Car GetOpponentCar()
	{
		if (instance.opponentInstance == null)
			return null;
		else 
			return instance.opponentInstance.car;
	}

	/// <summary>
	/// Detaches the garage opponent and readies it for play; in free ride, career and missions it
	/// also gets AI collision and bot components, stays inactive until spawned, and is registered
	/// with the game UI.
	/// </summary>
	public static void PrepareOpponentCar()
	{
		var carGarage = instance.opponentInstance;
		
		if (carGarage != null)
		{
			carGarage.transform.parent = null;
		
			carGarage.SetupCarForGame();

			if (RaceController.lastRaceType ==  RaceController.RaceType.FreeRide || 
				RaceController.lastRaceType == RaceController.RaceType.Career ||
				RaceController.lastRaceType == RaceController.RaceType.Missions)
			{
				var listener = carGarage.gameObject.AddComponent<AICollisionListener>();
				listener.car = carGarage.car;
				listener.collisionPostprocess = carGarage.gameObject.AddComponent<AICollisionPostprocess>();
				listener.animationController = null;
				listener.OnEnable();
		
				// Kept inactive until SpawnBoss activates it.
				carGarage.gameObject.SetActive(false);
		
				carGarage.car.multiplayerControlledByPlayer = true;
		
				var aiBotCar = carGarage.gameObject.AddComponent<AIBotCar>();
				aiBotCar.car = carGarage.car;
				aiBotCar.collider = carGarage.car.collider;
				aiBotCar.collisionListener = listener;
				aiBotCar.Init();
				carGarage.car.aiController = aiBotCar;
		
				var gameUIWindow = Windows.GetWindow(Windows.Type.GameUI);
				if (gameUIWindow != null) 
				{
					gameUIWindow.GetComponent<GameUIWindowEvent>().RegisterOpponent();
				}
			}
		}
	}
	
	/// <summary>
	/// A null argument leaves any earlier opponent registered; a new one resets both spawn flags.
	/// </summary>
	public static void RegisterOpponentCar(CarViewGarage opponentInstance)
	{
		if (opponentInstance == null)
			return;
		
		instance.opponentInstance = opponentInstance;
		instance.opponentCarSpawned = false;
		instance.needToSpawnOpponentCar = false;
	}

	private bool opponentCarSpawned = false;
	private bool needToSpawnOpponentCar = false;

	/// <summary>
	/// In missions and career, with a bot set to spawn on start, the boss appears at once 6 units
	/// to one side of the player, who moves 6 units the other way; otherwise, in those modes and in
	/// free ride, the opponent is queued to replace the next default traffic car.
	/// </summary>
	public static void NeedToShowOpponentCar()
	{
		// Once the opponent is spawned, later calls do nothing until RegisterOpponentCar clears
		// the flag.
		if(instance.opponentCarSpawned)
			return;

		if (RaceController.lastRaceType ==  RaceController.RaceType.FreeRide || 
			RaceController.lastRaceType == RaceController.RaceType.Career ||
			RaceController.lastRaceType == RaceController.RaceType.Missions)
		{
			if (RaceController.lastRaceType == RaceController.RaceType.Missions)
			{
				if (Missions.itemInfo.botInfo.enabled && Missions.itemInfo.botInfo.spawnOnStart)
				{
					ITrafficCar boss = instance.SpawnBoss(PlayerCar.GetCar().roadBlock, PlayerCar.GetCar().distance, 6f);
					boss.GetCar().shift = boss.GetCar().targetShift = 6f;
					PlayerCar.GetCar().shift = PlayerCar.GetCar().targetShift = -6f;
					PlayerCar.GetCar().Tick(0);
					boss.GetCar().Tick(0);
					instance.opponentCarSpawned = true;

					return;
				}
			}
			else if (RaceController.lastRaceType == RaceController.RaceType.Career)
			{
				if (Career.itemInfo.botInfo.enabled && Career.itemInfo.botInfo.spawnOnStart)
				{
					ITrafficCar boss = instance.SpawnBoss(PlayerCar.GetCar().roadBlock, PlayerCar.GetCar().distance, 6f);
					boss.GetCar().shift = boss.GetCar().targetShift = 6f;
					PlayerCar.GetCar().shift = PlayerCar.GetCar().targetShift = -6f;
					PlayerCar.GetCar().Tick(0);
					boss.GetCar().Tick(0);					
					instance.opponentCarSpawned = true;

					return;
				}
			}

			var opponentInstance = instance.opponentInstance;

			if (opponentInstance != null)
			{
				instance.needToSpawnOpponentCar = true;
			}
		}
	}

	/*
	 * Unity
	 */

	private void Awake()
	{
		instance = this;

		GlobalEvents.OnReset.Register (this, OnReset);
		GlobalEvents.OnRoadBlockSpawn.Register (this, OnRoadBlockSpawn);
		GlobalEvents.OnGameStart.Register (this, OnGameStart);
		GlobalEvents.OnFinalize.Register (this, OnFinalize);
		    
		GlobalEvents.OnReleaseAllCars.Register (this, ReleaseAll);

		RaceController.onEnd += OnEndGame;
	}

	private void Start()
	{
		objectPool = ObjectPool.GetPool(ObjectPool.PoolType.Traffic);
	}

	private void OnFinalize()
	{
		Destroy(playerCar.gameObject);
		if (opponentInstance != null)
			Destroy(opponentInstance.gameObject);
	}

	/// <summary>
	/// Gives each lane its shift and links its neighbours, e.g. with three lanes, lane 0 gets right
	/// 1, lane 1 gets left 0 and right 2, and lane 2 gets left 1.
	/// </summary>
	private void OnGameStart()
	{
		lanes = RaceController.GetLanesInfo().lanes;
			
		for (int i = 0; i < lanes.Length; ++i)
			lanes[i].shift = RaceController.GetLanesInfo().GetShift(i, true);
			
		for (int i = 1; i < lanes.Length; ++i) {
			lanes[i].leftLane = lanes[i - 1];
			lanes[i - 1].rightLane = lanes[i];
		}
	}
	
	/*
	 * Helper
	 */
	
	private Car SetupCar(Car instance, RoadBlock roadBlock, float distance, int laneIndex, bool tutorialCar)
	{
		// Places cars without an AIBotCar in the lane index clamped to the valid range, e.g. index
		// 7 with four lanes uses lane 3; cars carrying an AIBotCar are returned as they are.
		if (instance != null) {
			var aiBotCar = instance.GetComponent<AIBotCar>();
			if (aiBotCar == null) {
				
				var currentLane = lanes[NumbersExtensions.Clamped(laneIndex, 0, lanes.Length - 1)];
				
				instance.Setup(roadBlock, currentLane, distance, 0, tutorialCar);

			}
		}
		return instance;
	}

	/// <summary>
	/// Activates the registered opponent, reads its bot settings, opponent player info and car id
	/// for the current race type, places it at the given road block, distance and shift, sets it up
	/// as a boss tied to the player car with a brain step of 30, and shows its opponent panel.
	/// Other race types leave the car id at 0 and the bot info null.
	/// </summary>
	public ITrafficCar SpawnBoss (RoadBlock roadBlock, float distance, float shift)
	{
		ITrafficCar boss = null;

		CarViewGarage view = instance.opponentInstance;

		boss = view.car.aiController;
		
		view.gameObject.SetActive(true);

		ServerCommon.PlayerInfo opponentInfo = null;
		int selectedOpponentCarId = 0;
		int bossBrainStepLength = 30;

		AIBotCar.BotType bossType = AIBotCar.BotType.Default;
		MapItemInfo.BotInfo bossInfo = null;
		
		if (RaceController.lastRaceType == RaceController.RaceType.FreeRide)
		{
			bossInfo = FreeRide.mapInfo.info.freeRideInfo.bossInfo;
			bossType = bossInfo.type;
			opponentInfo = FreeRide.roomInfo.opponent;
			selectedOpponentCarId = FreeRide.roomInfo.opponent.carId;
		}
		else if (RaceController.lastRaceType == RaceController.RaceType.Multiplayer)
		{
			bossInfo = Multiplayer.mapInfo.info.multiplayerInfo.bossInfo;
			bossType = bossInfo.type;
			opponentInfo = Multiplayer.roomInfo.opponent;
			selectedOpponentCarId = Multiplayer.roomInfo.opponent.carId;
		}
		else if (RaceController.lastRaceType == RaceController.RaceType.Career)
		{
			bossInfo = Career.itemInfo.botInfo;
			bossType = bossInfo.type;
			opponentInfo = Career.roomInfo.opponent;
			selectedOpponentCarId = Career.roomInfo.opponent.carId;
		}
		else if (RaceController.lastRaceType == RaceController.RaceType.Missions)
		{
			bossInfo = Missions.itemInfo.botInfo;
			bossType = bossInfo.type;
			opponentInfo = Missions.roomInfo.opponent;
			selectedOpponentCarId = Missions.roomInfo.opponent.carId;
		}
		
		boss.GetCar().Setup(selectedOpponentCarId, roadBlock, distance, shift);
		boss.GetCar().GetComponent<AIBotCar>().SetupBoss(new AIBotCar.BossInfo(bossBrainStepLength, PlayerCar.GetCar(), bossType, bossInfo));
		
		GameUIWindowEvent.ShowOpponentPanel (view.car, opponentInfo);

		return boss;
	}

	/// <summary>
	/// Returns null while inactive unless forced. The type picks a random pooled prefab; a default
	/// car may instead be the queued opponent at the lane's shift or, when no opponent panel car is
	/// recorded, a friend's car. Each non-null result is added to instances and linked to this
	/// generator.
	/// </summary>
	public Car SpawnCar(PresetsPreferences.PresetType.Type prefabType, RoadBlock roadBlock, float distance, int laneIndex,
		bool forced = false, bool tutorialCar = false)
	{
		if (!IsActive() && !forced)
			return null;
		
		ITrafficCar instance = null;
		switch (prefabType) {
		case PresetsPreferences.PresetType.Type.Tram:
			instance = objectPool.InstantiateRandom<AITram>();
			break;
		case PresetsPreferences.PresetType.Type.Truck:
			instance = objectPool.InstantiateRandom<AITruck>();
			break;
		case PresetsPreferences.PresetType.Type.DefaultCar:

			if (needToSpawnOpponentCar && !opponentCarSpawned)
			{
				opponentCarSpawned = true;
				needToSpawnOpponentCar = false;
				
				var currentLane = lanes[NumbersExtensions.Clamped(laneIndex, 0, lanes.Length - 1)];

				instance = SpawnBoss(roadBlock, distance, currentLane.shift);

				break;
			}
			else
			{
				if (OpponentPanel.lastCar == null)
				{
					ServerCommon.PlayerInfo opponentInfo;
					var friendCarForSpawn = FriendsController.GetCarForSpawn(out opponentInfo);

					if (friendCarForSpawn != null)
					{
						instance = friendCarForSpawn.aiController;
						friendCarForSpawn.gameObject.SetActive(true);
						var currentLane = lanes[NumbersExtensions.Clamped(laneIndex, 0, lanes.Length - 1)];
						instance.GetCar().Setup(opponentInfo.carId, roadBlock, distance, currentLane.shift);
						GameUIWindowEvent.ShowOpponentPanel (friendCarForSpawn, opponentInfo);
						break;
					}
				}

				if (instance == null)
					instance = objectPool.InstantiateRandom<AIDefaultCar>();
				break;
			}
		case PresetsPreferences.PresetType.Type.Springboard:
			instance = objectPool.InstantiateRandom<AITrampoline>();
			break;
		}
		// Types without a case leave instance null and spawn nothing.
		if (instance == null)
			return null;
		instance.trafficGenerator = this;
		instances.AddLast(instance);
		instance.GetCar().aiController = instance;
		return SetupCar(instance.GetCar(), roadBlock, distance, laneIndex, tutorialCar);
	}

	/// <summary>
	/// Unlinks the car and returns it to the pool, destroying its object when the pool does not
	/// take it.
	/// </summary>
	public void ReleaseCar<T>(T car) where T : Component, ITrafficCar
	{
		instances.Remove(car);
		if (!objectPool.Destroy(car))
			Destroy(car.GetCar().gameObject);
	}

	/// <summary>
	/// When the race ends, destroys the opponent's object and removes its car from the list.
	/// </summary>
	private void OnEndGame()
	{
		if (instance.opponentInstance != null)
		{
			Destroy(instance.opponentInstance.gameObject);
			instances.Remove(instance.opponentInstance.car as ITrafficCar);
		}
	}

	/// <summary>
	/// Does nothing without a player car. The opponent is never released, though a full release
	/// still drops it from the list; effects play on each other car even when a backwards-only pass
	/// then keeps it. A full release clears the list at the end, while backwards-only removes
	/// entries one by one.
	/// </summary>
	private void ReleaseAll(bool playVFX, bool backwardsOnly)
	{
		if (PlayerCar.GetCar() == null)
			return;

		const float backwards = 100f;
		var playerCar = PlayerCar.GetCar().transform;

		// Iterates a copy because entries are removed inside the loop.
		foreach (var instance in instances.ToArray())
		{
			var instanceTransform = instance.GetCar().transform;

			if (TrafficGenerator.instance.opponentInstance != null && TrafficGenerator.instance.opponentInstance.car == instance.GetCar())
				continue;

			if (playVFX)
				EffectsManager.PlayBump(instanceTransform);

			if (backwardsOnly)
			{
				// Cars 100 or more units ahead of the player stay, e.g. with the player at z 50, a
				// car at z 150 is kept and one at z 149 is released.
				if (playerCar.position.z + backwards <= instanceTransform.position.z)
					continue;
			}

			if (!objectPool.Destroy(instance as Component))
				Destroy(instanceTransform.gameObject);

			if (backwardsOnly)
				instances.Remove(instance);
		}

		waitForCar = null;
		waitForRoadBlock = null;
		
		if (!backwardsOnly)
			instances.Clear();
	}

	/// <summary>
	/// Releases all traffic and arms the player car setup for the next road block.
	/// </summary>
	private void OnReset()
	{
		ReleaseAll(false, false);
		setupPlayerCar = true;
	}

	/// <summary>
	/// Each spawned road block is bound to this generator, and the player car is created on first
	/// need. Only the first block after a reset places the player car; with an opponent registered,
	/// it also calls NeedToShowOpponentCar when the mission or career settings say to spawn on
	/// start, then announces the player car spawn.
	/// </summary>
	private void OnRoadBlockSpawn(RoadBlock roadBlock)
	{
		roadBlock.Setup(this);
		
		if (playerCar == null)
			playerCar = CreatePlayerCar();
		
		if (setupPlayerCar)
		{
			playerCar.Setup(UserData.GetCurrentCar(), roadBlock, 0, 0);
			if (opponentInstance != null)
			{
				if (RaceController.lastRaceType == RaceController.RaceType.Missions)
				{
					if (Missions.itemInfo.botInfo.enabled && Missions.itemInfo.botInfo.spawnOnStart)
					{
						NeedToShowOpponentCar();
					}
				}
				else if (RaceController.lastRaceType == RaceController.RaceType.Career)
				{
					if (Career.mapInfo.info.careerInfo.bossInfo.enabled &&
					    Career.mapInfo.info.careerInfo.bossInfo.spawnOnStart)
					{
						NeedToShowOpponentCar();
					}
				}
			}
			
			GlobalEvents.OnPlayerCarSpawn.Call(playerCar);
			setupPlayerCar = false;
		}
	}

	/// <summary>
	/// Uses the selected garage car view, readied for play, as the player car.
	/// </summary>
	private Car CreatePlayerCar()
	{
		var carView = Main.GetSelectedCarInstance();
		
		carView.SetupCarForGame();

		return carView.car;
	}
}
