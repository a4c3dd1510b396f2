/*
 * Turns a slider position into a graphics quality step and saves it on hide if it changed. When
 * enabled, the object deactivates itself and refreshes the grid.
 */
using UnityEngine;

public class ControlGraphics : MonoBehaviourExt
{
	public Grid grid;
	public UISlider slider;

	private int quality;
	private bool changed;

	public void OnEnable()
	{
		this.gameObject.SetActive(false);
		this.grid.UpdateGrid();
	}

	public void OnValueChanged(float newValue)
	{
		// For example, numberOfSteps 4 and value 0.5 give ceil(1.5) = 2.
		int newIndex = Mathf.CeilToInt(newValue * (this.slider.numberOfSteps - 1));
		if(this.quality != newIndex)
		{
			this.quality = newIndex;
			this.changed = true;
		}
	}

	/// <summary>
	/// Unsubscribes from the last window before saving.
	/// </summary>
	private void OnHide(Window window)
	{
		Window currentWindow = Windows.GetLastWindow();
		currentWindow.OnHideStart -= OnHide;

		if(this.changed)
		{
			Settings.SetGraphicsQuality(this.quality);
		}
	}
}
