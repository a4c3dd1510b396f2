/*
 * The slider saves sound volume on every change; the toggle saves on or off and shows
 * activeContainer while sound is on.
 */
using UnityEngine;

public class ControlSound : MonoBehaviourExt
{
	public UISlider slider;
	public GameObject activeContainer;

	public void OnEnable()
	{
		this.slider.Set(Settings.GetSoundVolume(), true);
		this.SetState(Settings.IsSoundOn());
	}

	public void OnValueChanged(float newValue)
	{
		Settings.SetSoundVolume(newValue);
	}

	public void OnToggle()
	{
		this.SetState(!Settings.IsSoundOn());
	}

	private void SetState(bool state)
	{
		Settings.SetSoundState(state);
		this.activeContainer.SetActive(state);
	}
}
