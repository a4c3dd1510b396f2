/*
 * Steps through language text assets; the chosen asset's name becomes the current Localization
 * language and the caption.
 */
using UnityEngine;

public class ControlLanguageSelection : MonoBehaviourExt
{
	public UILabel caption;

	private TextAsset[] options;

	public void OnEnable()
	{
		this.options = Settings.GetLanguageOptions();
		// With an empty list, no language is set when enabled.
		if(options.Length > 0)
		{
			SetValue(Settings.GetLanguageIndex());
		}
	}

	public void OnClick()
	{
		int value = Settings.GetLanguageIndex();
		value++;
		if(value >= this.options.Length)
			value = 0;
		Settings.SetLanguageIndex(value);
		SetValue(value);
	}

	public void SetValue(int index)
	{
		// A stored index out of range falls back to the first language without being written back
		// to Settings.
		if(index < 0 || index >= this.options.Length)
			index = 0;

		string lang = this.options[index].name;
		Localization.instance.currentLanguage = lang;
		caption.text = lang;
	}
}
