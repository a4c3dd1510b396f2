/*
 * Shows the result of a multiplayer race. The screen opens in a "not completed" state. If the room
 * hasn't finished, it listens to the opponent's point updates and finish events, animating the
 * opponent's score until the finish arrives. UpdateFinishState then closes the session and shows
 * either the won award or the lost panel. A winner may watch a video to receive the race's cash a
 * second time.
 */
using UnityEngine;

public class FinishScreenMultiplayerEvent : WindowEvent
{

	public ME.Tweener tweener;
	public MultiplayerCost wonAward;
	public GameObject wonContainer;
	public GameObject lostContainer;
	public GameObject notCompletedContainer;
	public UILabel header;
	public MultiplayerAward award;
	public EveryplayShare everyplayShare;
	public FreeRideOpponentItem opponent;
	public GameObject x2CashContainer;

	private int currentScore = 0;
	private RaceResult raceResult;

	public void InitEvents ()
	{
		// Paired with the removals in OnDisable. Removing a handler that was never added is a
		// no-op in C#, so OnDisable is harmless when the room was already complete.
		Multiplayer.roomInfo.opponent.onMultiplayerUpdatePoints += OnPointsUpdate; 
		Multiplayer.roomInfo.opponent.onMultiplayerFinish += UpdateFinishState; 
	}

	public void OnDisable ()
	{
		Multiplayer.roomInfo.opponent.onMultiplayerUpdatePoints -= OnPointsUpdate; 
		Multiplayer.roomInfo.opponent.onMultiplayerFinish -= UpdateFinishState; 
	}

	public override void OnHideStart (Window window)
	{
		Multiplayer.CloseCurrentSession ();
	}

	public override void OnInit (object raceResult)
	{
		wonAward.Hide ();
		wonContainer.SetActive (false);
		lostContainer.SetActive (false);
		notCompletedContainer.SetActive (true);

		// Seeds the animated score, so the first point tween starts from the opponent's current
		// points.
		currentScore = Multiplayer.roomInfo.opponent.points;
		if (!Multiplayer.roomInfo.completed) {
			InitEvents ();
		} else {
			UpdateFinishState ();
		}

		this.raceResult = raceResult as RaceResult;
		header.text = Multiplayer.mapInfo.GetTitle ();
		opponent.Init (Multiplayer.roomInfo.opponent);

		if (everyplayShare != null)
			everyplayShare.Init ();

		if (award != null)
			award.Init (this.raceResult);

		if (x2CashContainer != null)
			x2CashContainer.SetActive(Multiplayer.roomInfo.IsMeWon(false) && VideoService.CanShowVideo());
	}

	public void X2Cash ()
	{
		VideoService.ShowVideo(delegate() {
			// Adds the race cash once more and displays twice its value, then hides the container
			// so the bonus can't be taken again.
			UserData.AddCash (raceResult.cash);
			award.SetValue (raceResult.cash * 2);
			x2CashContainer.SetActive(false);
		});
	}

	void OnPointsUpdate (int newScore, float nextUpdate)
	{
		// Only one score tween runs at a time. Each update animates from the last shown value to
		// the new score over `nextUpdate` seconds, and currentScore tracks progress so an
		// interrupted tween resumes from where it stopped.
		tweener.removeTweens (this);
		tweener.addTween<UILabel> (opponent.points, nextUpdate, currentScore, newScore).tag (this)
			.onUpdate (delegate(UILabel obj, float value) {
				if (obj != null) {
					currentScore = Mathf.RoundToInt (value);
					obj.text = Strings.FormatCost (currentScore);
				}
			});
	}

	void UpdateFinishState ()
	{
		// Also called from OnHideStart, so the session is closed whichever way the screen ends.
		Multiplayer.CloseCurrentSession ();

		notCompletedContainer.SetActive (false);
		if (Multiplayer.roomInfo.IsMeWon (false)) {
			wonAward.Show (Multiplayer.mapInfo.GetMultiplayerWonAward ());
			wonContainer.SetActive (true);
			lostContainer.SetActive (false);
		} else {
			wonContainer.SetActive (false);
			lostContainer.SetActive (true);
		}
	}
}
