/*
 * Pulls this transform toward an anchor, using a force that builds up and decays. Each frame the
 * offset to the anchor is added to a running force, the force is scaled by stiffness, and it is
 * applied over smoothDeltaTime. When the offset exceeds maxLength, the transform is first snapped
 * onto that radius.
 */
using UnityEngine;

public class Spring : MonoBehaviour {

    public Transform     anchor;
    public float         stiffness = 0.9f;
    public float         maxLength = 5f;

    private Vector3      totalForce;

    public void Reset() {
        totalForce                  = Vector3.zero;
    }

    private void Update() {
        if(anchor == null)
            return;

        var distanceVec             = anchor.position - transform.localPosition;
        if(distanceVec.magnitude > maxLength) {
            transform.localPosition = anchor.position - (distanceVec).normalized * maxLength;
        }
        // The force uses the offset measured before the snap. With stiffness 0.9, each frame keeps
        // 90% of the accumulated force.
        totalForce                  += distanceVec;
        totalForce                  *= stiffness;
        transform.localPosition     += totalForce * Time.smoothDeltaTime;
    }
}
