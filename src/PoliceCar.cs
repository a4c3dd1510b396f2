/*
 * A pooled police car that chases the player's car. Setup places it relative to the player plus a
 * spawn offset, steps back one road block when that lands behind the current block, matches the
 * player's normal speed and subscribes to crash, reset and release events. Each unpaused frame
 * Update steers target speed and lateral shift toward the player and, once close enough, tests
 * contact with the player and with traffic. Touching traffic calls Crash, which plays an animation
 * and finishes the car after releaseDelay. Finish and Reset unsubscribe the events and hand the
 * car back to the PoliceController, which then schedules the next spawn.
 */
using com.welretec.ProtectorPursuit;
using com.welretec.ProtectorPursuit.Animation;
using UnityEngine;

public class PoliceCar : MonoBehaviour, PoliceController.IPoliceEntity
{
    /// <summary>
    /// Length, in game time, of the tween between Crash and the call to Finish.
    /// </summary>
    public float releaseDelay = 3f;
    public   Car                         car;

    [SerializeField] private PoliceCarAnimationController animationController;
    private PoliceController policeController;
    private GameplayInfo.PoliceProperties properties;
    /// <summary>
    /// Set only at the end of a successful Setup and cleared by Crash; it gates both Update and
    /// Crash, so a car released early in Setup never steers.
    /// </summary>
    private bool inited;
    /// <summary>
    /// Lateral offset from the player given at spawn. It is added to every shift target and passed
    /// back on release so the respawned car keeps the same offset.
    /// </summary>
    private float startShift;

    /// <summary>
    /// When set, Update doubles both steering lerp rates and the speed margin allowed above the
    /// player's normal speed.
    /// </summary>
    public bool hard;

    public void SetHard() { hard = true; }


    public void SetEasy() { hard = false; }

    public void Setup(PoliceController policeController, RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float shift)
    {
        startShift = shift;
        this.policeController = policeController;
        properties = RaceController.GetGameplayInfo().policeProperties;

        // Example: player distance 10 and offset -30 give -20, so the previous block is used and
        // dist becomes its length minus 20, e.g. 100 - 20 = 80.
        float dist = distance + properties.policeCarSpawnOffset;
        RoadBlock block = dist > 0f ? roadBlock : roadBlock.GetPreviousRoadBlock();

        // With no previous block the car is released at once, which also queues a new spawn
        // attempt.
        if (block == null)
        {
            policeController.ReleaseEntity(this, shift);
            return;
        }

        dist = dist > 0f ? dist : block.length + dist;

        car.Setup(block, lane, dist, shift);
        car.speed = car.targetSpeed = PlayerCar.GetCar().normalSpeed;

        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnReset.Register(this, Reset);
        GlobalEvents.OnReleaseAllCars.Register(this, ResetAll);

        inited = true;
    }

    public float GetSpawnInterval() { return properties.policeCarSpawnInterval; }

    void Update()
    {
        if (!inited)
            return;

        if (RaceController.IsPaused())
            return;

        var player = PlayerCar.GetCar();
        // The speed formula below treats a positive value as the player being ahead, so beyond
        // policeCarReleaseDistance the car has been left behind and is finished as an evade.
        float dist = Car.GetSignedDistance(car, player) - 5;

        if (dist > properties.policeCarReleaseDistance)
        {
            Finish(this);
            return;
        }
        float distMult = 1;
        if (hard)
        {
            distMult = 2f;
        }
        if (dist.Abs() < properties.policeCarDistanceFar)
        {
            car.targetSpeed    = player.normalSpeed + 1f;
            // Mathf.Lerp clamps t to [0,1], so with a small frame-scaled t the target mostly
            // follows the player's current shift, leaning slightly toward the shift the player is
            // heading for.
            car.targetShift    = Mathf.Lerp(player.shift, player.targetShift, Time.deltaTime * properties.policeCarShiftCoefficient * distMult) + startShift;
        }
        else
        {
            // Example: normalSpeed 20, dist 50, catch-up time 5 gives 30, inside the easy clamp
            // [0, 30]; a hard car may reach 40. A dist of -100 gives 0, the lower bound.
            car.targetSpeed = (player.normalSpeed + dist / properties.policeCarCatchUpTime).Clamped(0, player.normalSpeed + 10 * distMult);
            car.targetShift = Mathf.Lerp(player.shift, player.targetShift, Time.deltaTime * properties.policeCarFarShiftCoefficient * distMult) + startShift;
        }

        // Contacts are only tested once dist is at or below policeCarCheckCollisionsDistance.
        if (dist <= properties.policeCarCheckCollisionsDistance)
            CheckCollisions(TrafficGenerator.instance.instances, player);
    }

    private void CheckCollisions(System.Collections.Generic.IEnumerable<ITrafficCar> targets, Car playerCar)
    {
        if (playerCar.collider.Intersects(car.collider))
        {
            // The catch event is raised on every overlapping frame, the crash event only while the
            // player car is still enabled.
            if (playerCar.enabled)
                GlobalEvents.OnPlayerCarCrash.Call(playerCar);

            GlobalEvents.OnPoliceEntityCatchPlayer.Call(this);
        }
        else
        {
            foreach (ITrafficCar target in targets)
                if (target.GetCar().collider.Intersects(car.collider))
                {
                    // The first overlapping traffic car crashes this car and ends the scan.
                    Crash();
                    break;
                }
        }
    }

    public bool IsCollide(ME.MECollider collider) { return car.collider.Intersects(collider); }

    public Car GetCar() { return car; }

    public void Crash()
    {
        if (!inited)
            return;

        EffectsManager.PlayBump(transform);
        // Clearing inited and disabling the car stops Update and turns any further Crash call into
        // a no-op.
        inited                             = false;
        car.enabled                        = false;

        animationController.Play();
        // Earlier tweens tagged with this car are removed, so only one pending finish exists.
        TweenerGlobal.gameTimeInstance.removeTweens(this);
        TweenerGlobal.gameTimeInstance.addTween(this, releaseDelay, 0, 1)
                     .onComplete(Finish)
                     .tag(this);
    }

    private static void Finish(PoliceCar policeCar) { Finish(policeCar, true); }

    private static void Finish(PoliceCar policeCar, bool evade)
    {
        // An inactive object has already been returned to the pool, so a second Finish does
        // nothing.
        if (!policeCar.gameObject.activeSelf)
            return;

        if (evade)
            GlobalEvents.OnPoliceEntityEvade.Call(policeCar);

        policeCar.Reset();
    }

    private void ResetAll(bool playVFX, bool backwardsOnly) { Reset(); }

    private void Reset()
    {
        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCarCrash);
        GlobalEvents.OnReset.Unregister(Reset);
        GlobalEvents.OnReleaseAllCars.Unregister(ResetAll);

        TweenerGlobal.gameTimeInstance.removeTweens(this);
        policeController.ReleaseEntity(this, startShift);
        // The pooled object is moved to the origin after it has been handed back.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    private void OnPlayerCarCrash(Car playerCar) { }
}
