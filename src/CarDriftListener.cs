/*
 * Each frame, decides from the car's turn remainder, acceleration delta and height whether a drift
 * starts or ends, and raises the global drift events; a crash mid-drift ends the drift and
 * disables the component until reset.
 */
using UnityEngine;

public class CarDriftListener : MonoBehaviour
{
	public Car car;
	public CarTurnListener turnListener;

	private bool isDrifting = false;

	private void Awake()
	{
		GlobalEvents.OnReset.Register (this, OnReset);
		GlobalEvents.OnPlayerCarCrash.Register (this, OnPlayerCarCrash);
	}

	private void OnPlayerCarCrash(Car car)
	{
		if (isDrifting) {
			GlobalEvents.OnDriftEnd.Call (car);
			isDrifting = false;
			enabled = false;
		}
	}

	private void OnReset()
	{
		enabled = true;
	}

	private void Update()
	{
		float currentTurnDirection = 0f;

		if (turnListener.isTurningLeft)
			currentTurnDirection = -1f;
		if (turnListener.isTurningRight)
			currentTurnDirection = 1f;

		CheckDrift(currentTurnDirection);
	}

	private void CheckDrift(float currentTurnDirection)
	{
		var turned = NumbersExtensions.Abs(car.turnRemains) > 0.1;
		var accelerate = car.accelerationDelta < -0.1;
		var isGrounded = car.relativeHeight <= car.gravity * Time.deltaTime;
		// Needs a held turn input whose sign matches turnRemains, e.g. the right key (1) with
		// turnRemains 0.3; no input gives 0 and never matches.
		var sameDirection = currentTurnDirection != 0f && NumbersExtensions.Sign(car.turnRemains) == currentTurnDirection;

		if (sameDirection && !isDrifting && turned && accelerate && isGrounded)
		{
			isDrifting = true;
			GlobalEvents.OnDriftBegin.Call (turnListener.playerCar);
		}

		if (isDrifting)
		{
			// Acceleration is only required to start a drift, not to keep it.
			if (!sameDirection || !turned || !isGrounded)
			{
				isDrifting = false;
				GlobalEvents.OnDriftEnd.Call (turnListener.playerCar);
			}
		}
	}
}
