/*
 * Builds an endless road out of pooled road blocks. During game loading the pool is filled with
 * static-batched entries for each prefab of the level. After that, global events drive the road: a
 * block that needs a successor or predecessor gets one attached at its end or start, expired
 * blocks go back to the pool, and reset returns all live blocks. The prefab that is chosen depends
 * on the empty-only flag, a block queued through SpawnBlockNext, and the last block's required
 * successor. About once a second during a race, the car and every block are shifted back along z
 * when the newest block is far from the origin.
 */
using System.Collections;
using System.Collections.Generic;
using LionUnityToolkit;
using UnityEngine;
using UnityEngine.Events;

public class RoadBlockSpawner : MonoBehaviour {

    /// <summary>
    /// Serves both as the trigger distance and as the size of the shift in CheckMaxDistance.
    /// </summary>
    public const float distanceThreshold = 3000f;

    public RoadBlockSpawnerParameters   parameters;

    /// <summary>
    /// Callback passed to SpawnBlockNext. It is invoked with the block spawned from nextBlock and
    /// then cleared.
    /// </summary>
    private System.Action<RoadBlock>    nextBlockOnSpawn;
    private RoadBlock                   nextBlock;
    /// <summary>
    /// The last block placed by SpawnBlock or SpawnStartingBlock. Its required successor steers
    /// SpawnBlockAt, and null means nothing has been spawned since the last reset.
    /// </summary>
    private RoadBlock                   lastBlock;

    private ObjectPool                  objectPool;
    /// <summary>
    /// Instance id compared with the current blocks info so an unchanged level skips reloading. A
    /// value of 0 never skips.
    /// </summary>
    private int                         oldBlocksInfo   = 0;
    private RoadBlock                   emptyBlock;
    /// <summary>
    /// While this is true, every spawn uses emptyBlock. It is set when loading ends and cleared at
    /// game start.
    /// </summary>
    private bool                        spawnEmptyBlocksOnly = false;
    /// <summary>
    /// Backs the static methods. The most recent Awake sets it.
    /// </summary>
    private static RoadBlockSpawner     instance;

    /// <summary>
    /// Every block taken from the pool and not yet released. CheckMaxDistance moves all of them,
    /// and OnReset returns all of them.
    /// </summary>
    private List<RoadBlock>             instances = new List<RoadBlock>();
    /// <summary>
    /// The block most recently taken from the pool, whether it was placed before or after; its z is
    /// what the distance check measures.
    /// </summary>
    private RoadBlock                   lastInstance;
    private float                       checkMoveTime;

    private void Awake() {
        GlobalEvents.OnReset                .Register(this, OnReset);
        GlobalEvents.OnRequirePreviousRoadBlock      .Register(this, OnRequirePreviousRoadBlock);
        GlobalEvents.OnRequireNextRoadBlock     .Register(this, OnRequireNextRoadBlock);
        GlobalEvents.OnExpireRoadBlock      .Register(this, OnExpireRoadBlock);
        GlobalEvents.OnGameStart            .Register(this, OnGameStart);
        GlobalEvents.OnGameShow             .Register(this, OnGameShow);
        RaceController.onEnd                += OnEndRace;
        instance                            = this;
    }

    private void Start() {
        Main.RegisterGameLoadingIEnumerator(LoadCurrentRoadBlocks);

        objectPool = ObjectPool.GetPool(ObjectPool.PoolType.RoadBlocks);
    }

    public void LateUpdate() {
        if(!RaceController.IsStarted())
            return;

        // Time is accumulated so the distance check runs about once per second instead of every
        // frame.
        checkMoveTime       += Time.deltaTime;
        if(checkMoveTime    >= 1f) {
            CheckMaxDistance(instances, lastInstance);
            checkMoveTime   = 0f;
        }
    }

    public static void StartSpawnEmptyOnly() {
        instance.spawnEmptyBlocksOnly           = true;
    }

    public static void StopSpawnEmptyOnly() {
        instance.spawnEmptyBlocksOnly           = false;
    }

    /// <summary>
    /// The root is deactivated before static batching, and a linker holding the batch data is
    /// attached and initialised on it.
    /// </summary>
    private void Batch<T>(T roadBlock) where T : UnityEngine.Component {
        var           batchingRoot= roadBlock.gameObject;
        batchingRoot.SetActive(false);

        var  linker= batchingRoot.AddComponent<StaticBatchingLinker>();
        linker.data= StaticBatching.Batch(batchingRoot);
        linker.Init();
    }

    private void OnEndRace() {
        objectPool.Clear();
    }

