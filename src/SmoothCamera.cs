/*
 * Moves a camera rig after the player car that the spawn event hands over. Each LateUpdate blends
 * a shake animation by speed and the road or rail coefficient. Position is left to an attached
 * Spring if there is one; otherwise x and y are eased toward the car and z is pinned relative to
 * it. Rotation is eased toward the horizontal direction perpendicular to the car's right axis.
 * Nitro changes the z and height offsets through tagged tweens. UnplugCamera suspends the follow,
 * PlugCamera blends back into it, and OnReset returns the rig to the origin.
 */
using System;
using LionUnityToolkit;
using ME;
using UnityEngine;

public class SmoothCamera : MonoBehaviourExt {

    public Tweener      tweener;

    public Animation    shake;
    public Camera       gameCamera;

    /// <summary>
    /// Shake strength on normal road. Rails set 0.3 and off-road sets 0.5.
    /// </summary>
    private float       shakeValueDefault       = 0.1f;
    private float       shakeCoef;

    /// <summary>
    /// Added to the followed z in LateUpdate, and changed smoothly by SetZDamping.
    /// </summary>
    public float        zDamping;
    /// <summary>
    /// Per-second lerp rates for x and y. The z axis has no damping.
    /// </summary>
    private Vector3     positionDamping         = new Vector3(5f, 5f, 1f);
    public float        rotationDamping         = 30f;
    public Spring       spring;

    private Car         car;
    private Vector3     force;
    private Quaternion  angularForce;

    /// <summary>
    /// The road height at the car's distance, relative to the camera's local height. It is zeroed
    /// on reset and whenever the old camera setting is on.
    /// </summary>
    private float       curveHeight;
    /// <summary>
    /// How far the camera is pulled off the car's z. It is tweened to 5 while nitro runs and back
    /// to 0 afterwards.
    /// </summary>
    private float       nitroDamping;

    public  float       minHeight               = -6f;

    /// <summary>
    /// Set to -0.2 during nitro. It is subtracted from the target height, so the follow point rises
    /// by 0.2.
    /// </summary>
    private float       heightDelta;

    /// <summary>
    /// These are set while the camera is unplugged or blending back, and they pause the matching
    /// part of the follow in LateUpdate.
    /// </summary>
    private bool        skipPositionUpdate      = false;
    private bool        skipRotationUpdate      = false;

    private void Awake() {
        GlobalEvents.OnReset    .Register(this, OnReset);
        GlobalEvents.OnPlayerCarSpawn   .Register(this, OnPlayerCarSpawn);

        if(spring != null) {
            // The spring stays off until LateUpdate enables it.
            spring.enabled                  = false;
        }
        shakeCoef                           = shakeValueDefault;
    }

    public void SetTargetHeight(float distance, RoadBlock roadBlock) {
        // Example: a curve point y of 3, heightDelta 0 and a camera local y of 2 give curveHeight
        // 1.
        curveHeight             = roadBlock.heightCurve.CalculatePointByDistance(distance).y + heightDelta - gameCamera.transform.localPosition.y;
    }

    public void ResetTargetHeight() {
        curveHeight             = 0f;
    }

    public void SetZDamping(float value) {
        var key                 = "zDamping";

        // Removing the tagged tween first means a new call takes over from a running one instead
        // of fighting it; the change takes 0.5 s.
        tweener.removeTweens(key);
        tweener.addTween(this, .5f, zDamping, value).tag(key)
        .onUpdate((SmoothCamera obj, float val) => {
            zDamping            = val;
        });
    }

    public void OnEnable() {
        // These subscriptions follow the enabled state, so a disabled camera ignores these events.
        GlobalEvents.OnOffRoadBegin             .Register(this, OnOffroadBegin);
        GlobalEvents.OnOffRoadEnd               .Register(this, OnOffroadEnd);
        GlobalEvents.OnRailBegin                .Register(this, OnRailBegin);
        GlobalEvents.OnRailEnd                  .Register(this, OnRailEnd);

        Nitro.onStart                           += OnNitroStart;
        Nitro.onEnd                             += OnNitroEnd;
    }

    public void OnDisable() {
        GlobalEvents.OnOffRoadBegin             .Unregister(OnOffroadBegin);
        GlobalEvents.OnOffRoadEnd               .Unregister(OnOffroadEnd);
        GlobalEvents.OnRailBegin                .Unregister(OnRailBegin);
        GlobalEvents.OnRailEnd                  .Unregister(OnRailEnd);

        Nitro.onStart                           -= OnNitroStart;
        Nitro.onEnd                             -= OnNitroEnd;
    }

    private void OnRailBegin(Rail rail) {
        shakeCoef               = 0.3f;
    }

    private void OnRailEnd(Rail rail) {
        shakeCoef               = shakeValueDefault;
    }

    private void OnOffroadBegin(Car car) {
        shakeCoef               = 0.5f;
    }

    private void OnOffroadEnd(Car car) {
        shakeCoef               = shakeValueDefault;
    }

    private void OnNitroStart() {
        // The tag is removed first, so a running nitro-end tween is replaced by this 2 s elastic
        // pull-back to 5.
        tweener.removeTweens("nitro");
        tweener.addTween(this, 2f, nitroDamping, 5f).ease(Ease.OutElastic).tag("nitro")
            .onUpdate((SmoothCamera obj, float value) => {
                nitroDamping    = value;
            });
        heightDelta             = -.2f;

    }

    private void OnNitroEnd() {
        tweener.removeTweens("nitro");
        tweener.addTween(this, 2f, nitroDamping, 0f).ease(Ease.OutElastic).tag("nitro")
            .onUpdate((SmoothCamera obj, float value) => {
                nitroDamping    = value;
            });
        heightDelta             = 0f;
    }

