/*
 * Animates one stat row: the bar fill and the number move from their current values over 0.5 s,
 * and the number is shown through the label's localized format string.
 */
using UnityEngine;

public class CarViewParametersItem : MonoBehaviourExt
{
	public ME.Tweener tweener;
	public UILabel label;
	public UISprite slider;
	private int currentValue;

	public void SetValue(float percent, int value)
	{
		float duration = 0.5f;

		// Removing the tweens tagged with this makes a new call start from the bar's present fill
		// instead of running beside an older tween.
		tweener.removeTweens(this);

		tweener.addTween(slider, duration, slider.fillAmount, percent)
			.onUpdate((obj, _value)=>
			{
				obj.fillAmount = _value;
			}).tag(this);

		tweener.addTween(label, duration, currentValue, value)
			.onUpdate( (UILabel obj, float _value)=>
			{
				obj.text = string.Format(Localization.Localize(this.label.localization), Mathf.RoundToInt(_value));
			} ).tag(this);

		// The target is stored at once, so an interrupted count restarts from it: going from 0 to
		// 10, stopped at 4, then set to 20 counts from 10.
		currentValue = value;
	}
}
