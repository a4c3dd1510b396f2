// Shared by the SDK stand-ins: native SDKs answer asynchronously, so their events are raised on the next frame; the device settings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal sealed class SdkDispatcher : MonoBehaviour
{
    static readonly List<Action> pending = new List<Action>();
    static SdkDispatcher instance;

    // A device setting that lists names, comma-separated (none when unset)
    public static string[] Setting(string name)
    {
        return (Environment.GetEnvironmentVariable(name) ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
    }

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
