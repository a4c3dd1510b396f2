/*
 * Switches the camera between two serialized presets of field of view, local position and local
 * Euler rotation, chosen by the old-camera setting.
 */
using UnityEngine;

public class CameraState : MonoBehaviourExt
{
	[System.Serializable]
	public class Item
	{
		public float fieldOfView = 35f;
		public Vector3 position = new Vector3(0.9f, 8.4f, -27.6f);
		public Vector3 rotation = new Vector3(12.92f, -7.3f, 0f);

		public void Apply(Camera camera)
		{
			camera.fieldOfView = fieldOfView;
			camera.transform.localPosition = position;
			camera.transform.localEulerAngles = rotation;
		}
	}

	public Item oldCamera;
	public Item newCamera;

	public void OnEnable()
	{
		Settings.onCameraChanged += OnCameraChanged;
		// Applied once right away so the camera matches the current setting before any change
		// event fires.
		OnCameraChanged (Settings.IsOldCameraEnabled ());
	}

	public void OnDisable()
	{
		Settings.onCameraChanged -= OnCameraChanged;
	}

	private void OnCameraChanged(bool state)
	{
		if (state)
			oldCamera.Apply (camera);
		else 
			newCamera.Apply (camera);
	}
}
