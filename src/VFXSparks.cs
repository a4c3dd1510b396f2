/*
 * Spark burst at the given position, stopped after delayToStop seconds.
 */
using UnityEngine;

public class VFXSparks : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
