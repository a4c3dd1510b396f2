using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Window : MonoBehaviourExt
{
    [Serializable]
    public class WindowSettings
    {
        public float showSpeed = 0.3f;
        public float hideSpeed = 0.3f;
    }

    public class ManualEvent
    {
        private readonly Window window;
        private Action<Window> handlers;
        private Action<Window, int> parameterHandlers;

        public ManualEvent(Window window)
        {
            this.window = window;
        }

        public void Register(Action<Window> handler)
        {
            handlers += handler;
        }

        public void Register(Action<Window, int> handler)
        {
            parameterHandlers += handler;
        }

        public void Raise()
        {
            Raise(0);
        }

        public void Raise(int value)
        {
            if (handlers != null) handlers(window);
            if (parameterHandlers != null) parameterHandlers(window, value);
        }
    }

    public enum State
    {
        Hidden,
        Showing,
        Shown,
        Hiding,
    }

    public WindowSettings settings = new WindowSettings();

    public event Action<Window> OnHideStart;
    public event Action<Window> OnHideEnd;
    public event Action<Window> OnLayerActive;
    public event Action<Window> OnLayerInactive;
    public event Action<Window, GameObject> OnEvent;

    [NonSerialized] public Windows.Type type;
    [NonSerialized] private State state = State.Hidden;
    [NonSerialized] private bool layerActive = true;
    [NonSerialized] private WindowEvent windowEvent;
    [NonSerialized] private Camera windowCamera;
    [NonSerialized] private Dictionary<string, ManualEvent> events;

    public new Camera camera
    {
        get
        {
            // its own camera, else the UI camera of the windows root
            if (windowCamera == null) windowCamera = GetComponentInChildren<Camera>();
            for (Transform node = transform.parent; windowCamera == null && node != null; node = node.parent)
            {
                windowCamera = node.GetComponent<Camera>();
            }
            return windowCamera;
        }
    }

    public bool IsHiding()
    {
        return state == State.Hiding || state == State.Hidden;
    }

    public ManualEvent GetEvent(string name)
    {
        if (events == null) events = new Dictionary<string, ManualEvent>();

        ManualEvent result;
        if (!events.TryGetValue(name, out result))
        {
            result = new ManualEvent(this);
            events.Add(name, result);
        }
        return result;
    }

    public void RegisterEvent(string name, Action<Window> handler)
    {
        GetEvent(name).Register(handler);
    }

    public void RegisterEventWithParameters(string name, Action<Window, int> handler)
    {
        GetEvent(name).Register(handler);
    }

    public WindowModule GetModule(string name)
    {
        foreach (WindowModule module in GetModules())
        {
            if (module.GetName() == name) return module;
        }
        return null;
    }

    // a touch on the window itself (NGUI OnClick on its collider)
    public void OnClick()
    {
        if (OnEvent != null) OnEvent(this, gameObject);
    }

    public void HideParticles()
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Stop();
            particles.Clear();
        }
    }

    public void Close()
    {
        Hide(true);
    }

    public void Hide()
    {
        Hide(false);
    }

    public void Hide(float delay)
    {
        if (IsHiding()) return;
        StartCoroutine(WaitForSecondsUnscaled(delay, Hide));
    }

    public void Hide(bool immediately)
    {
        if (IsHiding()) return;

        state = State.Hiding;
        Windows.Track(type, GoogleAnalytics.WindowEventType.OnHideBegin);

        if (windowEvent != null) windowEvent.OnHideStart(this);
        foreach (WindowModule module in GetActiveModules()) module.OnHideStart(this);
        if (OnHideStart != null) OnHideStart(this);

        if (immediately || settings.hideSpeed <= 0f)
        {
            StartCoroutine(HideAtEndOfFrame());
        }
        else
        {
            StartCoroutine(WaitForSecondsUnscaled(settings.hideSpeed, HideEnd));
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Windows.Remove(this);
    }

    // called by Windows.Show once the instance is on the stack and active
    internal void Open(object parameter, bool hasParameter)
    {
        state = State.Showing;
        windowEvent = GetComponent<WindowEvent>();

        foreach (WindowModule module in GetModules())
        {
            module.SetActiveState(hasParameter ? module.IsAvailable(parameter) : module.IsAvailable());
        }

        if (windowEvent != null)
        {
            if (hasParameter) windowEvent.OnInit(parameter);
            if (IsHiding()) return;
            windowEvent.OnInit();
            if (IsHiding()) return;
        }

        foreach (WindowModule module in GetActiveModules())
        {
            if (hasParameter) module.OnInit(parameter);
            module.OnInit();
        }
        if (IsHiding()) return;

        Windows.Track(type, GoogleAnalytics.WindowEventType.OnShowBegin);
        if (windowEvent != null) windowEvent.OnShowStart(this);
        foreach (WindowModule module in GetActiveModules()) module.OnShowStart(this);

        if (IsHiding()) return;
        StartCoroutine(WaitForSecondsUnscaled(settings.showSpeed, ShowEnd));
    }

    // the window became the top one again (active) or another window covered it (inactive)
    internal void SetLayerActive(bool active)
    {
        if (layerActive == active || IsHiding()) return;
        layerActive = active;

        if (active)
        {
            if (windowEvent != null) windowEvent.OnActive(this);
            if (OnLayerActive != null) OnLayerActive(this);
        }
        else
        {
            if (windowEvent != null) windowEvent.OnInactive(this);
            if (OnLayerInactive != null) OnLayerInactive(this);
        }
    }

    private void ShowEnd()
    {
        if (state != State.Showing) return;
        state = State.Shown;

        Windows.Track(type, GoogleAnalytics.WindowEventType.OnShowEnd);
        if (windowEvent != null) windowEvent.OnShowEnd(this);
        foreach (WindowModule module in GetActiveModules()) module.OnShowEnd(this);
    }

    private void HideEnd()
    {
        if (state != State.Hiding) return;
        state = State.Hidden;

        Windows.Track(type, GoogleAnalytics.WindowEventType.OnHideEnd);
        if (windowEvent != null) windowEvent.OnHideEnd(this);
        foreach (WindowModule module in GetActiveModules()) module.OnHideEnd(this);
        if (OnHideEnd != null) OnHideEnd(this);

        Windows.Remove(this);
        Destroy(gameObject);
    }

    // an immediate hide ends with the frame, as a destroy does: the caller's frame goes on with the window as it was
    private IEnumerator HideAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        HideEnd();
    }

    private WindowModule[] GetModules()
    {
        return GetComponentsInChildren<WindowModule>(true);
    }

    private List<WindowModule> GetActiveModules()
    {
        var result = new List<WindowModule>();
        foreach (WindowModule module in GetModules())
        {
            if (module.enabled && module.gameObject.activeInHierarchy) result.Add(module);
        }
        return result;
    }

    public static Window Of(Transform node)
    {
        for (; node != null; node = node.parent)
        {
            Window window = node.GetComponent<Window>();
            if (window != null) return window;
        }
        return null;
    }
}
