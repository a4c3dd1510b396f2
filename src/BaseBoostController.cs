/*
 * Spawns one pooled boost item at a time during a race, on a period RaceController supplies when
 * the race starts. Update counts time only while the race runs unpaused with traffic active. Once
 * an item is placed, the controller pauses itself. The item's collect or fail callback returns the
 * item to the pool and resumes the timer, and OnEnd removes any live item. Subclasses override
 * OnCollect to act on the collected item's time value.
 */
using UnityEngine;

public class BaseBoostController : MonoBehaviourExt
{
    /// <summary>
    /// Set by OnStart only when a positive period and a matching race type apply, and cleared by
    /// OnEnd; Update does nothing while it is false.
    /// </summary>
    bool started = false;
    public ObjectPool pool = null;
    public BaseBoostItem source = null;
    public RaceController.RaceType raceType = RaceController.RaceType.Any;

    float timer = 0;
    float fireTime = 0;
    /// <summary>
    /// True while an item is on the road, so the timer stays frozen until one of the item's
    /// callbacks clears it.
    /// </summary>
    bool pause = false;

    BaseBoostItem lastItem = null;

    public void Start()
    {
        started = false;
    }

    public void OnEnable()
    {
        RaceController.onStart += OnStart;
        RaceController.onEnd += OnEnd;
    }

    public void OnDisable()
    {
        RaceController.onStart -= OnStart;
        RaceController.onEnd -= OnEnd;
    }

    void Update()
    {
        if (!RaceController.IsStarted())
        {
            return;
        }

        if (RaceController.IsPaused())
        {
            return;
        }

        if (!TrafficGenerator.IsActive())
        {
            return;
        }

        if (!started)
        {
            return;
        }

        if (pause)
        {
            return;
        }

        float dt = Time.deltaTime;
        timer += dt;

        if (timer >= fireTime)
        {
            if (TryToSpawnBoost())
            {
                timer = 0;
                pause = true;
            }
        }
    }

    void OnStart()
    {
        fireTime = RaceController.GetBoostTime(this);
        // A period of zero or less, or a race type other than this controller's (unless it is set
        // to Any), leaves the controller idle for the whole race.
        if ((fireTime > 0) && (raceType == RaceController.RaceType.Any || RaceController.lastRaceType == raceType))
        {
            timer = 0;
            started = true;
            pause = false;
        }
        else
        {
            started = false;
        }
    }

    void OnEnd()
    {
        pause = true;

        if (lastItem != null)
        {
            pool.Destroy(lastItem);
            lastItem = null;
        }

        started = false;
    }

    bool TryToSpawnBoost()
    {
        if (lastItem != null)
        {
            return false;
        }

        if (lastItem == null)
        {
            lastItem = pool.Instantiate<BaseBoostItem>(source, true);
        }

        if (lastItem == null)
        {
            return false;
        }
        return lastItem.Init(PlayerCar.GetCar(),
            () =>
            {
                // The item's time is read before the item goes back to the pool.
                OnCollect(lastItem.time);
                pool.Destroy(lastItem);
                lastItem = null;
                pause = false;
            },
            () =>
            {
                pool.Destroy(lastItem);
                lastItem = null;
                pause = false;
            });
    }

    public virtual void OnCollect(int time)
    {
    }
}
