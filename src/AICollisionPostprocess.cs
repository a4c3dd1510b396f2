using UnityEngine;

// Sends a smashed car flying off the road the way hit props do (a short impulse); stopped when the car is reused
public class AICollisionPostprocess : MonoBehaviourExt
{
    public float minimumStep = 1f / 30f;

    public void Play(Car car, Vector3 direction, GameplayInfo.CollisionProperties properties)
    {
        float dt = Mathf.Max(Time.deltaTime, minimumStep);
        Vector3 axis = Vector3.Cross(Vector3.up, direction);
        if (axis.sqrMagnitude < 1e-4f)
        {
            axis = Vector3.right;
        }

        Stop();
        direction.y = 0.3f;
        HelperMethods.AddImpulse(this, car.transform, direction * properties.collisionImpulse * dt,
            Quaternion.AngleAxis(properties.collisionAngularImpulse * dt, axis));
    }

    public void Stop()
    {
        TweenerGlobal.instance.removeTweens(this);
    }
}
