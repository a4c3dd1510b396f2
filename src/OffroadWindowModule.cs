/*
 * Offroad HUD. The fill bar shows 1 minus the offroad progress, and an LED blinks while progress
 * is at or below 0.4. SetActiveState also switches the Offroad system on or off.
 */
using UnityEngine;

public class OffroadWindowModule : WindowModule {

	public ME.Tweener tweener;
	public UIAlpha ledIndicator;
	public UISprite fill;

	/// <summary>
	/// Records whether the LED is blinking, so the tween is started or stopped only when the red
	/// state changes.
	/// </summary>
	[System.NonSerialized] bool lastRedState;

	#region public

	public override string GetName() {
		
		return "OffroadModule";

	}

	public override void SetActiveState(bool state) {
		
		base.SetActiveState(state);
		
		Offroad.SetActive(state);

	}
	
	public override void OnEnable() {
		
		base.OnEnable();
		
		Offroad.onProgressChanged += this.OnProgressChanged;
		Offroad.onEnd += this.OnOffroadEnd;

	}

	public override void OnDisable() {
		
		base.OnDisable();
		
		Offroad.onProgressChanged -= this.OnProgressChanged;
		Offroad.onEnd -= this.OnOffroadEnd;

	}

	public override void OnInit() {
		
		this.lastRedState = false;
		this.ledIndicator.alpha = 0f;

	}

	void OnProgressChanged(float progress) {

		// A progress of 0.4 counts as red and 0.41 does not. At 0.4 the fill is 0.6.
		bool isRed = progress <= 0.4f;
		if (this.lastRedState == false && isRed == true) {
			
			this.tweener.removeTweens(this);
			// An endless reflected fade between alpha 0 and 1 in 0.3 s steps. It is tagged with
			// this module so that removeTweens can stop it.
			this.tweener.addTween(this.ledIndicator, 0.3f, 0f, 1f).onUpdate((UIAlpha obj, float value) => {

				if (obj != null) obj.alpha = value;

			}).reflect().repeat().tag(this);

			this.lastRedState = isRed;

		} else if (this.lastRedState == true && isRed == false) {

			this.tweener.removeTweens(this);
			this.ledIndicator.alpha = 0f;
			this.lastRedState = false;

		}

		this.fill.fillAmount = 1f - progress;

	}

	void OnOffroadEnd() {
		
	}

	#endregion

}
