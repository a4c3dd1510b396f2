/*
 * Burst for a destroyed water block, stopped after delayToStop seconds.
 */
using UnityEngine;

public class VFXPropsWaterBarel : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
