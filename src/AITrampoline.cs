/*
 * Throws cars that touch this object's collider along a NURBS curve, then hands them back to
 * normal driving when the flight ends. OnUpdate tests the player car and every car in a static
 * list shared by all instances. For each hit, BeginTrampoline disables the car and starts two
 * tweens tagged with it: one picks a random wobble angle, the other moves the car along the curve
 * through Interpolate. When the flight tween completes, the car is re-enabled further down the
 * road and the instance waits for the next landing event, which plays sparks and reports the
 * player's jump as finished. OnReset arms the check again after OnPlayerCarCrash turns it off.
 */
using System.Collections.Generic;
using UnityEngine;

public class AITrampoline : AICar
{
    #region Static
    /// <summary>
    /// Shared by every trampoline, so a car registered once is tested by all of them until it is
    /// unregistered or Clear empties the list.
    /// </summary>
    private static List<Car> cars = new List<Car>();
    public static void Clear()
    {
        cars.Clear();
    }
    public static void RegisterCollider(Car car)
	{
        cars.Add(car);
	}
    public static void UnregisterCollider(Car car)
    {
        cars.Remove(car);
    }
    #endregion
    public ComplexNURBS curve;
    public ME.MECollider collider;

    /// <summary>
    /// Cleared by a player crash and set again by OnReset; while it is false OnUpdate tests no
    /// collisions.
    /// </summary>
    private bool isActive;
    /// <summary>
    /// Start position of the flying car relative to the first curve point; it is added to every
    /// curve sample so the car follows the curve's shape from where it actually touched.
    /// </summary>
    private Vector3 offset;
    /// <summary>
    /// Wobble built up during the flight; Interpolate moves it a step toward itself times
    /// offsetRotation each frame.
    /// </summary>
    private Quaternion offsetRotationSum;
    private Quaternion offsetRotation;

	public override void OnReset()
	{
        isActive = true;
	}

	public override void OnPlayerCarCrash(Car playerCar)
	{
        isActive = false;
	}

    /// <summary>
    /// Switches the whole component on or off, which is separate from the isActive field that the
    /// parameter shadows here.
    /// </summary>
    public override void OnSetCollisionsActive(bool isActive)
    {
        enabled = isActive;
    }

    public override void OnUpdate()
	{
		if (!isActive)
        {
            return;
        }

        var playerCar = PlayerCar.GetCar();

        // Each intersecting car reaches BeginTrampoline on every frame it overlaps; the tag check
        // there turns away cars already in flight.
        if (collider.Intersects(playerCar.collider, false))
        {
            BeginTrampoline(playerCar);
        }
        foreach (var car in cars)
        {
            if (collider.Intersects(car.collider, false))
            {
                BeginTrampoline(car);
            }
        } 
	}

    private void BeginTrampoline(Car jumpingCar)
	{
        var tweenerGame = TweenerGlobal.instance;
        // Both flight tweens carry the car as their tag, so a car already flying is not launched
        // again while it still overlaps the collider.
        if (tweenerGame.hasTag(jumpingCar))
        {
            return;
        }
        tweenerGame.removeTweens(jumpingCar);

        SoundsManager.PlaySparksSound();
        EffectsManager.PlaySparks(jumpingCar.transform, jumpingCar.transform.position);

		offset = jumpingCar.transform.position - curve.CalculatePointByDistance(0f);
		GlobalEvents.OnCarStartFly.Call(jumpingCar);

        var gS = 0.866025f;
        // Flight time is curve length over the speed difference scaled by gS; for a 60-unit curve,
        // a car at 50 and car.speed at 20 give 60 / (30 * 0.866025), about 2.31 seconds.
        var time = curve.length / ((jumpingCar.speed - car.speed) * gS);
		// Disabling the car stops its own Update and Tick, so for the whole flight only the tweens
		// move its transform.
		jumpingCar.enabled = false;
		offsetRotationSum = Quaternion.identity;
		offsetRotation = Quaternion.identity;
		// k starts at the 0.2 threshold so the first tween update picks an angle at once. After
		// that, a new angle in [-5, 5] degrees is drawn each time 0.2 seconds of frame time add
		// up, and the same angle is applied about the up, left and forward axes.
		var angle = 0f;
		var k = 0.2f;
		tweenerGame.addTween(jumpingCar, time, 0f, 1f).tag(jumpingCar).onUpdate((self, value) =>
		{
			if (self != null)
			{
				k += Time.deltaTime;
				if (k >= 0.2f)
				{
					angle = Random.Range(-5f, 5f);
					k = 0f;
				}
				offsetRotation = Quaternion.AngleAxis(angle, Vector3.up);
				offsetRotation *= Quaternion.AngleAxis(angle, Vector3.left);
				offsetRotation *= Quaternion.AngleAxis(angle, Vector3.forward);
            }
        });

		
		// This tween feeds a distance running from 0 to curve.length, over the same time, to
		// Interpolate, which places the car on the curve.
		tweenerGame.addTween(jumpingCar, time, 0f, curve.length)
			.onUpdate(Interpolate)
			.onComplete((self) =>
			{
                if (self == null)
                {
                    return;
                }
				// Setting currentY to the end height makes the car's UpdateHeight start falling
				// from where the flight left it instead of snapping to the road.
				self.currentY = self.transform.position.y;
				// Distance moves on by the full curve length, on top of what Interpolate added
				// each frame from car.speed.
				self.distance += curve.length;
                // Matching targetShift to shift keeps the car at its lateral place after the
                // flight instead of easing back toward an old target.
                self.targetShift = self.shift;
                self.enabled = true;
                self.StartTrampolineDown(self.transform.rotation);
				OnComplete(this);
			}).tag(jumpingCar);
	}

	/// <summary>
	/// The parameter is not read; landing is watched only from the end of the flight onward.
	/// </summary>
	private void OnComplete(AITrampoline self)
	{
		GlobalEvents.OnCarLand.Register(this, OnCarLand);
	}

    /// <summary>
    /// Unregisters itself on the first landing event it gets, so the sparks and the finish event
    /// fire once per flight; Car.UpdateHeight raises OnCarLand when a car goes from aired to
    /// grounded.
    /// </summary>
    private void OnCarLand(Car car)
    {
        GlobalEvents.OnCarLand.Unregister(OnCarLand);
        SoundsManager.PlaySparksSound();
        EffectsManager.PlaySparks(car.transform, car.transform.position);
		if (car == PlayerCar.GetCar())
		{
			GlobalEvents.OnTrampolineJumpFinish.Call(PlayerCar.GetCar());
		}
	}


	/// <summary>
	/// Receives the tweened distance along the curve. It also moves the car's road distance on by
	/// car.speed per second, so its track position keeps advancing while it flies.
	/// </summary>
	private void Interpolate(Car jumpingCar, float currentDistance)
	{
		if (jumpingCar == null || car == null)
			return;

		float dt = Time.deltaTime;
		jumpingCar.distance += car.speed * dt;
        curve.CalculateTransformByDistance(currentDistance, jumpingCar.transform);
        // Slerping by dt * 5 lets the random wobble accumulate smoothly; at dt 0.02 the sum moves
        // 10% of the way toward itself times offsetRotation each frame.
        offsetRotationSum = Quaternion.Slerp(offsetRotationSum, offsetRotationSum * offsetRotation, dt * 5f);
		jumpingCar.transform.rotation *= offsetRotationSum;
        jumpingCar.transform.position += offset;
	}
}
