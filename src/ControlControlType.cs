/*
 * A button that steps through the control options from Settings, saves the index and shows its
 * localized caption, wrapping past the last.
 */
using UnityEngine;

public class ControlControlType : MonoBehaviourExt
{
	public UILabel caption;
	private string[] options;

	void OnLocalize()
	{
		this.OnEnable();
	}

	public void OnEnable()
	{
		this.options = Settings.GetControlOptions();
		SetValue(Settings.GetControlType());
	}

	public void OnClick()
	{
		int value = Settings.GetControlType();
		value++;
		if(value >= this.options.Length)
			value = 0;
		Settings.SetControlType(value);
		SetValue(value);
	}

	public void SetValue(int index)
	{
		this.caption.text = Localization.Localize(this.options[index]);
	}
}
