// Shared by the SDK stand-ins: native SDKs answer asynchronously, so their events are raised on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class SdkDispatcher : MonoBehaviour
{
    static readonly List<Action> pending = new List<Action>();
    static SdkDispatcher instance;

    public static void Post(Action action)
    {
        if (instance == null)
        {
            if ((object)instance != null)
            {
                // The engine was reset: answers meant for the old scene are dropped.
                lock (pending)
                {
                    pending.Clear();
                }
            }
            var go = new GameObject("SdkDispatcher");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<SdkDispatcher>();
        }
        lock (pending)
        {
            pending.Add(action);
        }
    }

    public void Update()
    {
        Action[] actions;
        lock (pending)
        {
            actions = pending.ToArray();
            pending.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }
}
