/*
 * Tracks an offroad meter for the player car during a race: it drains while the car is offroad on
 * the ground and refills otherwise, and an empty meter crashes the car. Global offroad begin and
 * end events switch the state, Reset prepares a new race and SetTime arms the meter; until SetTime
 * follows Reset, Update does nothing. Listeners hear state changes and each progress change.
 */
using UnityEngine;
using System;

public class Offroad : MonoBehaviourExt
{
    #region static
    public static Action onStart;
    public static Action onEnd;
    public static Action<float> onProgressChanged;

    private bool isInited;
    /// <summary>
    /// Meter fill from 0 to 1, starting full.
    /// </summary>
    private float progress;

    private static Offroad instance;
    #endregion

    public enum State
    {
        On,
        Out
    }

    /// <summary>
    /// Seconds to drain a full meter and to refill an empty one; Reset sets them to 1 and 5.
    /// </summary>
    private int time = 1;
    private int refillTime = 1;

    private State state = State.Out;

    #region static
    private static bool isActive = false;
    public static bool IsActive()
    {
        return Offroad.isActive;
    }
    public static void SetActive(bool state)
    {
        Offroad.isActive = state;
    }
    #endregion

    #region MonoBehaviour
    public void Awake()
    {
        instance = this;
    }
    public void OnEnable()
    {
        RaceController.onRestart += OnRestart;

        GlobalEvents.OnOffRoadBegin.Register(this, OnStart);
        GlobalEvents.OnOffRoadEnd.Register(this, OnEnd);
    }
    public void OnDisable()
    {
        RaceController.onRestart -= OnRestart;

        GlobalEvents.OnOffRoadBegin.Unregister(OnStart);
        GlobalEvents.OnOffRoadEnd.Unregister(OnEnd);
    }

    private void OnStart(Car car)
    {
        SetState(State.On);
    }
    private void OnEnd(Car car)
    {
        SetState(State.Out);
    }
    /// <summary>
    /// Refills the meter and leaves offroad state on restart, notifying listeners even if it was
    /// already full.
    /// </summary>
    private void OnRestart()
    {
        this.progress = 1f;
        SetState(State.Out);

        if (onProgressChanged != null)
            onProgressChanged.Invoke(this.progress);
    }
    #endregion

    #region static
    private void Reset_INTERNAL()
    {
        this.progress = 1f;

        time = 1;
        refillTime = 5;

        this.isInited = false;
        // isActive is static, so Reset also re-enables the shared flag that SetActive controls.
        isActive = true;

        SetState(State.Out);
    }
    public static void Reset()
    {
        instance.Reset_INTERNAL();
    }

    /// <summary>
    /// Halts draining and refilling without resetting progress.
    /// </summary>
    public static void Stop()
    {
        instance.isInited = false;
    }

    public static void SetTime(int seconds)
    {
        instance.time = seconds;
        instance.isInited = true;
    }

    public static void SetRefillTime(int seconds)
    {
        instance.refillTime = seconds;
    }

    public static State GetState()
    {
        return instance.state;
    }

    public static float GetProgress()
    {
        return instance.progress;
    }

    /// <summary>
    /// Setting the current state again is ignored, so start and end events and time tracking fire
    /// once per change.
    /// </summary>
    public static void SetState(State state)
    {
        if (instance.state == state)
            return;

        instance.state = state;

        if (state == State.On)
        {
            GameEventsController.RegisterTimeStart(TaskInfo.Id.OffRoad);

            if (onStart != null)
                onStart();
        }
        else
        {
            GameEventsController.RegisterTimeEnd(TaskInfo.Id.OffRoad);

            if (onEnd != null)
                onEnd();
        }
    }
    #endregion

    public void Update()
    {
        if (!isActive)
            return;

        if (!isInited)
            return;

        if (RaceController.IsPaused())
            return;

        if (!RaceController.IsStarted())
            return;

        float oldProgress = this.progress;

        // Airborne counts as off the ground. E.g. with refillTime 5 an empty meter refills in 5
        // seconds; with time 2 a full one drains in 2 seconds.
        if (GetState() == State.Out || PlayerCar.GetCar().isAired)
        {
            this.progress += Time.deltaTime / refillTime;
        }
        else
        {
            GameEventsController.RegisterTimeUpdate(TaskInfo.Id.OffRoad);

            this.progress -= Time.deltaTime / time;
        }
        this.progress = Mathf.Clamp01(this.progress);

        // Reaching zero reports an offroad crash and raises the player car crash event.
        if (this.progress <= 0)
        {
            this.progress = 0f;
            GameEventsController.CrashOffroad();
            GlobalEvents.OnPlayerCarCrash.Call(PlayerCar.GetCar());
        }

        if (oldProgress != this.progress && onProgressChanged != null)
            onProgressChanged.Invoke(this.progress);
    }
}
