/*
 * Spawns, tracks and respawns police entities for the single scene instance set in Awake, which
 * the static helpers use. Star changes choose what to spawn. SpawnEntity takes an entity from the
 * police pool, places it relative to the player, picks hard or easy and adds it to the static
 * items list used for collision queries. Failed spawns and releases queue retries on the tweener
 * under spawnScheduleTag. Road blocks are requested through two flags that are consumed when a
 * road block controller reports ready. A game restart holds spawning for spawnDelay, and finalize
 * clears the list and the pending tweens.
 */
using System;
using System.Collections.Generic;
using com.welretec.ProtectorPursuit;
using UnityEngine;
using Random = UnityEngine.Random;

public class PoliceController : MonoBehaviour
{
    public float       spawnDelay = 10f;

    public   ME.Tweener tweener;

    public interface IPoliceEntity
    {
        void Setup(PoliceController policeController, RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float shift);
        void SetEasy();
        void SetHard();

        bool  IsCollide(ME.MECollider collider);
        float GetSpawnInterval();
        Car   GetCar();
        void  Crash();
    }

    /// <summary>
    /// Cleared by a player crash and during the restart delay; while false every spawn attempt
    /// turns into a retry.
    /// </summary>
    private bool canSpawn = true;
    /// <summary>
    /// Turned on by SpawnRoadBlock and only turned off in OnFinalize.
    /// </summary>
    private bool canSpawnRoadBlocks;
    /// <summary>
    /// One-shot request: consumed when a controller spawns a block and re-armed after the road
    /// block interval or the restart delay.
    /// </summary>
    private bool shouldSpawnRoadBlocks;

    /// <summary>
    /// Distinct tag objects let the restart delay and the scheduled spawns be cancelled separately.
    /// </summary>
    private object spawnDelayTag    = "SpawnDelay";
    private object spawnScheduleTag = "Schedule";

    /// <summary>
    /// Static so CheckCollisions works without an instance; entries leave through ReleaseEntity or
    /// OnFinalize.
    /// </summary>
    private static List<IPoliceEntity> items = new List<IPoliceEntity>();
    private static PoliceController instance;

    private void Awake()
    {
        GlobalEvents.OnFinalize.Register(this, OnFinalize);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnPoliceRoadBlockControllerReady.Register(this, OnPoliceRoadBlockControllerReady);
        GlobalEvents.OnPoliceRoadBlockControllerFinish.Register(this, OnPoliceRoadBlockControllerFinish);
        GlobalEvents.OnGameRestart.Register(this, OnGameRestart);

        instance = this;
    }

    private void OnEnable() { PoliceStars.onChangeStar += OnChangeStar; }

    private void OnDisable() { PoliceStars.onChangeStar -= OnChangeStar; }

    /// <summary>
    /// Returns the first entity whose IsCollide is true, or false with a null entity; road blocks
    /// never match because their IsCollide returns false.
    /// </summary>
    public static bool CheckCollisions(ME.MECollider collider, out IPoliceEntity entity)
    {
        entity = null;
        foreach (IPoliceEntity item in items)
            if (item.IsCollide(collider))
            {
                entity = item;
                return true;
            }

        return false;
    }

    /// <summary>
    /// Needs Awake to have set instance. forced skips only the traffic-active check, not canSpawn
    /// or the race-started check.
    /// </summary>
    public static void SpawnCar(bool forced = false) { instance.SpawnEntity<PoliceCar>(instance.spawnDelay, 0, forced); }

    public static void SpawnHelicopter(bool forced = false) { instance.SpawnEntity<PoliceHelicopter>(instance.spawnDelay, 0, forced); }


    public static void SpawnRoadBlock()
    {
        instance.canSpawnRoadBlocks   = true;
        instance.shouldSpawnRoadBlocks = true;
    }

    private void OnPoliceRoadBlockControllerFinish(PoliceRoadBlockController roadBlockController)
    {
        // After a block is released, wait its interval, then re-arm the request only if road
        // blocks are still allowed.
        tweener.addTween(this,
                         roadBlockController.GetSpawnInterval(),
                         0,
                         1)
               .onComplete(self => { self.shouldSpawnRoadBlocks = canSpawnRoadBlocks; })
               .tag(spawnScheduleTag);
    }

    private void OnPoliceRoadBlockControllerReady(PoliceRoadBlockController roadBlockController)
    {
        // The controller on the player's current block is skipped. A failed spawn leaves the
        // request set for the next ready controller.
        if (canSpawnRoadBlocks && shouldSpawnRoadBlocks && PlayerCar.GetCar().roadBlock.gameObject != roadBlockController.gameObject)
            shouldSpawnRoadBlocks = !roadBlockController.SpawnEntity();
    }

