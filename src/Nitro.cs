/*
 * Manages the nitro tank as a progress value, where 1 means full. Pressing starts nitro on the
 * player's car and registers it as a timed trick. Each unpaused frame of a started race drains one
 * duration's share until the tank is empty, which releases nitro. Trick rewards add time through
 * AddTime, and a restart or player crash refills the tank and releases nitro. SetTime must run
 * after Reset before any draining happens.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Nitro : MonoBehaviourExt
{
    public enum State
    {
        Pressed,
        Unpressed
    }

    public static Action onStart;
    public static Action onEnd;

    public static Action<float> onProgressChanged;

    private static bool isActive = false;

    public static bool IsActive()
    {
        return isActive;
    }

    public static void SetActive(bool state)
    {
        isActive = state;
        // Releasing here ends any running nitro trick when the system is switched.
        SetState(State.Unpressed);
    }

    static Nitro instance;
    bool isInited = false;
    /// <summary>
    /// Seconds that one full tank lasts; progress changes by seconds divided by this value.
    /// </summary>
    private int duration = 1;
    private float progress = 0.0f;

    private State state = State.Unpressed;

    public void Awake()
    {
        instance = this; 
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
    }

    public void OnEnable()
    {
        RaceController.onRestart += OnRestart;
        RaceController.onPause += OnPause;
    }

    public void OnDisable()
    {
        RaceController.onRestart -= OnRestart;
        RaceController.onPause -= OnPause;
    }

    void OnPlayerCarCrash(Car playerCar)
    {
        OnRestart();
    }

    void OnPause()
    {
        
    }

    void OnRestart()
    {
        progress = 1.0f;
        SetState(State.Unpressed);

        if (onProgressChanged != null)
        {
            onProgressChanged(progress);
        }
    }

    public static void Reset()
    {
        instance.Reset_INTERNAL();
    }

    public static void Stop()
    {
        instance.isInited = false;
    }

    void Reset_INTERNAL()
    {
        progress = 1.0f;
        duration = 1;
        isInited = false;
        // Reset also switches the system back on.
        isActive = true;
    }

    public static void SetTime(int seconds)
    {
        instance.duration = seconds;
        instance.isInited = true;
    }

    public static State GetState()
    {
        return instance.state;
    }

    public static float GetProgress()
    {
        return instance.progress;
    }

    public static void SetState(State state)
    {
        if (!RaceController.IsStarted())
        {
            return;
        }

        // Nitro cannot be pressed with a quarter tank or less, but it can be released at any
        // level.
        bool limit = GetProgress() <= 0.25f;
        if (limit && (state == State.Pressed))
        {
            return;
        }

        // Repeated presses or releases do nothing, so each start registration is paired with one
        // end registration.
        if (instance.state == state)
        {
            return;
        }
        instance.state = state;

        if (state == State.Pressed)
        {
            GameEventsController.RegisterTimeStart(TaskInfo.Id.Nitro);
            PlayerCar.GetCar().EnableNitro();
            if (onStart != null)
            {
                onStart();
            }
        }
        else
        {
            GameEventsController.RegisterTimeEnd(TaskInfo.Id.Nitro);
            PlayerCar.GetCar().DisableNitro();
            if (onEnd != null)
            {
                onEnd();
            }
        }
    }

    public static void AddTime(int time)
    {
        instance.AddTime_INTERNAL(time);
    }

    void AddTime_INTERNAL(int time)
    {
        // Example: with a 5 second duration, adding 2 seconds raises progress by 0.4; the value is
        // clamped only later, in SampleProgress, while nitro is pressed.
        progress += (float)time / duration;
        if (onProgressChanged != null)
        {
            onProgressChanged(progress);
        }
    }

    void SampleProgress(float deltaTime)
    {
        float cache = progress;
        if (GetState() == State.Unpressed)
        {
            return;
        }

        GameEventsController.RegisterTimeUpdate(TaskInfo.Id.Nitro);
        // Example: with a 4 second duration, the tank drains 0.25 per second, so a full tank
        // empties in 4 seconds.
        progress -= Time.deltaTime / duration;
        progress = Mathf.Clamp01(progress);
        if (progress <= 0.0f)
        {
            progress = 0.0f;
            SetState(State.Unpressed);
        }

        if (cache != progress)
        {
            if (onProgressChanged != null)
            {
                onProgressChanged(progress);
            }
        }
    }

    public void Update()
    {
        if (!isActive)
        {
            return;
        }

        if (!isInited)
        {
            return;
        }

        if (RaceController.IsPaused())
        {
            return;
        }
        
        if (!RaceController.IsStarted())
        {
            return;
        }
        SampleProgress(Time.deltaTime);
    }
}
