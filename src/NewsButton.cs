/*
 * Drives a news button whose badge shows the unread count. If news exists on enable, it listens
 * for read and update events and plays an animated reveal. If there is none, it hides its own
 * GameObject and waits for the first update to reactivate it, which runs OnEnable again. The
 * arrival handler stays subscribed while inactive and is removed on arrival or destroy.
 */
using UnityEngine;
using System.Collections;

public class NewsButton : MonoBehaviourExt {

	public ME.Tweener tweener;
	public Transform badge;
	public UILabel counter;

	public void OnEnable() {

		if (News.GetItems().Length > 0) {

			News.onNewsRead += this.UpdateCount;
			News.onNewsUpdated += this.UpdateCount;

			this.UpdateCount(true);

		} else {

			News.onNewsUpdated += this.OnNewsArrived;
			this.gameObject.SetActive(false);

		}

	}

	public void OnDisable() {

		News.onNewsRead -= this.UpdateCount;
		News.onNewsUpdated -= this.UpdateCount;

	}

	public override void OnDestroy() {

		News.onNewsUpdated -= this.OnNewsArrived;

	}

	private void OnNewsArrived() {

		News.onNewsUpdated -= this.OnNewsArrived;
		this.gameObject.SetActive(true);

	}

	public void UpdateCount() {
		
		this.UpdateCount(false);

	}

	/// <summary>
	/// With animate, the badge collapses and the counter hides. After two seconds a coroutine
	/// bounces the badge in and fades the counter in. Without animate, only the text changes.
	/// </summary>
	public void UpdateCount(bool animate) {

		var count = News.GetUnreadCount();

		if (animate == true) {

			this.counter.alpha = 0f;
			this.badge.localScale = Vector3.zero;

			if (count > 0) {

				StartCoroutine(this.UpdateCountYield());

			}

		} else {

			this.counter.text = count.ToString();

		}

		// Badge visibility follows the count in both modes, so a zero count hides it even
		// mid-animation.
		if (count == 0) {

			this.badge.gameObject.SetActive(false);

		} else {

			this.badge.gameObject.SetActive(true);

		}

	}

	private IEnumerator UpdateCountYield() {
		
		yield return new WaitForSeconds(2f);

		this.tweener.removeTweens(this);
		this.tweener.addTweenScaleXY(this.badge, 1f, Vector3.zero, Vector3.one).ease(ME.Ease.OutBounce).tag(this).onComplete((obj) => {

			// The count is read again here, because news may have been read during the wait.
			this.counter.text = News.GetUnreadCount().ToString();
			this.tweener.addTween(this.counter, 0.5f, 0f, 1f).tag(this).onUpdate((obj2, value) => {
				
				this.counter.alpha = value;
				
			});

		});

	}

}
