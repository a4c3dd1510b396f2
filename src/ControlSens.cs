/*
 * The slider loads the sensitivity and saves it on every change.
 */
using UnityEngine;

public class ControlSens : MonoBehaviourExt
{
	public UISlider slider;

	public void OnEnable()
	{
		this.slider.Set(Settings.GetSensitivity(), true);
	}

	public void OnValueChanged(float newValue)
	{
		Settings.SetSensitivity(newValue);
	}
}
