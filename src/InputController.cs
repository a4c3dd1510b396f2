/*
 * Turns raw input into static events for the car controls. The control type, read from settings at
 * each race start, decides which source gets through. Tilt values and the acceleration vector pass
 * only under Gyro, and wheel values only under Touch. Stop halts only the per-frame tilt polling,
 * while SetEventDispatchActive gates the forwarded wheel and tilt values.
 */
using UnityEngine;

public class InputController : MonoBehaviourExt
{
    public enum Side
    {
        Left,
        Right
    }

    public static System.Action<int, Side> onPressDown;
    public static System.Action<int, Vector2> onMove;
    public static System.Action<int> onPressUp;
    public static System.Action<float> onInputUpdate;
    public static System.Action<int> onControlTypeChanged;

    int controlType = 0;

    static InputController instance;
    Vector3 lastPosition;
    private static bool isActive = true;
    private static bool isEventDispatchActive = true;

    public void Awake()
    {
        instance = this;

        // Restores both flags, because they are static and keep their values from earlier scenes.
        Reset();
    }

    public void OnEnable()
    {
        RaceController.onStart += OnStartRace;
    }

    public void OnDisable()
    {
        RaceController.onStart -= OnStartRace;
    }

    public static void SetCamera(Camera camera)
    {

    }

    void OnStartRace()
    {
        SetControlType(Settings.GetControlType());
    }

    public static void ResetPreviousInputValue()
    {
        return;
    }

    public static void SetEventDispatchActive(bool value)
    {
        isEventDispatchActive = value;
    }

    /// <summary>
    /// Needs Awake to have run first, as it writes through the static instance.
    /// </summary>
    public static void SetControlType(int type)
    {
        instance.controlType = type;

        if (onControlTypeChanged != null)
        {
            onControlTypeChanged(type);
        }
    }

    public static void Reset()
    {
        isEventDispatchActive = true;
        isActive = true;
    }

    public static void Stop()
    {
        isActive = false;
    }

    public void Update()
    {
        if (!isActive)
        {
            return;
        }

        float multiplier = 1.0f;

        if (controlType == (int)Config.ControlType.Gyro)
        {
            Vector3 current = Input.acceleration;
            // Dead zone: a sideways acceleration under 0.05 in magnitude sends nothing; above it,
            // the whole vector is sent with id -1.
            if (Mathf.Abs(current.x) >= 0.05f)
            {
                if (onMove != null)
                {
                    onMove(-1, current * multiplier);
                }
            }
        }
    }

    static void DispatchInputChange(float value)
    {
        // onMove, raised from Update, bypasses this gate.
        if (isEventDispatchActive && onInputUpdate != null)
        {
            onInputUpdate(value);
        }
    }

    public static void OnWheelChange(float value)
    {
        if (instance.controlType == (int)Config.ControlType.Touch)
        {
            DispatchInputChange(value);
        }
    }

    public static void OnGyroscopChange(float value)
    {
        if (instance.controlType == (int)Config.ControlType.Gyro)
        {
            DispatchInputChange(value);
        }
    }
}
