/*
 * Raises offroad begin and end events when the player car's shift goes past half the lane width,
 * firing only on change. Checks are skipped while paused, before the race starts, or while the car
 * is disabled or airborne, so the state holds through a jump. A crash ends an open offroad
 * stretch.
 */
using UnityEngine;

public class CarOffRoadListener : MonoBehaviour
{
    public Car car;
    private bool isOffRoad;
    void Awake()
    {
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnPlayerCarSpawn);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
    }

    void Update()
    {
        if (RaceController.IsPaused())
        {
            return;
        }

        if (!RaceController.IsStarted())
        {
            return;
        }

        if (car == null || !car.enabled || car.isAired)
            return;

        var trafficLanesInfo = RaceController.GetLanesInfo();
        // Half the lanes' total width, without the offroad margin that Car adds to its shift
        // range; with lanes 8 wide, a shift of 4.5 counts as offroad.
        var sizeXOneAsphalt = trafficLanesInfo.GetTotalLength() * 0.5f;
        var result = (car.shift.Abs() > sizeXOneAsphalt);
        if (result != isOffRoad)
        {
            if (result)
            {
                GlobalEvents.OnOffRoadBegin.Call(car);
            }
            else
            {
                GlobalEvents.OnOffRoadEnd.Call(car);
            }
        }
        isOffRoad = result;
    }

    private void OnPlayerCarCrash(Car playerCar)
    {
        if (isOffRoad)
        {
            GlobalEvents.OnOffRoadEnd.Call(car);
            isOffRoad = false;
        }
    }

    private void OnPlayerCarSpawn(Car playerCar)
    {
        car = playerCar;
    }
}
