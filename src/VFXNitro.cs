/*
 * Nitro effect that lasts until the nitro end event fires.
 */
using UnityEngine;

public class VFXNitro : VFXBase
{
    public override void OnInit()
    {
        Nitro.onEnd += OnEnd;
    }

    private void OnEnd()
    {
        Nitro.onEnd -= OnEnd;
        Stop();
    }
}
