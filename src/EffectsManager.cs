/*
 * Turns game events into pooled visual effects and tracks whether the most recently started effect
 * has finished. Handlers registered in OnEnable work out a root transform and an optional
 * position, then call the static Play methods, each of which routes one VFX type into InitEffect.
 * InitEffect takes an instance from the VFX object pool, skips it when visual effects are off
 * unless the type is marked important, and gives it a new sequence number. Awake must run before
 * any Play call, because every static method goes through the single instance field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsManager : MonoBehaviourExt
{
    /// <summary>
    /// Sequence number of the last started effect; only that effect's completion callback clears
    /// the busy state.
    /// </summary>
    private int index;
    /// <summary>
    /// True when nothing was started or the most recently started effect has reported back; earlier
    /// effects finishing do not count.
    /// </summary>
    private bool allCompleted;

    public static EffectsManager instance;

    public void Awake()
    {
        instance = this;
        allCompleted = true;
    }

    public void OnEnable()
    {
        GlobalEvents.OnRailBegin.Register(this, OnRailBegin);
        GlobalEvents.OnCarHit.Register(this, OnCarHit);
        // Double bumps reuse the car-hit handler, so they produce the same delayed bump effect.
        GlobalEvents.OnDoubleBump.Register(this, OnCarHit);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCrash);
        GlobalEvents.OnMirrorHit.Register(this, OnMirrorHit);
        GlobalEvents.OnPoliceHelicopterHitTraffic.Register(this, OnPoliceHelicopterHitTraffic);
        Nitro.onStart += OnNitroStart;
        RaceController.onStart += OnStart;
    }

    public void OnDisable()
    {
        GlobalEvents.OnRailBegin.Unregister(OnRailBegin);
        GlobalEvents.OnCarHit.Unregister(OnCarHit);
        GlobalEvents.OnDoubleBump.Unregister(OnCarHit);
        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCrash);
        GlobalEvents.OnMirrorHit.Unregister(OnMirrorHit);
        GlobalEvents.OnPoliceHelicopterHitTraffic.Unregister(OnPoliceHelicopterHitTraffic);
        Nitro.onStart -= OnNitroStart;
        RaceController.onStart -= OnStart;
    }

    private void OnStart()
    {
        // Reset at race start so an effect left unfinished in an earlier race cannot keep
        // IsAllCompleted false.
        allCompleted = true;
    }

    private void OnPoliceHelicopterHitTraffic(ITrafficCar trafficCar)
    {
        PlayBump(trafficCar.GetCar().transform);
    }

    private void OnNitroStart()
    {
        PlayNitro(PlayerCar.GetCar().transform);
    }

    private void OnRailBegin(Rail rail)
    {
        Car car = PlayerCar.GetCar();
        // Keeps only the x distance to the rail's bounds centre and halves it. Example: rail
        // centre 4 units right of the car gives pos.x = 2 and an effect position 2 units left of
        // the car. VFXBase stores root minus that position, so the final offset is +2 on x and the
        // effect follows the car halfway toward the rail.
        Vector3 pos = rail.collider.GetBounds(false).center - car.transform.position;
        pos.z = 0;
        pos.y = 0;
        pos.x *= 0.5f;

        PlayRailSide(car.transform, car.transform.position - pos);
    }

    private void OnPlayerCrash(Car car)
    {
        PlayPlayerCrash(car.transform);
    }

    private void OnCarHit(Car car)
    {
        if (car != null)
        {
            StartCoroutine(OnCarHit_YIELD(car));
        }
    }

    IEnumerator OnCarHit_YIELD(Car car)
    {
        // The car may be destroyed during the 0.2 s wait, hence the second null check.
        yield return new WaitForSeconds(.2f);
        if (car != null)
        {
            PlayBump(car.transform);
        }
    }

    private void OnMirrorHit(Car car, bool isFirst)
    {
        // Calls with isFirst false play nothing.
        if (!isFirst)
        {
            return;
        }
        Car playerCar = PlayerCar.GetCar();
        // Same halving as for rails, so the stored offset points halfway from the player car
        // toward the car that was hit.
        Vector3 pos = car.transform.position - playerCar.transform.position;
        pos.z = 0;
        pos.y = 0;
        pos.x *= 0.5f;
        PlayMirrorHit(playerCar.transform, playerCar.transform.position - pos);
    }

    public static bool IsAllCompleted()
    {
        return instance.allCompleted;
    }

    private static void InitEffect<T>(Transform root, Vector3 position) where T : VFXBase
    {
        ObjectPool pool = ObjectPool.GetPool(ObjectPool.PoolType.VFX);
        // The pool's source item is only used to ask whether the type is important before a copy
        // is made; with no source registered, the call does nothing.
        T item = pool.GetSourceItem<T>();
        if (item == null)
        {
            return;
        }

        var visual = Settings.GetVisualEffects();
        // Any visual-effects setting above zero allows every effect; at zero only important ones
        // play.
        if (visual > 0 || item.IsImportantEffect())
        {
            T vfx = pool.InstantiateRandom<T>();
            if (vfx == null)
            {
                return;
            }

            instance.allCompleted = false;
            // Pre-incrementing gives each effect a unique number. The callback compares against
            // the current counter, so if effect 5 ends after effect 6 has started, allCompleted
            // stays false until effect 6 ends.
            vfx.Init(++instance.index, root, position, delegate (int index)
            {
                if (index == instance.index)
                {
                    instance.allCompleted = true;
                }
            });
        }
    }

    public static void PlayTimeBoost(Transform root)
    {
        InitEffect<VFXTimeBoost>(root, Vector3.zero);
    }

    public static void PlayNitroBoost(Transform root)
    {
        InitEffect<VFXNitroBoost>(root, Vector3.zero);
    }

    public static void PlayCarTrail(Transform root, Vector3 offset)
    {
        InitEffect<VFXCarTrail>(root, offset);
    }

    public static void PlayNitro(Transform root)
    {
        InitEffect<VFXNitro>(root, Vector3.zero);
    }

    public static void PlayRailSide(Transform root, Vector3 position)
    {
        InitEffect<VFXRailSide>(root, position);
    }

    public static void PlayBump(Transform root)
    {
        InitEffect<VFXBump>(root, Vector3.zero);
    }

    public static void PlayPlayerCrash(Transform root)
    {
        InitEffect<VFXPlayerCrash>(root, Vector3.zero);
    }

    public static void PlayMirrorHit(Transform root, Vector3 position)
    {
        InitEffect<VFXMirrorHit>(root, position);
    }

    public static void PlayHelicopterHit(Transform root)
    {
        InitEffect<VFXHelicopter>(root, Vector3.zero);
    }

    public static void PlayHelicopterRocket(Transform root)
    {
        InitEffect<VFXHelicopterRocket>(root, Vector3.zero);
    }

    public static void PlaySparks(Transform root, Vector3 position)
    {
        InitEffect<VFXSparks>(root, position);
    }

    /// <summary>
    /// Each of the three props task ids maps to its own effect; any other id plays nothing.
    /// </summary>
    public static void PlayPropsRoadBlock(Transform root, TaskInfo.Id propsType)
    {
        if (propsType == TaskInfo.Id.PropsDestroyRoadBlock)
        {
            InitEffect<VFXPropsRoadBlock>(root, Vector3.zero);
        }

        if (propsType == TaskInfo.Id.PropsDestroyWaterBlock)
        {
            InitEffect<VFXPropsWaterBarel>(root, Vector3.zero);
        }

        if (propsType == TaskInfo.Id.PropsDestroyRoadSign)
        {
            InitEffect<VFXRoadSign>(root, Vector3.zero);
        }
    }
}
