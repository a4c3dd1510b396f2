using System.Collections.Generic;
using UnityEngine;

// The police helicopter: flies along the road ahead of the player and fires rockets at the lane the player is in.
// A rocket lands rocketFlightTime later beside the player: within hitRadius of its lane it crashes the player, and it
// knocks away the traffic there. Outliving its rockets, or overtaking it by policeHelicopterReleaseDistance, evades it.
public class PoliceHelicopter : MonoBehaviourExt, PoliceController.IPoliceEntity
{
    public Car car;
    public Transform rocketTarget;
    public float attackInterval = 4f;
    public float rocketFlightTime = 1.5f;
    public float hitRadius = 2f;
    public float hitLength = 8f;
    public int rocketsEasy = 3;
    public int rocketsHard = 5;

    public bool hard;

    private class Rocket
    {
        public float shift;
        public float time;
    }

    private PoliceController policeController;
    private GameplayInfo.PoliceProperties properties;
    private readonly List<Rocket> rockets = new List<Rocket>();
    private float attackTimer;
    private int rocketsFired;
    private float startShift;
    private bool inited;
    private bool attacking;

    private void Awake()
    {
        if (rocketTarget == null)
        {
            rocketTarget = new GameObject("RocketTarget").transform;
        }
        rocketTarget.parent = null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (rocketTarget != null)
        {
            Destroy(rocketTarget.gameObject);
        }
    }

    public void SetHard() { hard = true; }

    public void SetEasy() { hard = false; }

    public void Setup(PoliceController policeController, RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float shift)
    {
        startShift = shift;
        this.policeController = policeController;
        properties = RaceController.GetGameplayInfo().policeProperties;

        Car player = PlayerCar.GetCar();
        float dist = distance + properties.policeHelicopterSpawnOffset;
        RoadBlock block = roadBlock;
        while (block != null && dist > block.length && block.GetNextRoadBlock() != null)
        {
            dist -= block.length;
            block = block.GetNextRoadBlock();
        }

        if (block == null)
        {
            policeController.ReleaseEntity(this, shift);
            return;
        }

        car.Setup(block, lane ?? player.GetClosestTrafficLane(), dist, shift.Abs() > 0f ? shift : player.shift);
        car.movementDirection = 1f;
        car.speed = car.targetSpeed = player.speed;

        rockets.Clear();
        attackTimer = 0f;
        rocketsFired = 0;
        attacking = true;

        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnReset.Register(this, Reset);
        GlobalEvents.OnReleaseAllCars.Register(this, ResetAll);

        inited = true;
    }

    public float GetSpawnInterval() { return properties.policeHelicopterSpawnInterval; }

    public bool IsCollide(ME.MECollider collider) { return car.collider != null && car.collider.Intersects(collider); }

    public Car GetCar() { return car; }

    // Something struck it: it gives up the attack and leaves
    public void Crash()
    {
        Finish(false);
    }

    private void Update()
    {
        if (!inited || !RaceController.IsStarted() || RaceController.IsPaused())
        {
            return;
        }

        Car player = PlayerCar.GetCar();
        float ahead = Car.GetSignedDistance(player, car);
        if (float.IsNaN(ahead) || -ahead > properties.policeHelicopterReleaseDistance)
        {
            Finish(true);
            return;
        }

        // holds spawn offset ahead of the player, flies at attack speed when the player comes closer
        car.targetSpeed = ahead >= properties.policeHelicopterSpawnOffset
            ? Mathf.Min(player.speed, properties.policeHelicopterAttackSpeed)
            : properties.policeHelicopterAttackSpeed;

        float deltaTime = Time.deltaTime;
        int rocketsCount = hard ? rocketsHard : rocketsEasy;

        if (attacking && rocketsFired < rocketsCount)
        {
            attackTimer += deltaTime;
            if (attackTimer >= (hard ? attackInterval * 0.5f : attackInterval))
            {
                attackTimer = 0f;
                rocketsFired++;
                rockets.Add(new Rocket { shift = player.shift });
                EffectsManager.PlayHelicopterRocket(transform);
            }
        }

        var landed = new List<Rocket>();
        foreach (Rocket rocket in rockets)
        {
            rocket.time += deltaTime;
            if (rocket.time >= rocketFlightTime)
            {
                landed.Add(rocket);
            }
        }
        foreach (Rocket rocket in landed)
        {
            rockets.Remove(rocket);
            Land(rocket, player);
            if (!inited || !attacking)
            {
                return;
            }
        }

        if (rocketsFired >= rocketsCount && rockets.Count == 0)
        {
            Finish(true);
        }
    }

    private void Land(Rocket rocket, Car player)
    {
        rocketTarget.position = player.roadBlock.CalculatePointByDistance(player.distance) + Vector3.right * rocket.shift;
        EffectsManager.PlayHelicopterHit(rocketTarget);

        var hits = new List<ITrafficCar>();
        foreach (ITrafficCar trafficCar in TrafficGenerator.instance.instances)
        {
            Car target = trafficCar.GetCar();
            if (!target.enabled || Mathf.Abs(target.shift - rocket.shift) >= hitRadius)
            {
                continue;
            }
            float along = Car.GetSignedDistance(player, target);
            if (!float.IsNaN(along) && Mathf.Abs(along) < hitLength)
            {
                hits.Add(trafficCar);
            }
        }

        foreach (ITrafficCar trafficCar in hits)
        {
            Car target = trafficCar.GetCar();
            target.Crash();
            AICollisionListener listener = trafficCar.GetCollisionListener();
            if (listener != null)
            {
                listener.AddImpulse(null, target.shift >= rocket.shift ? 1f : -1f, CollisionZone.Side);
            }
            GlobalEvents.OnPoliceHelicopterHitTraffic.Call(trafficCar);
        }

        if (player.enabled && Mathf.Abs(player.shift - rocket.shift) < hitRadius)
        {
            GlobalEvents.OnPlayerCarCrash.Call(player);
            GlobalEvents.OnPoliceEntityCatchPlayer.Call(this);
        }
    }

    private void OnPlayerCarCrash(Car playerCar)
    {
        attacking = false;
        rockets.Clear();
    }

    private void ResetAll(bool playVFX, bool backwardsOnly) { Reset(); }

    private void Reset()
    {
        Finish(false);
    }

    private void Finish(bool evade)
    {
        if (!inited)
        {
            return;
        }
        inited = false;
        rockets.Clear();

        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCarCrash);
        GlobalEvents.OnReset.Unregister(Reset);
        GlobalEvents.OnReleaseAllCars.Unregister(ResetAll);

        if (evade)
        {
            GlobalEvents.OnPoliceEntityEvade.Call(this);
        }

        policeController.ReleaseEntity(this, startShift);
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }
}
