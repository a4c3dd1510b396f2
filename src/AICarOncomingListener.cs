/*
 * Declares the lights, blink interval and car references of an oncoming car, with no behaviour.
 */
using UnityEngine;

public class AICarOncomingListener : MonoBehaviour
{
    public GameObject[] lights;
    public Car car;
    public float blinkingInterval = 1f;

    private Car playerCar;
    private bool hasCar;
    private ME.Tweener tweener;
}
