/*
 * Places a boost pickup on the road ahead of the player and reports the outcome through the two
 * callbacks given to Init. Each frame it either detects a collider hit with the player's car, or
 * keeps the item at a fixed distance and lane offset. On a hit it plays the subclass's OnCollect
 * effect and fires the collect callback. Once the player has driven past the item, it fires the
 * fail callback instead.
 */
using System;
using UnityEngine;
using ME;

public class BaseBoostItem : MonoBehaviourExt
{
    public int time = 10;

    public ME.MECollider collider = null;
    [NonSerialized]
    public Car playerCar = null;
    public float despawnDistanceThreshold = 20;

    bool inited = false;
    bool used = false;

    RoadBlock roadBlock = null;
    float distance = 0;
    float shift = 0;

    Action onCollect = null;
    Action onFailed = null;

    public bool Init(Car playerCar, Action onCollect, Action onFailed)
    {
        // Repeated calls return true without moving the item or replacing its callbacks.
        if (inited)
        {
            return true;
        }

        this.onCollect = onCollect;
        this.onFailed = onFailed;
        this.playerCar = playerCar;

        if (this.playerCar.roadBlock != null)
        {
            RoadBlock current = this.playerCar.roadBlock.GetNextRoadBlock();
            if (current != null)
            {
                TrafficLanesInfo tli = RaceController.GetLanesInfo();
                int count = tli.GetCount();
                // Random.Range with int arguments excludes the upper bound, so the lane runs from
                // 0 to count-1.
                int lane = UnityEngine.Random.Range(0, count);
                shift = tli.GetShift(lane, false);

                distance = this.playerCar.distance;
                roadBlock = current;
                used = false;

                inited = true;

                // Runs one frame of the logic now, so the item is positioned, or collected, right
                // away.
                Update();

                return true;
            }
        }

        return false;
    }

    public void Update()
    {
        if (!RaceController.IsStarted())
        {
            return;
        }

        if (RaceController.IsPaused())
        {
            return;
        }

        // A missing road block or car, or an item that is no longer inited, reports failure
        // through Despawn.
        if (!inited || roadBlock == null || playerCar == null)
        {
            Despawn();
            return;
        }

        if (used)
        {
            return;
        }

        if (collider.Intersects(playerCar.collider, false))
        {
            this.OnCollect();

            Collect();

            used = true;

            return;
        }

        Vector3 pos = roadBlock.CalculatePointByDistance(distance);
        pos.x += shift;

        transform.position = pos;

        // Example: with a threshold of 20, an item at z 100 fails once the player's z passes 120.
        if (playerCar.transform.position.z > pos.z + despawnDistanceThreshold)
        {
            Despawn();
            used = true;
        }
    }

    void Collect()
    {
        inited = false;
        if (onCollect != null)
        {
            onCollect();
        }
    }

    void Despawn()
    {
        used = false;
        inited = false;
        if (onFailed != null)
        {
            onFailed();
        }
    }

    public virtual void OnCollect()
    {
    }
}
