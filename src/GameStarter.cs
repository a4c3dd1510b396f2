using UnityEngine;

// Root of the game scene: hands its cameras and light to Main and turns the race steps into the game-scene events
public class GameStarter : MonoBehaviourExt
{
    public Camera gameCamera;
    public Camera effectsCamera;
    public Light directionalLight;
    public SmoothCamera smoothCamera;

    private static GameStarter instance;

    public void Awake()
    {
        instance = this;

        Main.RegisterGame(this);
        Main.RegisterGameCamera(gameCamera);
        Main.RegisterEffectsCamera(effectsCamera);
        Main.RegisterGameLight(directionalLight);

        RaceController.onStartShow += OnRaceStartShow;
        RaceController.onStart += OnRaceStart;
        RaceController.onRestart += OnRaceRestart;
        RaceController.onEnd += OnRaceEnd;

        CrashVisual.Init(this);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        RaceController.onStartShow -= OnRaceStartShow;
        RaceController.onStart -= OnRaceStart;
        RaceController.onRestart -= OnRaceRestart;
        RaceController.onEnd -= OnRaceEnd;

        if (instance == this)
        {
            instance = null;
        }
    }

    public static SmoothCamera GetSmoothCamera()
    {
        return instance != null ? instance.smoothCamera : null;
    }

    // The loader shows the scene: the first road block and the player car appear
    private void OnRaceStartShow()
    {
        GlobalEvents.OnGameShow.Call();
    }

    // The race begins: everything back to its start, then the road and the car are set up for driving
    private void OnRaceStart()
    {
        GlobalEvents.OnReset.Call();
        GlobalEvents.OnGameStart.Call();
    }

    // Continue after a crash: the car goes on from CrashVisual.lastPoint
    private void OnRaceRestart()
    {
        GlobalEvents.OnGameRestart.Call();
    }

    // The race is over: reset while the race objects still exist, then let them go; the player car, enabled again by
    // the reset, stays still until it is destroyed at the end of the frame, so that nothing drives it without lanes
    private void OnRaceEnd()
    {
        GlobalEvents.OnReset.Call();
        GlobalEvents.OnFinalize.Call();
        PlayerCar.GetCar().enabled = false;
    }

    public static void SetCameraZDamping(float value)
    {
        SmoothCamera camera = GetSmoothCamera();
        if (camera != null)
        {
            camera.SetZDamping(value);
        }
    }

    public static void SetCameraHeight(float distance, RoadBlock roadBlock)
    {
        SmoothCamera camera = GetSmoothCamera();
        if (camera != null)
        {
            camera.SetTargetHeight(distance, roadBlock);
        }
    }

    public static void ResetCameraHeight()
    {
        SmoothCamera camera = GetSmoothCamera();
        if (camera != null)
        {
            camera.ResetTargetHeight();
        }
    }
}
