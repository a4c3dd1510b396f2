/*
 * The slider loads the physics setting and saves it on every change.
 */
using UnityEngine;

public class ControlPhysics : MonoBehaviourExt
{
	public UISlider slider;

	public void OnEnable()
	{
		this.slider.Set(Settings.GetPhysics(), true);
	}

	public void OnValueChanged(float newValue)
	{
		Settings.SetPhysics(newValue);
	}
}
