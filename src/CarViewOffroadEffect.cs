/*
 * Plays left and right off-road effects when either wheel edge lies beyond half the lanes' total
 * width. The strength is how far past that edge it is, in wheel widths. The wheel offset is taken
 * from the first wheel when the component is enabled.
 */
using System.Linq;
using UnityEngine;

public class CarViewOffroadEffect : MonoBehaviour
{
    public VFX leftVfx;
    public VFX rightVfx;
    public CarViewGarage carView;
    private Car car;
    private float wheelShift;
    public float wheelWidth = 0.5f;

    private void Awake()
    {
        GlobalEvents.OnReset.Register(this, OnReset);
    }

    void Start () {
        if (leftVfx != null)
        {
            leftVfx.Init();
        }

        if (rightVfx != null)
        {
            rightVfx.Init();
        }
    }
	
    void OnEnable()
    {
        car = carView.car;

        System.Collections.Generic.IEnumerable<CarViewGarage.Wheel> wheels = carView.wheels;
        if (wheels == null) return;
        GameObject wheel = wheels.First().currentWheel;
        if (wheel == null) return;
        // Lateral distance of the first wheel from the car centre, used for both sides.
        wheelShift = Mathf.Abs(wheel.transform.position.x - car.transform.position.x);
    }

	void Update () {
	    if (RaceController.IsPaused())
	        return;

	    if (!RaceController.IsStarted())
	        return;

        if (car == null || !car.enabled)
            return;

        // Example: total length 6 gives penalty 3; with shift 2.5 and wheelShift 1, left gives
        // (1.5 - 3) / 0.5 < 0 and stops, right gives (3.5 - 3) / 0.5 = 1 and plays with 1.
        float penalty = RaceController.GetLanesInfo().GetTotalLength() * 0.5f;

        float distanceLeft = (Mathf.Abs(car.shift - wheelShift) - penalty) / wheelWidth;
        float distanceRight = (Mathf.Abs(car.shift + wheelShift) - penalty) / wheelWidth;

        if (distanceLeft > 0)
        {
            leftVfx.Play(distanceLeft);
        }
        else
        {
            // Per-frame stops pass false, while OnReset passes true.
            leftVfx.Stop(false);
        }

        if (distanceRight > 0)
        {
            rightVfx.Play(distanceRight);
        }
        else
        {
            rightVfx.Stop(false);
        }
    }

    void OnReset()
    {
        leftVfx.Stop(true);
        rightVfx.Stop(true);
    }
}
