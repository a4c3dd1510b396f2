/*
 * Drives a traffic car that can make random lane changes and returns itself to its
 * TrafficGenerator at the end of the road or when its road block is released. Setup runs on race
 * start: it takes the game-time tweener, subscribes to road-block release and loads the AI
 * properties. OnEnable schedules one turn attempt after minimumTurnInterval, but only once those
 * properties exist. Virtual hooks let subclasses react to per-frame updates, resets, collision
 * toggling and player crashes.
 */
using System;
using UnityEngine;

public class AICar : MonoBehaviour, ITrafficCar
{
    public TrafficGenerator trafficGenerator { get; set; }
    public Car car;
    public PresetsPreferences.PresetType.Type type;
    public AICollisionListener collisionListener;

    public bool lockLeftTurn;
    public bool lockRightTurn;
    public bool canTurn;
    public float releaseDistance = 30f;
    public float freeSpaceForTurn = 20f;

    private GameplayInfo.AICarProperties aiCarProperties;
    private ME.Tweener tweener;

    /// <summary>
    /// Each read draws a new random value, so a turn happens only when the draw beats
    /// turnRandomThreshold.
    /// </summary>
    private bool shouldTurn
    {
        get
        {
            return canTurn && NumbersExtensions.Random(1f) > aiCarProperties.turnRandomThreshold;
        }
    }

    /// <summary>
    /// Disabled cars ignore the event. Only a release of this car's own road block releases it.
    /// </summary>
    private void OnRoadBlockRelease(RoadBlock roadBlock)
    {
        if(!enabled)
        {
            return;
        }

        if (roadBlock == car.roadBlock)
        {
            Release();
        }
    }

    /// <summary>
    /// Empty hooks for subclasses, called from global events and from OnEnable.
    /// </summary>
    public virtual void OnSetCollisionsActive(bool state)
    {
    }

    public virtual void OnPlayerCarCrash(Car playerCar)
    {
    }

    public virtual void OnReset()
    {
    }

    /// <summary>
    /// Setup is deferred to the race start event, so aiCarProperties and tweener stay null until
    /// the race begins.
    /// </summary>
    public void Awake()
    {
        RaceController.onStart += Setup;
        GlobalEvents.OnSetCollisionsActive.Register(this, OnSetCollisionsActive);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
    }

    public void OnDestroy()
    {
        RaceController.onStart -= Setup;
        GlobalEvents.OnRoadBlockRelease.Unregister(OnRoadBlockRelease);

        if(tweener != null)
        {
            tweener.removeTweens(this);
        }
    }

    public void Setup()
    {
        tweener = TweenerGlobal.gameTimeInstance;

        GlobalEvents.OnRoadBlockRelease.Register(this, OnRoadBlockRelease);

        var info = RaceController.GetGameplayInfo();
        if (info == null)
        {
            return;
        }

        aiCarProperties = info.aiCarProperties;
    }

    /// <summary>
    /// Only lanes running the same direction and not locked can be chosen. The shift is drawn
    /// uniformly between the allowed bounds, so with only the left lane free it falls in -5..0, and
    /// with neither it is 0.
    /// </summary>
    private void TryTurn()
    {
        if (RaceController.IsPaused()) return;
        if (!RaceController.IsStarted()) return;
        if (!shouldTurn) return;

        bool canTurnLeft = car.lane.leftLane != null && car.lane.leftLane.reverse == car.lane.reverse && !lockLeftTurn;
        bool canTurnRight = car.lane.rightLane != null && car.lane.rightLane.reverse == car.lane.reverse && !lockRightTurn;

        float turnLeftShift = canTurnLeft ? -5f : 0f;
        float turnRightShift = canTurnRight ? 5f : 0f;

        car.SwitchLane(UnityEngine.Random.Range(turnLeftShift, turnRightShift));
    }

    /// <summary>
    /// Turn locks stay on until the next OnEnable clears them.
    /// </summary>
    public void Brake()
    {
        lockLeftTurn = true;
        lockRightTurn = true;
        car.targetSpeed = 0f;
    }

    /// <summary>
    /// Schedules a single TryTurn, tagged with this car so OnDisable and OnDestroy can cancel it.
    /// </summary>
    private void OnEnable()
    {
        if (canTurn && aiCarProperties != null)
        {
            tweener.addTween(this, aiCarProperties.minimumTurnInterval).onComplete((self) => { self.TryTurn(); }).tag(this);
        }

        lockLeftTurn = lockRightTurn = false;
        OnReset();
    }

    private void OnDisable()
    {
        if (canTurn && tweener != null)
        {
            tweener.removeTweens(this);
        }
    }

    /// <summary>
    /// A car past the end of its road is released, and OnUpdate still runs in that same frame.
    /// </summary>
    private void Update()
    {
        if (RaceController.IsPaused()) return;
        if (!RaceController.IsStarted()) return;
        if (car.distanceToEnd < 0) Release();
        OnUpdate();
    }

    public virtual void OnUpdate()
    {

    }
    /// <summary>
    /// The car is returned to the generator only when one has been assigned.
    /// </summary>
    public void Release()
    {
        car.OnRelease();
        if (trafficGenerator != null) trafficGenerator.ReleaseCar(this);
    }
    public Car GetCar()
    {
        return car;
    }
    public AICollisionListener GetCollisionListener()
    {
        return collisionListener;
    }
    public PresetsPreferences.PresetType.Type GetPresetType()
    {
        return type;
    }
}
