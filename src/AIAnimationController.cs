/*
 * Knocks a body loose on impact. Play switches the Rigidbody from kinematic to physics and applies
 * a random spin and a shove at the collision point, and Reset makes it kinematic again. The
 * physics quality setting is stored in Awake and whenever the static change event fires, and that
 * subscription is removed in OnDestroy.
 */
using LionUnityToolkit;
using UnityEngine;

public class AIAnimationController : MonoBehaviourExt {

    public Rigidbody rBody;
    [SerializeField]
    private Animator animator;

    private Vector3 positionOffset;
    private Quaternion rotationOffset;
    private Settings.PhysicsQuality quality;

    private void Awake() {
        Settings.onPhysicsChanged += OnPhysicsChanged;

        OnPhysicsChanged(Settings.GetPhysicsQuality());
    }

    public override void OnDestroy() {
        Settings.onPhysicsChanged -= OnPhysicsChanged;
    }

    public void Reset() {
        rBody.isKinematic = true;
    }

    private void OnPhysicsChanged(Settings.PhysicsQuality quality) {
        this.quality = quality;
    }

    public void Play(CollisionZone collisionZone, Vector3 collisionPoint, Vector3 force) {
        if(rBody == null) {
            Debug.LogWarning("No rigidbody was found!", this);
            return;
        }
        rBody.isKinematic = false;

        // The y of force is always replaced by a random lift of 2 to 4 before it feeds both the
        // torque and the push.
        force.y = Random.Range(2f, 4f);
        rBody.AddTorque(force * 20f, ForceMode.Impulse);

        // A backward z is replaced by a small fixed 0.5, and a forward z is boosted 3 to 5 times.
        // For example, z 2 becomes 6 to 10, and then 30 to 50 after the ×5 below.
        if (force.z < 0f) {
            force.z = 0.5f;
        } else {
            force.z *= Random.Range(3f, 5f);
        }
        rBody.AddForceAtPosition(force * 5f, collisionPoint, ForceMode.Impulse);
    }
}
