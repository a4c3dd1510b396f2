/*
 * A toggle for the old camera setting; SetState saves the state and shows activeContainer while it
 * is on.
 */
using UnityEngine;

public class ControlCamera : MonoBehaviourExt
{
	public GameObject activeContainer;

	public void OnEnable()
	{
		this.SetState(Settings.IsOldCameraEnabled());
	}

	public void OnToggle()
	{
		this.SetState(!Settings.IsOldCameraEnabled());
	}

	private void SetState(bool state)
	{
		Settings.SetOldCameraState(state);
		this.activeContainer.SetActive(state);
	}
}
