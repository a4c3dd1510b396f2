/*
 * Bump effect that begins stopping delayToStop seconds after it starts playing.
 */
using UnityEngine;

public class VFXBump : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
