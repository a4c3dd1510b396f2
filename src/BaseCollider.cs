/*
 * Each frame, during a running and unpaused race, tests this collider against the player's car
 * and, depending on the cached physics quality, against traffic cars, passing each hit to the
 * overridable OnCollision hook. Awake subscribes to the global collisions-active event, which
 * toggles the component, and to physics-quality changes, then calls OnInit; OnEnable calls
 * OnReset. Subclasses fill in the empty hooks.
 */
using ME;
using UnityEngine;

public class BaseCollider : MonoBehaviourExt
{
    public MECollider collider;
    private Settings.PhysicsQuality physicsQuality;

    void Awake ()
    {
        GlobalEvents.OnSetCollisionsActive.Register(this, OnSetCollisionsActive);
        Settings.onPhysicsChanged += OnPhysicsChanged;
        // The change event only fires on later changes, so the current quality is applied once
        // here.
        OnPhysicsChanged(Settings.GetPhysicsQuality());

        OnInit();
    }

    public override void OnDestroy()
    {
        GlobalEvents.OnSetCollisionsActive.Unregister(OnSetCollisionsActive);
        Settings.onPhysicsChanged -= OnPhysicsChanged;
    }

    void OnEnable()
    {
        OnReset();
    }

    private void OnPhysicsChanged(Settings.PhysicsQuality quality)
    {
        physicsQuality = quality;
    }

    private void OnSetCollisionsActive(bool isActive)
    {
        enabled = isActive;
    }

    void Update()
    {
        if (!RaceController.IsStarted())
            return;

        if (RaceController.IsPaused())
            return;

        Car playerCar = PlayerCar.GetCar();
        if (playerCar.collider.Intersects(collider))
        {
            ProcessCollision(playerCar);
        }

        // Low skips traffic entirely, Normal stops after the first traffic car hit, and any other
        // quality tests every traffic car.
        if (physicsQuality != Settings.PhysicsQuality.Low)
        {
            foreach (var trafficCar in TrafficGenerator.instance.instances)
            {
                var car = trafficCar.GetCar();
                if (car.collider.Intersects(collider))
                {
                    ProcessCollision(car);

                    if (physicsQuality == Settings.PhysicsQuality.Normal)
                    {
                        break;
                    }
                }
            }
        }

        // Runs after the collision checks, with the cached quality.
        OnUpdate(physicsQuality);
    }

    private void ProcessCollision(Car car)
    {
        OnCollision(car);
    }

    public virtual void OnUpdate(Settings.PhysicsQuality physicsQuality)
    {
        
    }

    public virtual void OnInit()
    {
        
    }

    public virtual void OnReset()
    {
        
    }

    public virtual void OnUpdate()
    {
        
    }

    public virtual void OnCollision(Car car)
    {
        
    }
}
