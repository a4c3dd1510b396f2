/*
 * Reads the screen quality into the slider and subscribes to the last window's OnHideStart. It
 * saves only when that window starts hiding and the value has changed; the handler unsubscribes
 * itself.
 */
using UnityEngine;

public class ControlGraphicsScreen : MonoBehaviourExt
{
	public Grid grid;
	public UISlider slider;

	private float quality;
	private bool changed;

	public void OnEnable()
	{
		Window currentWindow = Windows.GetLastWindow();
		currentWindow.OnHideStart += OnHide;

		this.quality = Settings.GetGraphicsScreenQuality();
		this.slider.Set(this.quality, true);
	}

	public void OnValueChanged(float newValue)
	{
		if(this.quality != newValue)
		{
			this.quality = newValue;
			this.changed = true;
		}
	}

	private void OnHide(Window window)
	{
		Window currentWindow = Windows.GetLastWindow();
		currentWindow.OnHideStart -= OnHide;

		if(this.changed)
		{
			Settings.SetGraphicsScreenQuality(this.quality, true);
		}
	}
}