    private void OnPlayerCarCrash(Car playerCar) { canSpawn = false; }

    private void OnGameRestart()
    {
        canSpawn              = false;
        shouldSpawnRoadBlocks = false;

        tweener.removeTweens(spawnDelayTag);
        tweener.addTween(this, spawnDelay, 0, 1)
               .onComplete(self =>
               {
                   self.canSpawn              = true;
                   self.shouldSpawnRoadBlocks = self.canSpawnRoadBlocks;
               })
               .tag(spawnDelayTag);
    }

    private void OnFinalize()
    {
        items.Clear();

        tweener.removeTweens(spawnDelayTag);
        tweener.removeTweens(spawnScheduleTag);

        canSpawnRoadBlocks     = false;
        shouldSpawnRoadBlocks = false;
    }

    /// <summary>
    /// Star 1 and any unlisted index spawn one car. Star 4 adds a second helicopter at shift 30,
    /// and star 5 adds two cars at -5 and 5.
    /// </summary>
    private void OnChangeStar(int starIndex)
    {
        switch (starIndex)
        {
            case 1:
            default:
                SpawnEntity<PoliceCar>(spawnDelay);
                break;

            case 2:
                SpawnRoadBlock();
                break;

            case 3:
                SpawnEntity<PoliceHelicopter>(spawnDelay);
                break;

            case 4:
                SpawnEntity<PoliceHelicopter>(spawnDelay);
                SpawnEntity<PoliceHelicopter>(spawnDelay, 30f);
                break;

            case 5:
                SpawnEntity<PoliceCar>(spawnDelay, -5f);
                SpawnEntity<PoliceCar>(spawnDelay, 5f);
                SpawnEntity<PoliceHelicopter>(spawnDelay);
                SpawnEntity<PoliceHelicopter>(spawnDelay, 30f);
                break;
        }
    }

    /// <summary>
    /// nextRespawnAttempt is only tested for being positive; a queued retry always waits
    /// spawnDelay.
    /// </summary>
    private bool SpawnEntity<T>(float nextRespawnAttempt, float shift = 0f, bool forced = false) where T : Component, IPoliceEntity
    {
        if (!RaceController.IsStarted())
            return false;

        if (!canSpawn || (!forced && !TrafficGenerator.IsActive()))
        {
            if (nextRespawnAttempt > 0)
                ScheduleSpawn<T>(spawnDelay, shift);

            return false;
        }

        // A null result (no instance from the pool) is treated like a blocked spawn and retried.
        var policeCar = ObjectPool.GetPool(ObjectPool.PoolType.Police).InstantiateRandom<T>();
        if (policeCar == null)
        {
            if (nextRespawnAttempt > 0)
                ScheduleSpawn<T>(spawnDelay, shift);

            return false;
        }

        Car player = PlayerCar.GetCar();
        policeCar.Setup(this, player.roadBlock, player.lane, player.distance, shift);
        int count = PoliceStars.GetCount();


        // Example: max 5 stars and count 2 give Random.Range(0, 5), a 1 in 5 chance of hard; at
        // count 5 it is Range(0, 2), 1 in 2. Below two stars an entity is always easy.
        if (count >= 2 && Random.Range(0, (PoliceStars.GetMaxCount() - count) + 2) == 0)
            policeCar.SetHard();
        else
            policeCar.SetEasy();

        items.Add(policeCar);
        GlobalEvents.OnPoliceEntitySpawn.Call(policeCar);
        return true;
    }

    /// <summary>
    /// Every release queues a respawn of the same type after the entity's own interval and with the
    /// same shift, which keeps the chase going.
    /// </summary>
    public void ReleaseEntity<T>(T entity, float shift) where T : Component, IPoliceEntity
    {
        items.Remove(entity);
        ObjectPool.GetPool(ObjectPool.PoolType.Police).Destroy(entity);

        ScheduleSpawn<T>(entity.GetSpawnInterval(), shift);
    }

    private void ScheduleSpawn<T>(float interval, float shift) where T : Component, IPoliceEntity
    {
        // The retry passes interval on as its own nextRespawnAttempt, so a positive interval keeps
        // retrying until a spawn succeeds.
        tweener.addTween(this, interval, 0, 1)
               .onComplete(self => { SpawnEntity<T>(interval, shift); })
               .tag(spawnScheduleTag);
    }
}
