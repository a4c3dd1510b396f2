/*
 * Drives the combo HUD from Combo events. When a combo starts, the panel fades in; progress
 * updates fill the bar, and a longer sequence adds to the grid. When a combo ends, the panel
 * blinks, and on success the label counts the awarded points up from zero. All tweens carry this
 * module as their tag, so each start or end cancels whatever is still running. Every path finishes
 * in Reset, which hides the label and panel and clears the grid and bar. SetActiveState also
 * switches the Combo system on or off.
 */
using UnityEngine;

public class ComboWindowModule : WindowModule {

	#region declarations
	
	[SerializeField]
	private UIPanel contentPanel;
	public ComboGrid grid;
	public UISprite fill;
	public ME.Tweener tweener;

	public UILabel points;

	#endregion
	
	#region public
	
	public override string GetName() {
		
		return "ComboModule";
		
	}

	public override void SetActiveState(bool state) {
		
		base.SetActiveState(state);
		
		Combo.SetActive(state);
		
	}
	
	public override void OnEnable() {

		base.OnEnable();
		
		Combo.onRegisterId += this.OnRegisterId;
		Combo.onComboStarted += this.OnComboStarted;
		Combo.onComboEnded += this.OnComboEnded;
		Combo.onComboUpdate += this.OnComboUpdate;
		Combo.onSequenceLengthChanged += this.OnSequenceLengthChanged;

	}
	
	public override void OnDisable() {
		
		base.OnDisable();
		
		Combo.onRegisterId -= this.OnRegisterId;
		Combo.onComboStarted -= this.OnComboStarted;
		Combo.onComboEnded -= this.OnComboEnded;
		Combo.onComboUpdate -= this.OnComboUpdate;
		Combo.onSequenceLengthChanged -= this.OnSequenceLengthChanged;
		
	}

	#endregion

	#region private

	public override void OnInit() {
		
		this.Reset();

	}

	public override void OnShowEnd(Window window) {

		this.Reset();

	}

	private void Reset() {

		this.points.alpha = 0f;
		this.contentPanel.alpha = 0f;

		this.grid.OnInit();

		this.fill.fillAmount = 0f;

	}

	void OnRegisterId(TaskInfo.Id id) {
		
		this.grid.OnRegisterId();

	}
	
	void OnComboUpdate(float progress) {
		
		this.fill.fillAmount = progress;

	}
	
	void OnSequenceLengthChanged(int oldLength, int newLength, TaskInfo.Id nextId) {
		
		// Lengths of zero or below leave the grid as it is. The int is widened to float for this
		// comparison.
		if (newLength > 0f) {

			this.grid.OnLengthChanged(newLength, nextId);

		}

	}
	
	void OnComboStarted() {
		
		this.grid.OnInit();

		this.points.alpha = 0f;

		this.tweener.removeTweens(this);
		// The fade starts from the panel's current alpha. A start that arrives mid-fade therefore
		// carries on from there instead of jumping.
		this.tweener.addTween(this.contentPanel, 0.2f, this.contentPanel.alpha, 1f).onUpdate((UIPanel obj, float value) => {

			if (obj != null) obj.alpha = value;

		}).tag(this);

	}

	void OnComboEnded(bool success, int points) {

		this.tweener.removeTweens(this);

		// The blink runs 5 repeats of 0.1 s from alpha 1 to 0.3, about half a second in all, and
		// then the panel is hidden.
		int repeats = 5;
		float intervalTime = 0.1f;

		float animationTime = 1f;
		const float outputAlpha = 0.3f;
		if (success == true) {
			
			this.grid.OnSuccess();

			this.tweener.addTween(this.contentPanel, intervalTime, 1f, outputAlpha).
				tag(this).repeat(repeats).onUpdate((UIPanel obj, float value) => {

					if (obj != null) obj.alpha = value;

				}).onComplete((UIPanel _) => {
					
					this.contentPanel.alpha = 0f;
					
				});

			this.points.alpha = 1f;
			this.points.text = "0";
			// Counts from 0 up to the points over 1 second. Reset runs when this 1 s count
			// finishes, which is after the half-second blink has already hidden the panel.
			this.tweener.addTween(this.points, animationTime, 0f, points).onUpdate((UILabel obj, float value) => {

				if (obj != null) obj.text = Strings.FormatCost(Mathf.RoundToInt(value), false);

			}).tag(this).onComplete((UILabel _) => {

				this.Reset();

			});

		} else {

			this.grid.OnFailed();

			// On failure no points are shown. Reset runs as soon as the blink completes.
			this.points.alpha = 0f;
			this.tweener.addTween(this.contentPanel, intervalTime, 1f, outputAlpha).
				tag(this).repeat(repeats).onUpdate((UIPanel obj, float value) => {

					if (obj != null) obj.alpha = value;

				}).onComplete((UIPanel _) => {

					this.Reset();

				});

		}
		
	}
	
	#endregion
	
}
