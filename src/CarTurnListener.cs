/*
 * Each frame sets left or right turning flags from the sign of the dot product between the road's
 * left axis a short distance ahead and the player car's forward direction; a global reset clears
 * both.
 */
using UnityEngine;

public class CarTurnListener : MonoBehaviour
{
    public Car playerCar;
    public bool isTurningLeft;
    public bool isTurningRight;
    private float epsilon = 0.1f;

    void Awake()
    {
        GlobalEvents.OnReset.Register(this, OnReset);
    }

    private void OnReset()
    {
        isTurningLeft = false;
        isTurningRight = false;
    }

    void Update()
    {
        RoadBlock rB = playerCar.roadBlock;
        if (rB == null) return;
        Quaternion q = rB.CalculateRotationByDistance(playerCar.distance + epsilon);
        float dist = Vector3.Dot(q * Vector3.left, playerCar.transform.forward);

        // Values within 1e-6 of zero leave both flags false.
        isTurningLeft = dist < 0.0f && Mathf.Abs(dist) > 1e-6f;
        isTurningRight = dist > 0.0f && Mathf.Abs(dist) > 1e-6f;
    }
}
