using System;
using System.Collections;
using UnityEngine;

// The player's crash as the race shows it: the camera lets the car go, then the race ends as a crash (continue window).
// On continue the car is rewound to the last checkpoint behind it (RoadBlockRewindPoints) and drives on from lastPoint.
public static class CrashVisual
{
    public class Point
    {
        public RoadBlock roadBlock;
        public float distance;
        public float shift;
    }

    public const float crashDuration = 1.5f;
    public const float rewindDuration = 1f;
    public const float successDuration = 2f;
    public const float plugDuration = 0.5f;

    // Where the car goes on after a crash: the crash point until a rewind moves it back
    public static Point lastPoint = new Point();

    private static GameStarter host;
    private static bool crashing;
    private static int crashIndex;

    public static void Init(GameStarter game)
    {
        host = game;
        crashing = false;

        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCarCrash);
        GlobalEvents.OnReset.Unregister(OnReset);
        GlobalEvents.OnGameRestart.Unregister(OnGameRestart);

        GlobalEvents.OnPlayerCarCrash.Register(game, OnPlayerCarCrash);
        GlobalEvents.OnReset.Register(game, OnReset);
        GlobalEvents.OnGameRestart.Register(game, OnGameRestart);
    }

    private static void OnPlayerCarCrash(Car car)
    {
        if (crashing || !RaceController.IsStarted() || car == null)
        {
            return;
        }
        crashing = true;

        lastPoint = new Point { roadBlock = car.roadBlock, distance = car.distance, shift = car.shift };

        SmoothCamera camera = GameStarter.GetSmoothCamera();
        if (camera != null)
        {
            camera.UnplugCamera(crashDuration);
        }

        host.StartCoroutine(Crash_YIELD(++crashIndex));
    }

    private static IEnumerator Crash_YIELD(int index)
    {
        yield return host.WaitForSecondsFixed(crashDuration);

        while (RaceController.IsStarted() && RaceController.IsPaused())
        {
            yield return null;
        }

        if (index == crashIndex && crashing && RaceController.IsStarted())
        {
            GameEventsController.Crash();
        }
    }

    private static void OnReset()
    {
        crashing = false;
        crashIndex++;
    }

    private static void OnGameRestart()
    {
        crashing = false;

        SmoothCamera camera = GameStarter.GetSmoothCamera();
        if (camera != null)
        {
            camera.PlugCamera(plugDuration);
        }
    }

    // Runs while the race is paused (real time); after() resumes and restarts the race
    public static void RewindCrash(Action after)
    {
        Car car = PlayerCar.GetCar();
        if (host == null || car == null || car.roadBlock == null)
        {
            after();
            return;
        }

        host.StartCoroutine(Rewind_YIELD(car, GetRewindPoint(car), after));
    }

    private static Point GetRewindPoint(Car car)
    {
        var target = new Point { roadBlock = car.roadBlock, distance = car.distance, shift = car.shift };

        RoadPoint point = RoadBlockRewindPoints.GetNearest(car);
        if (point != null && point.roadBlock != null && point.roadBlock.gameObject.activeInHierarchy)
        {
            target.roadBlock = point.roadBlock;
            target.distance = point.distance * point.roadBlock.length;
        }

        TrafficLanesInfo lanesInfo = RaceController.GetLanesInfo();
        if (lanesInfo != null && lanesInfo.lanes != null)
        {
            float best = float.MaxValue;
            foreach (var lane in lanesInfo.lanes)
            {
                float delta = Mathf.Abs(lane.shift - car.shift);
                if (!lane.reverse && delta < best)
                {
                    best = delta;
                    target.shift = lane.shift;
                }
            }
        }

        return target;
    }

    private static IEnumerator Rewind_YIELD(Car car, Point target, Action after)
    {
        float back = Car.GetSignedDistance(target.roadBlock, target.distance, car.roadBlock, car.distance);
        if (float.IsNaN(back))
        {
            back = 0f;
        }
        float startShift = car.shift;

        float time = 0f;
        while (time < rewindDuration && car != null)
        {
            yield return null;
            time += Time.unscaledDeltaTime;

            float k = Mathf.Clamp01(time / rewindDuration);
            k = k * k * (3f - 2f * k);
            Place(car, target.roadBlock, target.distance + back * (1f - k), Mathf.Lerp(startShift, target.shift, k));
        }

        if (car != null)
        {
            car.roadBlock = target.roadBlock;
            car.distance = target.distance;
            car.ResetRoadData(target.shift);
            car.ResetRotation();
            car.transform.position += Vector3.right * target.shift;
        }

        lastPoint = target;

        after();
    }

    private static void Place(Car car, RoadBlock roadBlock, float distance, float shift)
    {
        while (distance > roadBlock.length && roadBlock.GetNextRoadBlock() != null)
        {
            distance -= roadBlock.length;
            roadBlock = roadBlock.GetNextRoadBlock();
        }

        roadBlock.CalculateTransformByDistance(distance, car.transform);
        car.transform.position += Vector3.right * shift;
    }

    // The race is won: the camera lets the car go, then onComplete (the race end) runs
    public static void PlaySuccess(Action onComplete)
    {
        GlobalEvents.OnPlaySuccess.Call();

        Action complete = () =>
        {
            RaceController.Resume(false);

            if (onComplete != null)
            {
                onComplete();
            }
        };

        SmoothCamera camera = GameStarter.GetSmoothCamera();
        if (host == null || camera == null)
        {
            complete();
            return;
        }

        camera.UnplugCamera(successDuration);
        host.StartCoroutine(host.WaitForSecondsUnscaled(successDuration, complete));
    }
}
