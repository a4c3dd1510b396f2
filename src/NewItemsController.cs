/*
 * Queues new-item notices and shows them one window at a time, in registration order. Update takes
 * the oldest item when no window is open, and the window's hide event clears the busy flag so the
 * next item can follow.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewItemsController : MonoBehaviourExt
{
    List<INewItem> windowsList;
    bool hasStackWindows;
    bool windowShowing;

    static NewItemsController instance;

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        windowsList = new List<INewItem>();
        hasStackWindows = false;
        windowShowing = false;
    }

    public void Update()
    {
        if(windowShowing == true)
        {
            return;
        }

        if(hasStackWindows == true)
        {
            // hasStackWindows is cleared here only when the queue turns out to be empty, so Update
            // stops checking until the next registration.
            if(0 < windowsList.Count)
            {
                windowShowing = true;

                var item = windowsList[0];
                var window = WindowsExt.ShowNewItem(item);
                window.OnHideStart += OnWindowInfoHide;
                windowsList.RemoveAt(0);
            }
            else
            {
                hasStackWindows = false;
            }   
        } 
    }

    void OnWindowInfoHide(Window window)
    {
        window.OnHideStart -= OnWindowInfoHide;
        windowShowing = false;
        hasStackWindows = 0 < windowsList.Count;
    }

    public static void RegisterNewItem(INewItem item)
    {
        instance.windowsList.Add(item);
        instance.hasStackWindows = true;
    }
}
