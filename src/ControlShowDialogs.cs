/*
 * A toggle for showing dialogs; SetState saves the state and shows activeContainer while it is on.
 */
using UnityEngine;

public class ControlShowDialogs : MonoBehaviourExt
{
	public GameObject activeContainer;

	public void OnEnable()
	{
		this.SetState(Settings.IsShowDialogs());
	}

	public void OnToggle()
	{
		this.SetState(!Settings.IsShowDialogs());
	}

	private void SetState(bool state)
	{
		Settings.SetShowDialogs(state);
		this.activeContainer.SetActive(state);
	}
}
