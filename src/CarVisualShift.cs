/*
 * Shows a target object while the player car exists and lets callers place it sideways: SetShift
 * puts it 20 units ahead of the player, at the player's height, at world x equal to the shift.
 */
using UnityEngine;

public class CarVisualShift : MonoBehaviourExt
{
	public Transform targetRoot;

	private Car playerCar;

	private static CarVisualShift instance;

	public void Awake()
	{
		// The last instance to wake is the one SetShift uses; SetShift reads playerCar, so it
		// needs a spawn event first.
		instance = this;
	}

	public void OnEnable()
	{
		GlobalEvents.OnPlayerCarSpawn.Register (this, OnSpawn);
		GlobalEvents.OnPlayerCarCrash.Register (this, OnDespawn);
	}

	public void OnDisable()
	{
		GlobalEvents.OnPlayerCarSpawn.Unregister(OnSpawn);
		GlobalEvents.OnPlayerCarCrash.Unregister(OnDespawn);
	}

	private void OnSpawn(Car playerCar)
	{
		this.playerCar = playerCar;
		targetRoot.gameObject.SetActive (true);
	}

	private void OnDespawn(Car playerCar)
	{
		targetRoot.gameObject.SetActive (false);
	}

	public static void SetShift(float shift)
	{
		var instance = CarVisualShift.instance;
		var playerPosition = instance.playerCar.transform.position;
		playerPosition.x = 0;
		instance.targetRoot.position = playerPosition + Vector3.right * shift + Vector3.forward * 20f;
	}
}
