/*
 * Mirror-hit burst aimed by side: yaw 200 for left, 160 for right, unchanged for centre, then
 * stopped after delayToStop seconds.
 */
using UnityEngine;

public class VFXMirrorHit : VFXBase
{
    public float delayToStop = 0.5f;

    public override void OnInit()
    {
        Side side = GetSide();
        if (side == Side.Left)
        {
            particles.transform.localEulerAngles = new Vector3(342f, 200f, 0f);
        }

        if (side == Side.Right)
        {
            particles.transform.localEulerAngles = new Vector3(342f, 160f, 0f);
        }

        Stop(delayToStop);
    }
}
