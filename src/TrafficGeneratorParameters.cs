using UnityEngine;

// Traffic settings kept beside the generator in the scene
public class TrafficGeneratorParameters : MonoBehaviour
{
    public float releaseBackwardsDistance = 100f;
    public int bossBrainStepLength = 30;
}
