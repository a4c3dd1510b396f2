using UnityEngine;

// A part of a window (top panel, HUD blocks of the game UI, ...), found by name with Window.GetModule.
// When its window shows, it is switched on when IsAvailable and then gets the window's OnInit and show/hide steps.
public class WindowModule : MonoBehaviourExt
{
    [System.NonSerialized]
    private Window window;

    public Window GetWindow()
    {
        if (window == null) window = Window.Of(transform);
        return window;
    }

    public virtual string GetName()
    {
        return gameObject.name;
    }

    public virtual bool IsAvailable()
    {
        return true;
    }

    public virtual bool IsAvailable(object fromObject)
    {
        return IsAvailable();
    }

    public virtual void SetActiveState(bool state)
    {
        Window owner = GetWindow();
        if (owner != null && owner.gameObject == gameObject)
        {
            enabled = state;
        }
        else
        {
            gameObject.SetActive(state);
        }
    }

    public void SetActive()
    {
        SetActiveState(true);
    }

    public void SetInactive()
    {
        SetActiveState(false);
    }

    public virtual void OnEnable() { }

    public virtual void OnDisable() { }

    public virtual void OnInit() { }

    public virtual void OnInit(object fromObject) { }

    public virtual void OnShowStart(Window window) { }

    public virtual void OnShowEnd(Window window) { }

    public virtual void OnHideStart(Window window) { }

    public virtual void OnHideEnd(Window window) { }
}
