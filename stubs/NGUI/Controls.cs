// Small working replacement for the NGUI library: slider, input field and event listener.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
}

public class UISlider : IgnoreTimeScale
{
    public delegate void OnValueChange(float val);

    public static UISlider current;

    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public int numberOfSteps = 0;
    public OnValueChange onValueChange;
    [SerializeField] float rawValue = 1f;

    public float sliderValue
    {
        get
        {
            float val = rawValue;
            if (numberOfSteps > 1)
            {
                val = (float)System.Math.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return val;
        }
        set { Set(value, false); }
    }

    // Sets the value and, when it changes (or when forced), tells the receiver and the listeners.
    public void Set(float input, bool force)
    {
        float val = Mathf.Clamp01(input);
        if (val < 0.001f)
        {
            val = 0f;
        }
        float prev = sliderValue;
        rawValue = val;
        float next = sliderValue;
        if (force || prev != next)
        {
            current = this;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, next, SendMessageOptions.DontRequireReceiver);
            }
            onValueChange?.Invoke(next);
            current = null;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public int maxChars = 0;
    string mText;

    public string text
    {
        get
        {
            if (mText == null)
            {
                mText = label != null ? label.text : "";
            }
            return mText;
        }
        set
        {
            mText = value ?? "";
            if (label != null)
            {
                label.text = mText;
            }
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick()
    {
        onClick?.Invoke(gameObject);
    }

    void OnPress(bool isPressed)
    {
        onPress?.Invoke(gameObject, isPressed);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

public static class NGUITools
{
    public static readonly System.Collections.Generic.List<Camera> cameras = new System.Collections.Generic.List<Camera>();

    public static void RegisterCamera(Camera camera)
    {
        if (camera != null && !cameras.Contains(camera))
        {
            cameras.Add(camera);
        }
    }

    public static void UnregisterCamera(Camera camera)
    {
        cameras.Remove(camera);
    }
}
