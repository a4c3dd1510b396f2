/*
 * Watches the player car's nearest lane and raises inverse-lane begin and end events when the car
 * moves between normal and reverse lanes. The car comes from the spawn event. A crash ends an open
 * inverse stretch with an event, while a reset clears the flag silently.
 */
using UnityEngine;

public class CarInverseTrafficLaneListener : MonoBehaviour
{
    public Car car;
    private bool isRidingInverse;

    // Use this for initialization
    void Awake()
    {
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnReset.Register(this, OnReset);
    }

    private void OnPlayerCarCrash(Car playerCar)
    {
        if (isRidingInverse)
        {
            GlobalEvents.OnInverseLaneEnd.Call(playerCar);
            isRidingInverse = false;
        }
    }

    private void OnReset()
    {
        isRidingInverse = false;
    }

    private void OnPlayerCarSpawn(Car playerCar)
    {
        car = playerCar;
    }

    /// <summary>
    /// Uses the same nearest-lane rule as Car.GetClosestTrafficLane: the smallest shift gap wins,
    /// and ties keep the earlier lane.
    /// </summary>
    private TrafficLanesInfo.TrafficLane GetClosestTrafficLane(Car car)
    {
        var lanes = RaceController.GetLanesInfo().lanes;
        var closest = lanes[0];
        foreach (var item in lanes)
        {
            if ((item.shift - car.shift).Abs() < (closest.shift - car.shift).Abs())
            {
                closest = item;
            }
        }
        return closest;
    }

    void Update()
    {
        // A crashed car is disabled, so no events fire until it is enabled again.
        if (car == null || !car.enabled)
            return;

        var lane = GetClosestTrafficLane(car);
        // Events fire only on change, so a car staying on a reverse lane raises one begin and no
        // repeats.
        if(lane.reverse != isRidingInverse)
        {
            if (!isRidingInverse)
			{
                GlobalEvents.OnInverseLaneBegin.Call(car);
            }
			else
			{
                GlobalEvents.OnInverseLaneEnd.Call(car);
            }
            isRidingInverse = lane.reverse;
        }
    }
}