    /// <summary>
    /// Makes one preloaded, batched prototype of the prefab, adds count pool entries from it (each
    /// gets the prefab's requireNext), destroys the prototype, and reports progress. The shared ref
    /// index makes progress cumulative: the 3rd of 12 prefabs reports 0.25.
    /// </summary>
    private void FillPoolWith(RoadBlock prefab, int count, ref int index, float totalCount, System.Action<float> onProgressReport) {
        RoadBlock proto                 = prefab.Instantiate<RoadBlock>();
        proto.Preload();
        proto.name                      = prefab.name;
        Batch(proto);
        objectPool.Add(proto, count, obj => {
            obj.requireNext             = prefab.requireNext;
        });
        Destroy(proto.gameObject);
        onProgressReport.Invoke(++index / totalCount);
    }

    private IEnumerator LoadCurrentRoadBlocks(System.Action<float> onProgressReport) {
        // Pool sizes: 3 for each regular prefab, 4 for each hidden prefab, and 5 for the empty
        // block.
        int         blockInstanceCount          = 3;
        int         emptyBlockInstanceCount     = 5;
        int         blockHiddenInstanceCount    = 4;
        LevelBlocksInfo     blocksInfo          = RaceController.GetBlocksInfo();
        RoadBlock[] blockPrefabs                = blocksInfo.GetBlocks();
        RoadBlock[] blockHiddenPrefabs          = blocksInfo.GetBlocksHidden();
        emptyBlock                              = blocksInfo.GetEmptyBlock();

        // If the blocks info is the same as before, completion is reported at once and the
        // existing pool is kept.
        if (oldBlocksInfo > 0 && blocksInfo.GetInstanceID() == oldBlocksInfo) {
            onProgressReport.Invoke(1f);
            yield break;
        }

        objectPool.Clear();

        // This is a float so the progress division is not an integer division. The empty block
        // counts only when it exists.
        float       countTotal      = blockPrefabs.Length + blockHiddenPrefabs.Length + (emptyBlock == null ? 0 : 1);
        int         index           = 0;
        foreach(RoadBlock each in blockPrefabs) {
            FillPoolWith(each, blockInstanceCount, ref index, countTotal, onProgressReport);
            // Unused assets are released and garbage is collected between prefabs, which spreads
            // the loading over several frames.
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
            yield return null;
        }
        // The array is dropped so it no longer holds the prefabs when the unload pass runs.
        blockPrefabs                    = null;
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        foreach(RoadBlock each in blockHiddenPrefabs) {
            FillPoolWith(each, blockHiddenInstanceCount, ref index, countTotal, onProgressReport);
            yield return null;
        }
        blockHiddenPrefabs              = null;

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (emptyBlock != null) {
            FillPoolWith(emptyBlock, emptyBlockInstanceCount, ref index, countTotal, onProgressReport);
            yield return null;
        }

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return null;

        // Until OnGameStart, any spawn uses only the empty block.
        spawnEmptyBlocksOnly            = true;
    }

    private void OnExpireRoadBlock(RoadBlock roadBlock) {
        // Expiry is ignored while the race is paused. Otherwise the next block's back link is
        // cleared, and the block returns to the pool and leaves instances.
        if(RaceController.IsPaused())
            return;

        if(roadBlock != null) {
            roadBlock.GetNextRoadBlock().SetPreviousRoadBlock(null);
            objectPool.Destroy(roadBlock);
            instances.Remove(roadBlock);

            GlobalEvents.OnRoadBlockRelease.Call(roadBlock);
        }
    }

    private void OnGameShow() {
        // Clears every live block and then builds the starting pair around the origin.
        OnReset();

        SpawnStartingBlock();
    }

    private void OnGameStart() {
        // From this point on, spawns may use non-empty prefabs.
        spawnEmptyBlocksOnly            = false;
        // if we need to spawn blocks, but roadBlockSpawner did not spawn any blocks
        if(lastBlock == null) {
            OnGameShow();
        }
    }

    private void OnRequirePreviousRoadBlock(RoadBlock roadBlock) {
        SpawnBlockBefore(roadBlock);
    }

    private void OnRequireNextRoadBlock(RoadBlock roadBlock) {
        // A queued block is used only outside empty-only mode, and otherwise it stays queued.
        // Clearing it and its callback after use makes each request apply once.
        if(nextBlock != null && !spawnEmptyBlocksOnly) {
            SpawnBlock(roadBlock, nextBlock);
            nextBlock                   = null;
            nextBlockOnSpawn?.Invoke(lastBlock);
            nextBlockOnSpawn            = null;
        } else {
            SpawnBlock(roadBlock);
        }
    }

    /// <summary>
    /// Places one block at the origin and one behind it, so the road extends on both sides of the
    /// start. The forward block becomes lastBlock.
    /// </summary>
    private void SpawnStartingBlock() {
        RoadBlock newRoadBlock          = SpawnBlockAfter(null);
        SpawnBlockBefore(newRoadBlock);
        lastBlock                       = newRoadBlock;
        GlobalEvents.OnRoadBlockSpawn   .Call(lastBlock);
    }

    private void OnReset() {
        // Only the pooled blocks and lastBlock are reset; nextBlock and the empty-only flag keep
        // their values.
        foreach(RoadBlock each in instances)
            objectPool.Destroy(each);

        instances.Clear();

        lastBlock                       = null;
    }

