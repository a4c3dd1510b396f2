/*
 * The slider saves music volume on every change; the toggle saves on or off and shows
 * activeContainer while music is on.
 */
using UnityEngine;

public class ControlMusic : MonoBehaviourExt
{
	public UISlider slider;
	public GameObject activeContainer;

	public void OnEnable()
	{
		this.slider.Set(Settings.GetMusicVolume(), true);
		this.SetState(Settings.IsMusicOn());
	}

	public void OnValueChanged(float newValue)
	{
		Settings.SetMusicVolume(newValue);
	}

	public void OnToggle()
	{
		this.SetState(!Settings.IsMusicOn());
	}

	private void SetState(bool state)
	{
		Settings.SetMusicState(state);
		this.activeContainer.SetActive(state);
	}
}
