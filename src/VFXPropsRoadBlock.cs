/*
 * Road block destruction burst, stopped after delayToStop seconds.
 */
using UnityEngine;

public class VFXPropsRoadBlock : VFXBase
{
    public float delayToStop = 1f;

    public override void OnInit()
    {
        Stop(delayToStop);
    }
}
