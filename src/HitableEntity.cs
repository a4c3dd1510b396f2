/*
 * A hittable prop that records its local pose on init and restores it each time it is enabled. On
 * collision it pushes itself away from the car with a frame-time-scaled tween impulse. For the
 * five listed destroyable prop types it also plays an effect, and counts the hit as a game event
 * when the player's car caused it. At High physics quality it also checks police entities each
 * frame.
 */
using UnityEngine;

public class HitableEntity : BaseCollider
{
    public TaskInfo.Id propsType = TaskInfo.Id.PropsDestroyConus;
    
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    public override void OnInit()
    {
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;
    }

    public override void OnReset()
    {
        transform.localPosition = initialPosition;
        transform.localRotation = initialRotation;
    }

    public override void OnUpdate(Settings.PhysicsQuality physicsQuality)
    {
        if (physicsQuality == Settings.PhysicsQuality.High)
        {
            PoliceController.IPoliceEntity policeEntity;
            if (PoliceController.CheckCollisions(collider, out policeEntity))
            {
                OnCollision(policeEntity.GetCar());
            }
        }
    }

    public override void OnCollision(Car car)
    {
        GameplayInfo.CollisionProperties properties = RaceController.GetGameplayInfo().collisionProperties;

        float dt = Time.deltaTime;

        Vector3 normal = (transform.position - car.transform.position).normalized;
        // The direction is normalized before y is replaced, so the push is lifted more the more
        // directly the car faces the prop, and the vector is no longer unit length.
        normal.y = Vector3.Dot(car.transform.forward, normal);

        // Cancels any impulse tween still running on this prop so the new one starts from its
        // current pose.
        TweenerGlobal.instance.removeTweens(this);
        HelperMethods.AddImpulse(this, transform, normal * properties.propsCollisionImpulse * dt,
            Quaternion.AngleAxis(properties.propsCollisionAngularImpulse * dt, Vector3.right));

        if (propsType == TaskInfo.Id.PropsDestroyConus ||
            propsType == TaskInfo.Id.PropsDestroyFence ||
            propsType == TaskInfo.Id.PropsDestroyRoadBlock ||
            propsType == TaskInfo.Id.PropsDestroyWaterBlock ||
            propsType == TaskInfo.Id.PropsDestroyRoadSign)
        {
            EffectsManager.PlayPropsRoadBlock(this.transform, propsType);

            // Only the player's car counts toward the event; traffic and police hits only play the
            // effect.
            if (car.isPlayerCar)
                GameEventsController.Register(propsType, 1, true);
        }
    }
}
