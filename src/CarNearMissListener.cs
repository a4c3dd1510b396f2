/*
 * Reports near misses: each frame, traffic cars whose colliders overlap this car's collider are
 * remembered, and one that stops overlapping raises OnNearMiss unless its object was registered by
 * a car hit or a rail start. Both sets are cleared on reset, and destroyed or inactive cars are
 * dropped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarNearMissListener : MonoBehaviour
{
	public Car car;
	public ME.MECollider collider;
	
	private HashSet<Car> carsToCheck = new HashSet<Car>();
	private HashSet<GameObject> carsToIgnore = new HashSet<GameObject>();

	private void Reset()
	{
		car = GetComponent<Car>();
	}

	private void Awake()
	{
		GlobalEvents.OnReset.Register (this, OnReset);
		GlobalEvents.OnCarHit.Register (this, OnCarHit);
		GlobalEvents.OnRailBegin.Register (this, OnRailBegin);
	}

	private void OnRailBegin(Rail rail)
	{
		carsToIgnore.Add(rail.gameObject);
	}

	private void OnCarHit(Car car)
	{
		carsToIgnore.Add(car.gameObject);
	}

	private void OnReset()
	{
		carsToCheck.Clear();
		carsToIgnore.Clear();
	}

	private void Update()
	{
		// No checks while airborne, disabled or missing; overlaps recorded earlier stay pending.
		if (car == null || !car.enabled || car.isAired) return;

		var carInstances = TrafficGenerator.instance.instances;
		foreach (var instance in carInstances)
		{
			var child = instance.GetCar();
			if (collider.Intersects(child.collider, false))
			{
				carsToCheck.Add(child);
			}
		}
		
		// Iterates a copy because entries are removed inside the loop.
		var carsToCheckArray = carsToCheck.ToArray();
		foreach (var car in carsToCheckArray)
		{
			if (car == null)
			{
				carsToCheck.Remove(car);
				carsToIgnore.RemoveWhere(item => item == null);
				continue;
			}

			if (!car.gameObject.activeSelf)
			{
				carsToCheck.Remove(car);
				carsToIgnore.Remove(car.gameObject);
				continue;
			}

			//pass if we cars collide with us
			var ignore = carsToIgnore.Contains(car.gameObject);
			// An ignored car stays in carsToCheck without reporting until it deactivates or is
			// destroyed.
			if (!ignore && !collider.Intersects(car.collider, false))
			{
				GlobalEvents.OnNearMiss.Call(car);
				carsToCheck.Remove(car);
			}
		}
	}
}
