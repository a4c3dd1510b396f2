/*
 * Sits on a road block and spawns police road blocks at one of its road points that is ahead of
 * the player. Each time it is enabled it raises a ready event, and PoliceController may answer by
 * calling SpawnEntity. Spawned blocks come from the police pool and are kept in a linked list
 * until they are released or a reset destroys them all. ReleaseEntity raises a finish event so
 * PoliceController can re-arm its next road block request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.welretec.ProtectorPursuit;
using UnityEngine;

public class PoliceRoadBlockController : MonoBehaviour {
    public RoadBlock currentRoadBlock;

    public PoliceRoadBlock[] policeRoadBlocks;

    public Transform[] points;
    public RoadPoint[] roadPoints;

    private LinkedList<PoliceRoadBlock> instances = new LinkedList<PoliceRoadBlock>();
    private bool                        shouldSpawnEntity;

    private ObjectPool pool;

    /// <summary>
    /// Unity calls Reset when the component is reset in the editor; it fills currentRoadBlock from
    /// the same object.
    /// </summary>
    private void Reset() { currentRoadBlock = GetComponent<RoadBlock>(); }

    private void Awake() {
        GlobalEvents.OnPoliceEntitySpawn.Register(this, OnPoliceEntitySpawn);
        GlobalEvents.OnReset.Register(this, OnReset);
        pool = ObjectPool.GetPool(ObjectPool.PoolType.Police);
    }

    private void OnEnable() {
        if (shouldSpawnEntity) {
            SpawnEntity();
            shouldSpawnEntity = false;
        }

        GlobalEvents.OnPoliceRoadBlockControllerReady.Call(this);
    }

    private void OnDisable() { shouldSpawnEntity = false; }

    private void OnPoliceEntitySpawn(PoliceController.IPoliceEntity policeEntity) {
        if (policeEntity is PoliceRoadBlock)
            shouldSpawnEntity = false;
    }

    private void OnReset() {
        foreach (PoliceRoadBlock instance in instances)
            pool.Destroy(instance);

        instances.Clear();
    }

    public bool SpawnEntity() {
        if (policeRoadBlocks.IsEmpty())
            return false;

        Car playerCar = PlayerCar.GetCar();

        // each.distance is scaled by the block length, e.g. 0.5 on a 200-unit block gives 100.
        // Only points with a positive signed distance from the player's position are kept.
        var avaliablePoints = roadPoints.Where(each => Car.GetSignedDistance(playerCar.roadBlock, playerCar.distance, currentRoadBlock, each.distance * currentRoadBlock.length) > 0f);

        // The query is deferred, so Count and RandomElement each re-run the distance filter.
        if (avaliablePoints.Count() == 0)
            return false;

        var point = avaliablePoints.RandomElement();

        // A random prefab is taken from the pool; a null result means no spawn.
        var result = pool.Instantiate(policeRoadBlocks.RandomElement(), true);
        if (result == null)
            return false;

        result.Setup(this, currentRoadBlock, playerCar.lane, point.distance * currentRoadBlock.length, 0);

        instances.AddLast(result);

        GlobalEvents.OnPoliceEntitySpawn.Call(result);
        return true;
    }

    /// <summary>
    /// Falls back to 100 when the race has not started and the gameplay properties are not read.
    /// </summary>
    public float GetSpawnInterval() { return RaceController.IsStarted() ? RaceController.GetGameplayInfo().policeProperties.policeRoadBlockSpawnInterval : 100f; }

    public void ReleaseEntity(PoliceRoadBlock roadBlock) {
        pool.Destroy(roadBlock);
        instances.Remove(roadBlock);

        GlobalEvents.OnPoliceRoadBlockControllerFinish.Call(this);
    }
}
