/*
 * Fills a grid of PoliceStar items, one per PoliceStars.GetCount(), like a single progress bar
 * split across the stars. It can also animate every full star. The animation has two parts: a
 * tween bobs each star's root up and down, in opposite directions for neighbouring stars, and
 * Update swaps both sprites between two names every 0.1 s.
 */
using UnityEngine;
using ME;

public class PoliceStar : GridItem 
{
	public Transform root;
	public UISprite back;
	public UISprite fill;

	private bool isFull;
	private bool animationStarted;
	private bool animationState;
	private float animationTimer;

	public void StartAnimation(bool even)
	{
		// isFull is checked only when animation starts, so a star that fills later does not
		// animate until the grid's animation is ended and started again.
		if (this.isFull == false) return;
		if (this.animationStarted == true) return;

		this.animationStarted = true;
		this.animationState = false;
		var down = Vector3.down * 5f;
		var up = Vector3.up * 5f;
		TweenerGlobal.instance.removeTweens(this);
		// even-indexed stars move from 5 units down to 5 up and odd ones the other way, so
		// neighbours bob against each other.
		TweenerGlobal.instance.addTween(this.root, 0.5f, even ? down : up, even ? up : down).reflect().repeat().tag(this);
	}

	public void EndAnimation()
	{
		if (this.animationStarted == false) return;

		this.animationStarted = false;
		TweenerGlobal.instance.removeTweens(this);
		// only the position is reset; both sprites keep whichever name they had last.
		this.root.localPosition = Vector3.zero;
	}

	public void SetProgress(float progress)
	{
		fill.fillAmount = progress;
		this.isFull = false;
		// any progress of 1 or more counts as full.
		if (progress >= 1f) this.isFull = true;
	}

	public void Update() {
		if (this.animationStarted == false) return;

		// unscaled time keeps the sprite swap running while the game's time scale is zero.
		this.animationTimer += Time.unscaledDeltaTime;
		if (this.animationTimer >= 0.1f) {
			this.animationState = !this.animationState;
			this.animationTimer = 0f;
			
			this.back.spriteName = (this.animationState == true ? "police_1" : "police_2");
			this.fill.spriteName = (this.animationState == true ? "police_1" : "police_2");
		}
	}
}

public class PoliceStarsGrid : GridController 
{
	private bool animationStarted;

	public override void OnInit() {
		this.Clear();

		var starsCount = PoliceStars.GetCount();
		for (var i = 0; i < starsCount; ++i) {
			var police = this.CreateItemInstance<PoliceStar>();
			police.SetProgress(0f);
		}

		this.UpdateContent();
	}

	public void StartAnimation()
	{
		if (this.animationStarted == true) return;

		this.animationStarted = true;
		for (int i = 0, count = this.GetCount(); i < count; ++i) {
			this.GetItem<PoliceStar>(i).StartAnimation(i % 2 == 0);
		}
	}

	public void EndAnimation()
	{
		if (this.animationStarted == false) return;

		this.animationStarted = false;
		for (int i = 0, count = this.GetCount(); i < count; ++i) {
			this.GetItem<PoliceStar>(i).EndAnimation();
		}
	}

	public void SetStarProgress(int index, float progress)
	{
		for (int i = 0, count = this.GetCount(); i < count; ++i) {
			var star = this.GetItem<PoliceStar>(i);
			// for five stars, index 2 with progress 0.4 gives 1, 1, 0.4, 0, 0.
			if (i < index) star.SetProgress(1f);
			else if (i > index) star.SetProgress(0f);
			else star.SetProgress(progress);
		}
	}
}
