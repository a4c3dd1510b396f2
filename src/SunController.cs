/*
 * Keeps a sun transform at a fixed offset from the game camera, turned to face it, on every
 * LateUpdate. The static accessors reach the most recent instance to run Awake.
 */
using UnityEngine;

public class SunController : MonoBehaviourExt
{
	public Transform gameCamera;
	public Light light;
	public Transform sunTransform;
	public Vector3 offset;

	private static SunController instance;

	public void Awake()
	{
		instance = this;
	}

	public static Light GetSunLight()
	{
		return instance.light;
	}

	public static void SetOffset(Vector3 offset)
	{
		instance.offset = offset;
	}

	public void LateUpdate()
	{
		if (this.gameCamera == null ||
		    this.light == null ||
		    this.sunTransform == null) return;

		// the offset is added to the camera's position, so SetOffset takes effect on the next
		// LateUpdate.
		var p = gameCamera.position;
		p.x += offset.x;
		p.y += offset.y;
		p.z += offset.z;

		sunTransform.position = p;
		// because the sun sits at the camera position plus offset, facing the camera points it
		// along minus offset, so its direction depends only on offset.
		sunTransform.LookAt(gameCamera);
	}
}
