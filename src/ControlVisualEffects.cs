/*
 * The slider loads the visual effects setting and saves it on every change.
 */
using UnityEngine;

public class ControlVisualEffects : MonoBehaviourExt
{
	public UISlider slider;

	public void OnEnable()
	{
		this.slider.Set(Settings.GetVisualEffects(), true);
	}

	public void OnValueChanged(float newValue)
	{
		Settings.SetVisualEffects(newValue);
	}
}
