/*
 * Shows a badge counting incomplete free-stuff offers and refreshes it whenever an offer
 * completes. Enabling subscribes and runs an animated refresh, and disabling unsubscribes. With no
 * offers left, the whole button is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using ME;
using UnityEngine;

public class FreeStuffButton : MonoBehaviourExt
{
	public Tweener tweener;

	public Transform badge;
	public UILabel counter;

	public void OnEnable()
	{
		UserData.onOfferCompleted += this.UpdateCount;
		
		this.UpdateCount(true);
	}

	public void OnDisable()
	{
		UserData.onOfferCompleted -= this.UpdateCount;
	}

	/// <summary>
	/// This parameterless overload matches the event delegate, so event-driven refreshes set the
	/// text directly without animating.
	/// </summary>
	public void UpdateCount()
	{
		this.UpdateCount(false);
	}

	public void UpdateCount(bool animate)
	{
		int count = FreeStuff.GetIncompletedItems().Length;

		if(animate == true)
		{
			// The counter is hidden and the badge scaled to zero, so the delayed bounce and fade
			// start from nothing.
			this.counter.alpha = 0f;
			this.badge.localScale = Vector3.zero;

			if(count > 0)
			{
				StartCoroutine(this.UpdateCountYield());
			}
		}
		else
		{
			this.counter.text = count.ToString();
		}

		if(count == 0)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	private IEnumerator UpdateCountYield()
	{
		yield return new WaitForSeconds(2f);
		
		this.tweener.removeTweens(this);
		this.tweener.addTweenScaleXY(this.badge, 1f, Vector3.zero, Vector3.one)
			.ease(Ease.OutBounce)
				.tag(this)
					.onComplete((obj) => {
						// The count is read again because offers may have completed during the
						// two-second delay and the bounce.
						this.counter.text = FreeStuff.GetIncompletedItems().Length.ToString();
						
						this.tweener.addTween(this.counter, 0.5f, 0f, 1f)
							.tag(this)
								.onUpdate((obj2, value) => {
									this.counter.alpha = value;
									});
					});
	}
}
