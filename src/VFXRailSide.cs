/*
 * Rail effect angled toward the rail's side with the same yaw rule as mirror hits. It runs until
 * the next rail-end event, which unsubscribes it and stops it.
 */
using UnityEngine;

public class VFXRailSide : VFXBase
{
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

        GlobalEvents.OnRailEnd.Register(this, OnEnd);
    }

    private void OnEnd(Rail rail)
    {
        GlobalEvents.OnRailEnd.Unregister(OnEnd);
        Stop();
    }
}
