/*
 * Rocket effect that plays even with visual effects off, because it is important, and stops once a
 * police helicopter evades.
 */
using UnityEngine;

public class VFXHelicopterRocket : VFXBase
{
    public override void OnInit()
    {
        GlobalEvents.OnPoliceEntityEvade.Register(this, OnEvade);
    }

    public override bool IsImportantEffect()
    {
        return true;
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
