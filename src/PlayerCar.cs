/*
 * Holds the player's car behind a static instance that other components read through GetCar.
 * Global events set it up and manage its lifetime: spawn assigns the car and traffic settings,
 * crash stops it, restart re-enables it at the last crash point, and reset resets it. Each frame
 * it moves the oncoming-traffic spawn distance ahead of the car on the current and next road
 * block. Combo speed deltas accumulate into the car's visual speed delta, clamped to plus or minus
 * 10.
 */
using UnityEngine;

public class PlayerCar : MonoBehaviour
{
    public Car car;
    
    /// <summary>
    /// Set in Awake; the last PlayerCar to wake is the one GetCar returns.
    /// </summary>
    private static PlayerCar instance;

    private GameplayInfo.TrafficProperties properties;

    private float currentSpeedDelta;

    public static Car GetCar()
    {
        return instance.car;
    }

    void Awake()
    {
        instance = this;

        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnReset.Register(this, OnReset);
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
        GlobalEvents.OnGameRestart.Register(this, OnGameRestart);

        InputController.onInputUpdate += OnInputUpdate;

        RaceController.onEnd += OnEndRace;

        GameEventsController.onRegisterId += OnRegisterId;
        GameEventsController.onRegisterTimeStart += OnRegisterStart;
        GameEventsController.onRegisterValueStart += OnRegisterStart;
    }

    void Update()
    {
        if (RaceController.IsPaused())
            return;

        if (car == null || !car.enabled || car.roadBlock == null)
            return;

        // The next block measures distance from its own start, so the current block's length is
        // subtracted: distance 80, spawn distance 50, length 100 gives 130 here and 30 for the
        // next block.
        car.roadBlock.UpdateSpawnDistance(car.distance + properties.distanceToSpawnOncomingTraffic);
        var nextRoadBlock = car.roadBlock.GetNextRoadBlock();
        if (nextRoadBlock != null)
        {
            nextRoadBlock.UpdateSpawnDistance(car.distance + properties.distanceToSpawnOncomingTraffic - car.roadBlock.length);
        }
    }

    private void OnRegisterStart(TaskInfo.Id id)
    {
        var info = Combo.GetIdInfo(id);
        if (info == null) return;
        // Combos that are not Once apply on start events, while Once combos apply in OnRegisterId,
        // so each combo type is counted by only one path.
        if (info.type != CombosInfo.Item.Type.Once)
        {
            RegisterId_INTERNAL(info);
        }
    }

    private void OnRegisterId(TaskInfo.Id id, int value)
    {
        var info = Combo.GetIdInfo(id);
        if (info == null) return;

        if (info.type == CombosInfo.Item.Type.Once)
        {
            RegisterId_INTERNAL(info);
        }
    }

    private void RegisterId_INTERNAL(CombosInfo.Item info)
    {
        var delta = info.GetSpeedDelta();
        // A zero delta changes nothing and leaves the car's value untouched.
        if (delta == 0) return;
        currentSpeedDelta += delta;

        // Clamp example: 8 plus 5 gives 13, stored as 10; -12 becomes -10.
        if (Mathf.Abs(currentSpeedDelta) > 10.0f)
        {
            currentSpeedDelta = Mathf.Sign(currentSpeedDelta) * 10.0f;
        }

        car.speedVisualDelta = currentSpeedDelta;
    }

    void OnPlayerCarSpawn(Car playerCar)
    {
        car = playerCar;
        car.isPlayerCar = true;

        GameplayInfo gameProperties = RaceController.GetGameplayInfo();
        if (gameProperties == null)
            return;

        // Without gameplay info, properties keeps its previous value.
        properties = gameProperties.trafficProperties;
    }

    void OnEndRace()
    {
    }

    // the wheel and the tilt give -1..1; Car.Turn takes 0..1 with 0.5 straight ahead
    void OnInputUpdate(float value)
    {
        if (car != null)
            car.Turn(value * 0.5f + 0.5f);
    }

    void OnGameRestart()
    {
        TrafficGenerator.DespawnBackwards();

        // Both shift and targetShift take the crash point's lane position so the car resumes there
        // without steering toward an old target.
        float shift = CrashVisual.lastPoint.shift;

        car.enabled = true;
        car.shift = shift;
        car.targetShift = shift;
        car.ResetAcceleration();
    }

    void OnReset()
    {
        car.Reset();
    }

    void OnPlayerCarCrash(Car crashedCar)
    {
        car.speed = 0.0f;
        car.Crash();
    }
}
