/*
 * Road sign destruction burst, stopped after delayToStop seconds.
 */
using UnityEngine;

public class VFXRoadSign : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
