/*
 * Shows the player's name, avatar and VIP mark, plus a badge counting uncollected achievements.
 * Enabling subscribes to the achievement completed and collected events and runs an animated
 * refresh, and disabling unsubscribes. Only the badge is toggled, so this component stays active
 * and keeps listening when the count is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ME;

public class UserObserver : MonoBehaviourExt
{
	public Tweener tweener;

	public Transform badge;
	public UILabel counter;

	public UILabel username;
	public UITexture avatar;
	public UITexture VIP;

	public void OnEnable()
	{
		Achievements.onCompleted += this.UpdateCount;
		Achievements.onCollected += this.UpdateCount;

		this.UpdateCount(true);
	}

	public void OnDisable()
	{
		Achievements.onCompleted -= this.UpdateCount;
		Achievements.onCollected -= this.UpdateCount;
	}

	/// <summary>
	/// Pushes the current name, avatar and VIP state through the same per-field handlers.
	/// </summary>
	public void Init()
	{
		this.OnUserNameChanged(UserData.GetUserName());
		this.OnUserAvatarChanged(UserData.GetUserAvatar());
		this.OnUserVIPStatusChanged(UserData.IsVIPStatus());
	}

	public void OnUserVIPStatusChanged(bool state)
	{
		this.VIP.gameObject.SetActive(state);
	}

	public void OnUserNameChanged(string username)
	{
		this.username.text = username;
	}

	public void OnUserAvatarChanged(Texture2D avatar)
	{
		UITexture.SetTexture(this.avatar, avatar);
	}

	public void UpdateCount()
	{
		this.UpdateCount(false);
	}

	public void UpdateCount(bool animate)
	{
		int count = Achievements.GetUncollectedCount();

		if(animate == true)
		{
			this.counter.alpha = 0f;
			// The badge starts at zero scale with the counter invisible. After two seconds the
			// badge bounces in, then the count is set and fades in over half a second.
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
			this.badge.gameObject.SetActive(false);
		}
		else
		{
			this.badge.gameObject.SetActive(true);
		}
	}

	private IEnumerator UpdateCountYield()
	{
		yield return new WaitForSeconds(2f);
		
		// Drops earlier tweens tagged with this component so that overlapping refreshes don't
		// stack.
		this.tweener.removeTweens(this);
		this.tweener.addTweenScaleXY(this.badge, 1f, Vector3.zero, Vector3.one)
			.ease(Ease.OutBounce)
				.tag(this)
					.onComplete((obj) => {
						this.counter.text = Achievements.GetUncollectedCount().ToString();

						this.tweener.addTween(this.counter, 0.5f, 0f, 1f)
							.tag(this)
								.onUpdate((obj2, value) => {
									this.counter.alpha = value;
								});
					});
	}
}
