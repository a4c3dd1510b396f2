using UnityEngine;
using Bounds = ME.MEMath.Bounds;

// Sits on a traffic or bot car and answers the player car touching it: a scrape along the side is a mirror hit,
// a hit from behind or ahead smashes the car away (bump; two within doubleBumpTime make a double bump), and a truck,
// a tram or a head-on hit faster than weakCollisionThreshold crashes the player instead
public class AICollisionListener : MonoBehaviourExt
{
    public const float doubleBumpTime = 0.3f;

    public Car car;
    public AICollisionPostprocess collisionPostprocess;
    public AIAnimationController animationController;

    private Bounds.HitInfo lastHitInfo = new Bounds.HitInfo();
    private bool touching;
    private bool knockedOut;

    private static Car pendingBumpCar;
    private static bool hasPendingBump;
    private static float pendingBumpTime;

    public void OnEnable()
    {
        GlobalEvents.OnReset.Register(this, OnReset);
        GlobalEvents.OnSetCollisionsActive.Register(this, OnSetCollisionsActive);

        lastHitInfo = new Bounds.HitInfo();
        touching = false;
        knockedOut = false;

        if (animationController != null && animationController.rBody != null)
        {
            animationController.Reset();
        }
        if (collisionPostprocess != null)
        {
            collisionPostprocess.Stop();
        }
    }

    public void OnDisable()
    {
        GlobalEvents.OnReset.Unregister(OnReset);
    }

    // the listener stays registered while collisions are off, so that turning them on again enables it
    public override void OnDestroy()
    {
        base.OnDestroy();
        GlobalEvents.OnSetCollisionsActive.Unregister(OnSetCollisionsActive);
    }

    private void OnSetCollisionsActive(bool isActive)
    {
        enabled = isActive;
    }

    private void OnReset()
    {
        touching = false;
        hasPendingBump = false;
        pendingBumpCar = null;
    }

    public void Update()
    {
        if (!RaceController.IsStarted() || RaceController.IsPaused())
        {
            return;
        }

        FlushBump(false);

        if (car == null || knockedOut || !car.gameObject.activeInHierarchy)
        {
            return;
        }
        if (car.aiController != null && car.aiController.GetPresetType() == PresetsPreferences.PresetType.Type.Springboard)
        {
            return;
        }

        Car player = PlayerCar.GetCar();
        if (player == null || player == car || !player.enabled || player.collider == null || car.collider == null)
        {
            return;
        }

        Bounds.HitInfo hitInfo;
        bool contact = player.collider.Intersects(car.collider, out hitInfo);
        if (contact)
        {
            if (!touching)
            {
                OnContact(player, lastHitInfo);
            }
            else if (!knockedOut)
            {
                GlobalEvents.OnMirrorHit.Call(car, false);
            }
        }

        touching = contact;
        lastHitInfo = hitInfo;
    }

    private void OnContact(Car player, Bounds.HitInfo before)
    {
        GameplayInfo.CollisionProperties properties = GetProperties();

        float direction = car.transform.position.x >= player.transform.position.x ? 1f : -1f;
        float closingSpeed = Mathf.Abs(player.speed - car.speed * car.movementDirection);

        // Came in across x (or across a corner), or barely closing: a scrape, not a hit
        if (!before.xIntersection || closingSpeed < properties.deadlyCollisionThreshold)
        {
            car.targetShift = car.shift + direction * properties.reactionImpulseAmount;
            GlobalEvents.OnMirrorHit.Call(car, true);
            return;
        }

        bool playerBehind = player.transform.position.z < car.transform.position.z;
        CollisionZone zone = playerBehind == (car.movementDirection > 0f) ? CollisionZone.Back : CollisionZone.Front;

        if (IsHeavy() || (zone == CollisionZone.Front && closingSpeed > properties.weakCollisionThreshold))
        {
            knockedOut = true;
            GlobalEvents.OnCarHit.Call(car);
            GlobalEvents.OnPlayerCarCrash.Call(player);
            return;
        }

        AIBotCar bot = car.GetComponent<AIBotCar>();
        if (bot != null && !bot.OnHit(direction, 1, player.isUsingNitro))
        {
            // a boss keeps going with one life less, pushed aside
            car.targetShift = car.shift + direction * properties.reactionImpulseAmount;
            GlobalEvents.OnCarHit.Call(car);
            RegisterBump(car);
            return;
        }

        if (car.gameObject.activeInHierarchy)
        {
            car.Crash();
            AddImpulse(player, direction, zone);
        }

        GlobalEvents.OnCarHit.Call(car);
        RegisterBump(car);
    }

    private bool IsHeavy()
    {
        if (car.aiController == null)
        {
            return false;
        }
        var type = car.aiController.GetPresetType();
        return type == PresetsPreferences.PresetType.Type.Truck || type == PresetsPreferences.PresetType.Type.Tram;
    }

    private static GameplayInfo.CollisionProperties GetProperties()
    {
        GameplayInfo info = RaceController.GetGameplayInfo();
        return info != null ? info.collisionProperties : Gameplay.GetInfo().collisionProperties;
    }

    // Knocks this car away from the car that hit it
    public void AddImpulse(Car from, float direction, CollisionZone zone)
    {
        knockedOut = true;

        Vector3 force = new Vector3(direction, 0f, zone == CollisionZone.Front ? -1f : 1f);
        if (zone == CollisionZone.Side)
        {
            force.z = from != null && from.transform.position.z > car.transform.position.z ? -0.5f : 0.5f;
        }

        GameplayInfo.CollisionProperties properties = GetProperties();
        if (animationController != null && animationController.rBody != null)
        {
            animationController.Play(zone, car.transform.position, force * properties.reactionImpulseAmount);
        }
        else if (collisionPostprocess != null)
        {
            collisionPostprocess.Play(car, force.normalized, properties);
        }
    }

    private static void RegisterBump(Car hitCar)
    {
        if (hasPendingBump && Time.time - pendingBumpTime <= doubleBumpTime)
        {
            hasPendingBump = false;
            pendingBumpCar = null;
            GlobalEvents.OnDoubleBump.Call(hitCar);
            return;
        }

        FlushBump(true);

        hasPendingBump = true;
        pendingBumpCar = hitCar;
        pendingBumpTime = Time.time;
    }

    // A bump waits doubleBumpTime for a second one before it counts alone
    private static void FlushBump(bool now)
    {
        if (!hasPendingBump || (!now && Time.time - pendingBumpTime <= doubleBumpTime))
        {
            return;
        }

        Car bumped = pendingBumpCar;
        hasPendingBump = false;
        pendingBumpCar = null;
        GlobalEvents.OnBump.Call(bumped);
    }
}
