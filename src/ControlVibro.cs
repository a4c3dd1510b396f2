/*
 * A toggle for vibration; SetState saves the state and shows activeContainer while it is on.
 */
using UnityEngine;

public class ControlVibro : MonoBehaviourExt
{
	public GameObject activeContainer;

	public void OnEnable()
	{
		this.SetState(Settings.IsVibroEnabled());
	}

	public void OnToggle()
	{
		this.SetState(!Settings.IsVibroEnabled());
	}

	private void SetState(bool state)
	{
		Settings.SetVibroState(state);
		this.activeContainer.SetActive(state);
	}
}
