/*
 * Shows the player's avatar, a score label that counts toward each new score, and a row of stars.
 * OnInit resets the score to zero, starts each star inactive and subscribes to the score and star
 * events; OnDisable unsubscribes. Each score change tweens the label from the value currently
 * displayed.
 */
using ME;
using UnityEngine;

public class MissionsUserScores : MonoBehaviourExt 
{
	[System.Serializable]
	public class Star
	{
		public GameObject active;
		public UIAlpha highlight;
		public UIAlpha highlightBorder;

		/// <summary>
		/// once SetActive has run, both SetActive and SetInactive return early, so the star stays
		/// lit; Init does not clear this flag.
		/// </summary>
		private bool highlighted;
		public void Init()
		{
			this.highlight.alpha = 0f;
			this.highlightBorder.alpha = 0f;
			this.SetInactive();
		}
		public void SetActive(Tweener tweener)
		{
			if (this.highlighted == true) return;

			this.highlighted = true;
			this.highlight.gameObject.SetActive(true);
			this.highlightBorder.gameObject.SetActive(true);

			// earlier tweens tagged with this star are dropped before the new ones start.
			tweener.removeTweens(this);
			// the highlight flashes from alpha 1 to 0 over 0.1 s, five times, and is then hidden.
			tweener.addTween<UIAlpha>(this.highlight, 0.1f, 1f, 0f).repeat(5).tag(this).onUpdate((obj, value) => {
				if (obj != null) obj.alpha = value;
			}).onComplete((obj) => {
				if (obj != null) obj.gameObject.SetActive(false);
			});

			// the border shrinks from double size to normal over 0.5 s and is then hidden.
			tweener.addTweenScaleXY(this.highlightBorder.transform, 0.5f, Vector3.one * 2f, Vector3.one).tag(this).onUpdate((obj, value) => {
				this.highlightBorder.alpha = 1f - value;
			}).onComplete((obj) => {
				if (obj != null) obj.gameObject.SetActive(false);
			});

			this.active.SetActive(true);
		}
		public void SetInactive()
		{
			if (this.highlighted == true) return;
			
			this.active.SetActive(false);
		}
	}
	
	public UITexture avatar;
	public UILabel score;
	public Star[] stars;
	public UISprite starsFill;
	public Tweener tweener;

	private int currentScore;

	public void InitEvents()
	{
		Missions.onStarsChanged += this.OnStarsChanged;
		GameEventsController.onScoreChanged += this.OnScoreChanged;
	}

	public void DeinitEvents()
	{
		Missions.onStarsChanged -= this.OnStarsChanged;
		GameEventsController.onScoreChanged -= this.OnScoreChanged;
	}

	public void OnDisable()
	{
		this.DeinitEvents();
	}

	public void OnInit()
	{
		this.currentScore = 0;
		
		UITexture.SetTexture(this.avatar, UserData.GetUserAvatar());
		this.SetScore(this.currentScore);

		foreach (var star in this.stars) star.Init();

		this.InitEvents();
	}

	private void OnStarsChanged(int newStars)
	{
	}

	private void OnScoreChanged(int newScore, int delta)
	{
		this.SetScore(newScore);
	}

	private void SetScore(int newScore)
	{
		// currentScore is updated on every tween step, so a new change starts from the value on
		// screen: at 400 on the way to 1000, a new score of 1200 tweens from 400 to 1200.
		this.tweener.removeTweens(this);
		this.tweener.addTween<UILabel>(score, 0.5f, this.currentScore, newScore).tag(this).onUpdate((obj, value) => {
			if (obj != null)
			{
				this.currentScore = Mathf.RoundToInt(value);
				obj.text = Strings.FormatCost(this.currentScore);
			}
		});
	}
}
