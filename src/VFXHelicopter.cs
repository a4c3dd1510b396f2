/*
 * Helicopter effect that runs until a police helicopter is reported evaded, then unsubscribes and
 * stops.
 */
using UnityEngine;

public class VFXHelicopter : VFXBase
{
    public override void OnInit()
    {
        GlobalEvents.OnPoliceEntityEvade.Register(this, OnEvade);
    }

    private void OnEvade(PoliceController.IPoliceEntity entity)
    {
        if (entity is PoliceHelicopter)
        {
            GlobalEvents.OnPoliceEntityEvade.Unregister(OnEvade);
            Stop();
        }
    }
}
