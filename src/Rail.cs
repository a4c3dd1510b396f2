/*
 * Rail that, during an unpaused race, crashes any touching police entity and tracks contact with
 * the player's car. When contact starts, ResolveCollision compares per-axis intersection flags
 * from the previous and current frames. A crash raises the player crash event, and the rail then
 * stops checking until re-enabled. Otherwise it locks the car's turning toward the rail edge and
 * raises OnRailBegin. Losing contact, disabling collisions, or crashing while sliding calls Reset,
 * which raises OnRailEnd and clears turn locks.
 */
using ME;
using ME.MEMath;
using UnityEngine;
using Bounds = ME.MEMath.Bounds;

public class Rail : MonoBehaviourExt
{
    public MECollider collider;

    private Bounds.HitInfo oldHitInfo;
    private bool isRailSliding;

    private bool isHit;

    void Awake()
    {
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
        GlobalEvents.OnSetCollisionsActive.Register(this, OnSetCollisionsActive);
    }

    public override void OnDestroy()
    {
        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCarCrash);
        GlobalEvents.OnSetCollisionsActive.Unregister(OnSetCollisionsActive);
    }

    void OnEnable()
    {
        oldHitInfo = new Bounds.HitInfo();
        isRailSliding = false; 
        isHit = false;
    }

    void Update()
    {
        if (!RaceController.IsStarted())
            return;

        if (RaceController.IsPaused())
            return;

        // isHit is cleared only in OnEnable.
        if (isHit)
            return;

        Car playerCar = PlayerCar.GetCar();

        Bounds.HitInfo newHitInfo = new Bounds.HitInfo();

        PoliceController.IPoliceEntity policeEntity = null;
        if (PoliceController.CheckCollisions(collider, out policeEntity))
        {
            policeEntity.Crash();
        }

        bool isCurrentCollision = playerCar.collider.Intersects(collider, out newHitInfo);
        if (isRailSliding != isCurrentCollision)
        {
            if (isCurrentCollision)
            {
                // isRailSliding is updated only after this call, so ResolveCollision still sees
                // the previous frame's value.
                isHit = ResolveCollision(playerCar, oldHitInfo, newHitInfo);

                if (!isHit && playerCar.enabled)
                    GlobalEvents.OnRailBegin.Call(this);
            }
            else
            {
                Reset();
            }
        }

        isRailSliding = isCurrentCollision;
        // Kept so the next contact start compares against the frame just before contact.
        oldHitInfo = newHitInfo;
    }

    void OnSetCollisionsActive(bool isActive)
    {
        enabled = isActive;

        // Ends an active slide so the car's turn lock is not left in place while the rail is
        // inactive.
        if (!enabled && isRailSliding)
        {
            Reset();
        }
    }

    /// <summary>
    /// Gap along x between the facing edges, negative when they overlap: rail centre 5 and extents
    /// 0.5 with player centre 3 and extents 1 gives 4.5 - 4 = 0.5.
    /// </summary>
    private float GetCollisionLength(Car playerCar, Rail rail)
    {
        Bounds railBounds = rail.collider.GetBounds();
        Bounds playerBounds = playerCar.collider.GetBounds();

        float length = 0;
        if (railBounds.center.x > playerBounds.center.x)
        {
            length = railBounds.center.x - railBounds.extents.x - (playerBounds.center.x + playerBounds.extents.x);
        }
        else
        {
            length = playerBounds.center.x - playerBounds.extents.x - (railBounds.center.x + railBounds.extents.x);
        }

        return length;
    }

    void Reset()
    {
        Car playerCar = PlayerCar.GetCar();

        GlobalEvents.OnRailEnd.Call(this);

        playerCar.ResetTurnLocks();
    }

    void OnPlayerCarCrash(Car playerCar)
    {
        if (isRailSliding)
        {
            this.Reset();
            // Set after Reset so this rail ignores the car until it is re-enabled.
            this.isHit = true;
        }
    }

    bool ResolveCollision(Car playerCar, Bounds.HitInfo oldHitInfo, Bounds.HitInfo newHitInfo)
    {
        float length = GetCollisionLength(playerCar, this);

        // A crash needs a change in the z or y intersection flag, is ruled out when x and z
        // changed together, and a change in x alone never crashes.
        bool isCrashed = (oldHitInfo.zIntersection != newHitInfo.zIntersection) ||
                         (oldHitInfo.yIntersection != newHitInfo.yIntersection);

        isCrashed = isCrashed && !((oldHitInfo.xIntersection != newHitInfo.xIntersection) &&
                                   (oldHitInfo.zIntersection != newHitInfo.zIntersection));

        // Gaps within 0.1 either way count as a scrape, not a crash.
        isCrashed = isCrashed && (Mathf.Abs(length) > 0.1f);

        if (isCrashed)
        {
            if (playerCar.enabled)
                GlobalEvents.OnPlayerCarCrash.Call(playerCar);
        }
        else
        {
            // Если мы "болтаемся" по рельсе,
            // то направление поворота изменяться не должно
            if (!isRailSliding)
            {
                Bounds railBounds = collider.GetBounds();

                // Positive when the rail lies at greater x than the car; the lock limit is the
                // rail edge facing the car.
                float dirSign = railBounds.center.x - playerCar.transform.position.x;
                playerCar.LockTurnDirection(dirSign,
                    (dirSign > 0.0f)
                        ? railBounds.center.x - railBounds.extents.x
                        : railBounds.center.x + railBounds.extents.x);
            }
        }

        return isCrashed;
    }
}
