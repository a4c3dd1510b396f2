/*
 * Car trail that hides its trail when a car starts flying or the blocks distance changes, and
 * stops after the trail's lifetime. If the player car is airborne at start, the trail goes
 * straight back to the pool.
 */
using UnityEngine;

public class VFXCarTrail : VFXBase
{
    public TrailRenderer trail;

    public override void OnEnable()
    {
        base.OnEnable();
        GlobalEvents.OnCarStartFly.Register(this, StopDraw);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        GlobalEvents.OnCarStartFly.Unregister(StopDraw);
    }

    public override void OnBlocksDistanceChanged()
    {
        StopDraw(null);
    }

    private void StopDraw(Car car)
    {
        trail.enabled = false;
    }

    public override void OnInit()
    {
        if (PlayerCar.GetCar().isAired)
        {
            Destroy();
        }
        else
        {
            trail.enabled = true;
            Stop(trail.time);
        }
    }
}
