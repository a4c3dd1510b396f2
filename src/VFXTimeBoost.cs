/*
 * Time boost burst, stopped delayToStop seconds after it starts.
 */
using UnityEngine;

public class VFXTimeBoost : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
