/*
 * Nitro boost burst that stops after delayToStop seconds.
 */
using UnityEngine;

public class VFXNitroBoost : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