    /// <summary>
    /// Stops following and tweens the rig by a height offset while turning it toward the car using
    /// unscaled time. With a delay, only rotation stops at first, and a dummy tween from 0 to 1
    /// triggers the unplug when it completes.
    /// </summary>
    public void UnplugCamera(float duration, float delay = 0f) {
        var onUnplug = new Action(() => {
            skipRotationUpdate  = true;
            skipPositionUpdate  = true;
            float height        = -heightDelta;
            height              = height.Clamped(minHeight, 0f);
            var pos             = transform.localPosition;
            var dest            = pos + new Vector3(0f, height, 0f);
            // Keeps the camera's height, which is the rig y plus the camera's local y, at 1 or
            // above. For example, a rig y of -3 and a local y of 2 give -1, so dest.y becomes -1
            // and the camera sits at 1.
            dest.y              = dest.y + gameCamera.transform.localPosition.y < 1f ? -gameCamera.transform.localPosition.y + 1f : dest.y;
            var carTransform    = car.transform;
            // This also cancels the delay tween, because it carries the same tag.
            tweener.removeTweens(this);
            tweener.addTween(transform, duration, pos, dest).ease(Ease.OutBounce)
                .onUpdate((Transform obj, float value) => {
                    if (obj != null && carTransform != null)
                        obj.rotation    = Quaternion.Lerp(obj.rotation, Quaternion.LookRotation(carTransform.position - obj.position), Time.unscaledDeltaTime);
            }).tag(this);
        });

        if (delay > 0f) {
            skipRotationUpdate = true;
            tweener.removeTweens(this);
            tweener.addTween(this, delay, 0f, 1f).tag(this).onComplete(obj => {
                onUnplug.Invoke();
            });
        } else {
            onUnplug.Invoke();
        }
    }

    public void PlugCamera(float duration = 0f) {
        // Blends from the current pose to the live follow pose over the given duration. The follow
        // flags are cleared only when the blend completes, or at once when duration is 0.
        tweener.removeTweens(this);
        if (duration > 0f) {
            var target          = car.transform;
            var startPosition   = transform.position;
            var startRotation   = transform.rotation;

            tweener.addTween(transform, duration, 0f, 1f)
                .onUpdate((Transform obj, float value) => {
                    if (obj != null && target != null) {
                    // Lerp clamps t to 1, so a rate of 5 puts x and y straight on the target here,
                    // and the rotation of 30 does the same for newRot.
                    var newPos      = new Vector3(
                                        Mathf.Lerp(transform.position.x, target.position.x, positionDamping.x),
                                        Mathf.Lerp(transform.position.y, target.position.y - heightDelta + curveHeight, positionDamping.y),
                                        target.position.z - nitroDamping);
                    var newRot      = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(target.right, Vector3.up), Vector3.up), rotationDamping);
                    obj.position    = Vector3.Lerp(startPosition, newPos, value);
                    obj.rotation    = Quaternion.Lerp(startRotation, newRot, value);

                    }
                }).onComplete(obj => {
                    skipPositionUpdate  = false;
                    skipRotationUpdate  = false;
                });
        } else {
            skipPositionUpdate  = false;
            skipRotationUpdate  = false;
        }
    }

    public void Reset() {
        OnReset();
    }

    /// <summary>
    /// Clears tweens tagged with this component and the nitro offsets, puts the rig at the origin,
    /// and turns the follow back on.
    /// </summary>
    private void OnReset() {
        tweener.removeTweens(this);

        nitroDamping            = 0f;
        heightDelta             = 0f;
        transform.position      = Vector3.zero;
        transform.rotation      = Quaternion.identity;

        skipPositionUpdate      = false;
        skipRotationUpdate      = false;

        if(spring != null)
            spring.Reset();
    }

    private void OnPlayerCarSpawn(Car playerCar) {
        car                     = playerCar;
        if(spring != null) {
            // The spring, if present, pulls toward the new car.
            spring.anchor       = playerCar.transform;
        }
    }

    private void LateUpdate() {
        if(car == null)
            return;

        var     carTransform    = car.transform;
        float   deltaTime       = Time.deltaTime;
        float   shakeCoefLocal  = shakeCoef;
        // Shake is off while the car is in the air. The weight is speed relative to normal speed
        // times the coefficient: 30 of 20 at 0.1 gives 0.15.
        if(car.isAired) {
            shakeCoefLocal      = 0f;
        }

        var                        speedClamped         = car.speed / car.normalSpeed;
        shake.Blend("Shake", speedClamped * shakeCoefLocal);

        // With a Spring, only the spring's enabled state follows the skip flag. Otherwise x and y
        // ease at 5 per second scaled by deltaTime, and z is set directly to the car's z minus
        // nitroDamping plus zDamping.
        if(spring != null) {
            spring.enabled      = !skipPositionUpdate;
        } else if(!skipPositionUpdate) {
            if(Settings.IsOldCameraEnabled()) {
                curveHeight     = 0f;
            }
            var newPos          = new Vector3(
                                    Mathf.Lerp(transform.position.x, carTransform.position.x, positionDamping.x * deltaTime),
                                    Mathf.Lerp(transform.position.y, carTransform.position.y - heightDelta + curveHeight, positionDamping.y * deltaTime),
                                    carTransform.position.z - nitroDamping + zDamping);
            transform.position  = newPos;
        }

        if(!skipRotationUpdate) {
            var newRot          = Quaternion.Lerp(transform.rotation,
                                    Quaternion.LookRotation(Vector3.Cross(carTransform.right, Vector3.up), Vector3.up),
                                    rotationDamping * deltaTime);

            transform.rotation  = newRot;
        }
    }

}
