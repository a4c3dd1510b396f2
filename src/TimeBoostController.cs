/*
 * Republishes the time of a collected time boost item through its own static onCollect event.
 */
using System;
using UnityEngine;

public class TimeBoostController : BaseBoostController
{
    public static Action<int> onCollect;

    public override void OnCollect(int time)
    {
        if (onCollect != null)
        {
            onCollect(time);
        }
    }
}