    /// <summary>
    /// Queues a prefab for the next OnRequireNextRoadBlock. A second call made before then replaces
    /// both the prefab and the callback.
    /// </summary>
    public static void SpawnBlockNext(RoadBlock neededBlock, System.Action<RoadBlock> onSpawn = null) {
        instance.nextBlock              = neededBlock;
        instance.nextBlockOnSpawn       = onSpawn;
    }

    /// <summary>
    /// The new block becomes lastBlock and gets its random preset and inversion choices from
    /// parameters before the spawn is announced.
    /// </summary>
    public void SpawnBlock(RoadBlock roadBlock, RoadBlock neededBlock = null) {
        lastBlock                       = SpawnBlockAfter(roadBlock, neededBlock);
        lastBlock.Setup(
        parameters.shouldActivatePreset,
        parameters.shouldInvert);
        GlobalEvents.OnRoadBlockSpawn.Call(lastBlock);
    }

    private RoadBlock SpawnBlockAfter(RoadBlock roadBlock, RoadBlock neededBlock = null) {
        // The new block starts at roadBlock's end pose, or at the origin with no rotation when
        // roadBlock is null.
        Vector3 newPosition             = roadBlock != null ? roadBlock.GetEndPosition() : Vector3.zero;
        Quaternion newRotation          = roadBlock != null ? roadBlock.GetEndRotation() : Quaternion.identity;
        RoadBlock block                 = SpawnBlockAt(newPosition, newRotation, neededBlock);
        BindBlocks(roadBlock, block);

        block.gameObject.SetActive(true);
        return block;
    }

    private RoadBlock SpawnBlockBefore(RoadBlock roadBlock, RoadBlock neededBlock = null) {
        Vector3 newPosition             = roadBlock != null ? roadBlock.GetStartPosition() : Vector3.zero;
        Quaternion newRotation          = roadBlock != null ? roadBlock.GetStartRotation() : Quaternion.identity;
        RoadBlock block                 = SpawnBlockAt(newPosition, newRotation, neededBlock);
        // The transform is moved back along world z by the block's own length. For example, length
        // 40 moves it from z 100 to z 60.
        block.transform.position        -= Vector3.forward * block.length;
        BindBlocks(block, roadBlock);
        block.gameObject.SetActive(true);
        return block;
    }

    /// <summary>
    /// Order of choice: empty-only mode forces emptyBlock. Otherwise the pool is tried with the
    /// requested prefab, then with lastBlock's required successor, then with emptyBlock, and each
    /// step runs only if the one before yielded null.
    /// </summary>
    private RoadBlock SpawnBlockAt(Vector3 newPosition, Quaternion newRotation, RoadBlock neededBlock = null) {
        RoadBlock block                 = null;
        if(spawnEmptyBlocksOnly)
            block                       = objectPool.Instantiate(emptyBlock, false);
        else {
            if(neededBlock != null)
                block                   = objectPool.Instantiate(neededBlock, false);
            if(block == null && lastBlock != null && lastBlock.GetNextRequired() != null)
                block                   = objectPool.Instantiate(lastBlock.GetNextRequired(), false);
            if(block == null)
                block                   = objectPool.Instantiate(emptyBlock, false);
        }

        // The pose is stored on the block's start fields, not on its transform.
        block.startRotation             = newRotation;
        block.startPosition             = newPosition;

        instances                       .Add(block);
        lastInstance                    = block;

        return block;
    }

    /// <summary>
    /// The check does nothing unless there is a newest block and an enabled player car. A shift
    /// happens when the newest block's z is above twice the threshold, which is 6000: at z 6500,
    /// the car and every block move back by 3000, to 3500. The shift waits until all effects have
    /// completed, and then listeners and traffic are updated.
    /// </summary>
    private void CheckMaxDistance(List<RoadBlock> blockInstances, RoadBlock latestInstance) {
        var targetCar = PlayerCar.GetCar();
        if (latestInstance == null || targetCar == null || targetCar.enabled == false) {
            return;
        }
        float distance                  = latestInstance.transform.position.z - distanceThreshold;
        if(distance > distanceThreshold) {

            if(!EffectsManager.IsAllCompleted())
                return;

            Vector3 newPos              = Vector3.forward * distanceThreshold;
            targetCar.transform.position   -= newPos;
            foreach(var each in blockInstances) {
                each.transform.position -= newPos;
            }
            GlobalEvents.OnBlocksDistanceChanged .Call();

            TrafficGenerator                .UpdateAll();
        }
    }

    /// <summary>
    /// Links the blocks in both directions. previousBlock may be null, but nextBlock must not be.
    /// </summary>
    private void BindBlocks(RoadBlock previousBlock, RoadBlock nextBlock) {
        if (previousBlock != null) {
            previousBlock.SetNextRoadBlock(nextBlock);
        }
        nextBlock.SetPreviousRoadBlock(previousBlock);
    }
}
