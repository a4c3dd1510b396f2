using UnityEngine;

// The script of a window's root: Windows.Show calls OnInit(parameter) (only when one is passed), OnInit(),
// then the show and hide steps; OnActive/OnInactive when the window becomes the top one again or is covered.
public class WindowEvent : MonoBehaviourExt
{
    [System.NonSerialized]
    private Window window;

    public Window GetWindow()
    {
        if ((object)window == null) window = Window.Of(transform);
        return window;
    }

    public virtual void OnInit() { }

    public virtual void OnInit(object fromObject) { }

    public virtual void OnShowStart(Window window) { }

    public virtual void OnShowEnd(Window window) { }

    public virtual void OnHideStart(Window window) { }

    public virtual void OnHideEnd(Window window) { }

    public virtual void OnActive(Window window) { }

    public virtual void OnInactive(Window window) { }
}
