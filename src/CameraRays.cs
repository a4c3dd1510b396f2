/*
 * Passes the camera to InputController whenever enabled; the disable and car-spawn handlers are
 * empty.
 */
using UnityEngine;

public class CameraRays: MonoBehaviourExt
{
	public Vector3 offset;
	public float depth;

	private Car playerCar;

	public void OnEnable()
	{
		InputController.SetCamera (camera);
	}

	public void OnDisable()
	{
	}

	private void OnCarSpawn(Car car)
	{
	}
}
