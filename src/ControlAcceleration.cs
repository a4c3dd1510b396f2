/*
 * A button that steps through the acceleration options from Settings, saves the index and shows
 * its localized caption; OnLocalize reloads options and caption.
 */
using UnityEngine;

public class ControlAcceleration : MonoBehaviourExt
{
	public UILabel caption;
	private string[] options;

	void OnLocalize()
	{
		this.OnEnable();
	}

	public void OnEnable()
	{
		this.options = Settings.GetAccelerationOptions();
		SetValue(Settings.GetAccelerationType());
	}

	/// <summary>
	/// The index wraps: with three options, 2 becomes 0.
	/// </summary>
	public void OnClick()
	{
		int value = Settings.GetAccelerationType();
		value++;
		if(value >= this.options.Length)
			value = 0;
		Settings.SetAccelerationType(value);
		SetValue(value);
	}

	public void SetValue(int index)
	{
		this.caption.text = Localization.Localize(this.options[index]);
	}
}
