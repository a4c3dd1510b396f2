/*
 * Runs the prompt that offers to continue a failed race, which pauses the race when it opens.
 * OnInit compares the player's bonus lives with the number of the try being continued. It then
 * shows one of two sets of options: a free continue, or a paid continue with an optional share or
 * video continue. After the show animation, a countdown runs, and when it ends the prompt cancels.
 * Every action checks and sets the shared `fired` flag, so only the first continue or cancel takes
 * effect. Continuing raises the window's OnContinue event and cancelling raises OnCancel, and both
 * then hide the window. The static videoUsed flag outlives the window, so once it is set, later
 * prompts skip the video option.
 */
using UnityEngine;
using System.Collections;

public class ContinueRaceWindowEvent : WindowEvent
{
	public static bool videoUsed = false;
	/// <summary>
	/// Counts the try about to be continued, which is the current try plus one. For example, with 2
	/// bonus lives, try 1 gives 2 - 2 = 0, so it is free, while try 2 gives -1, so it is not.
	/// </summary>
	public static bool IsFree ()
	{
		int race = RaceController.GetCurrentRaceTry () + 1;
		int bonusLifes = Cars.GetBonusLifes ();
		int diff = bonusLifes - race;
		return diff >= 0;
	}

	/// <summary>
	/// Unlike IsFree and OnInit, this does not add one to the try, so it reports one more than
	/// OnInit's diff, clamped at zero. For example, 2 lives at try 1 gives 1.
	/// </summary>
	public static int GetFreeCount ()
	{
		int race = RaceController.GetCurrentRaceTry ();
		int bonusLifes = Cars.GetBonusLifes ();
		int diff = bonusLifes - race;
		
		if (diff < 0)
			diff = 0;

		return diff;
	}

	public Grid grid;
	public Transform continueVideo;
	public Transform continueShare;
	public Transform continuePay;
	public Transform continueFree;
	public GameObject[] buttons;
	public UILabel goldCost;
	public UILabel[] timers;
	public UILabel elapsed;
	
	private float timer = 0;
	/// <summary>
	/// Length of the countdown in seconds; OnInit raises it to 5 when a share or video option is
	/// shown.
	/// </summary>
	private float seconds = 3f;
	private int cost;
	/// <summary>
	/// Set by the first continue or cancel, so later clicks and a late timer expiry are ignored.
	/// </summary>
	private bool fired = false;
	private bool paused = false;
	/// <summary>
	/// Loading overlay shown while a video plays; it is hidden on both success and failure.
	/// </summary>
	private Window locker = null;

	public override void OnInit ()
	{
		fired = false;
		RaceController.Pause (true);

		int race = RaceController.GetCurrentRaceTry () + 1;
		int bonusLifes = Cars.GetBonusLifes ();
		int diff = bonusLifes - race;

		// Bonus lives still cover this try, so only the free button shows, and the label shows how
		// many free continues remain after this one.
		if (diff >= 0) {
			continueVideo.gameObject.SetActive (false);
			continueShare.gameObject.SetActive (false);
			continuePay.gameObject.SetActive (false);
			continueFree.gameObject.SetActive (true);
			elapsed.text = string.Format (Localization.Localize ("ContinueRace.Elapsed.Label"), diff);
		} else {
			// Missions whose last task allows only free respawns can't be continued once free
			// lives run out, so the prompt cancels at once.
			if (RaceController.lastRaceType == RaceController.RaceType.Missions &&
			    MissionsTasksModule.GetLastTaskInfoRespawnType () == TaskInfo.RespawnType.FreeOnly) {
				OnCancel ();
				return;
			}

			continueFree.gameObject.SetActive (false);
			bool validSocial = false;
			if (!ME.SocialService.WasAnySocialToday ("ContinueRaceCounter")) {
				validSocial = ME.SocialService.IsValid (SocialChooserWindowEvent.Info.Type.ShareMessage, true, "ContinueRaceCounter");
			}

			bool validVideo =
				VideoService.CanShowVideoToday ("ContinueRaceCounter") &&
				!Shop.IsAnyPurchase () &&
				!videoUsed && 
				VideoService.CanShowVideo ();
			// Share and video are offered only to players with under 10 gold, and only on the
			// first or second continue. On the second, a valid share beats video, and the pay
			// button always shows.
			if (UserData.GetGold () < 10 && race < 3) {
				if (validVideo || validSocial) {
					if (race == 2 && validSocial) {
						seconds = 5f;
						continueVideo.gameObject.SetActive (false);
						continueShare.gameObject.SetActive (true);
						continuePay.gameObject.SetActive (true);
					} else if (validVideo) {
						seconds = 5f;
						continueVideo.gameObject.SetActive (true);
						continueShare.gameObject.SetActive (false);
						continuePay.gameObject.SetActive (true);
					} else {
						continueShare.gameObject.SetActive (false);
						continueVideo.gameObject.SetActive (false);
						continuePay.gameObject.SetActive (true);
					}
				} else {
					continueShare.gameObject.SetActive (false);
					continueVideo.gameObject.SetActive (false);
					continuePay.gameObject.SetActive (true);
				}
			} else {
				continueShare.gameObject.SetActive (false);
				continueVideo.gameObject.SetActive (false);
				continuePay.gameObject.SetActive (true);
			}

			// The gold price grows with each continue past the free ones. For example, 1 life at
			// try 2 gives race 3, diff -2, so the cost is 2 gold.
			cost = Mathf.Abs (diff);
			goldCost.text = Strings.FormatCost (cost);
		}

		grid.UpdateGrid ();
	}

	public override void OnActive (Window window)
	{
		paused = false;
	}

	public override void OnInactive (Window window)
	{
		paused = true;
		// While another window covers the prompt, the countdown stops and is refilled, so it
		// starts over from full when the prompt is active again.
		timer = seconds;
	}

	public override void OnShowEnd (Window window)
	{
		paused = false;
		StartCoroutine (StartTimer ());
	}

	/// <summary>
	/// Uses unscaled time so the countdown runs regardless of Time.timeScale. Labels show the
	/// rounded seconds left, and when time runs out OnCancel is called, which does nothing if an
	/// action already fired.
	/// </summary>
	private IEnumerator StartTimer ()
	{
		timer = seconds;
		while (timer > 0f) {
			if (!paused) {
				foreach (UILabel time in timers) {
					time.text = Mathf.RoundToInt (timer).ToString ();
				}
				timer -= Time.unscaledDeltaTime;
			}
			yield return false;
		}

		OnCancel ();
	}
	
	private void ContinueGame_INTERNAL ()
	{
		// `fired` is set and the coroutines are stopped first, so the countdown can't cancel while
		// the continue event is being raised.
		fired = true;
		paused = true;
		StopAllCoroutines ();
		foreach (GameObject btn in buttons) {
			btn.SetActive (false);
		}

		GetWindow ().GetEvent ("OnContinue").Raise ();
		GetWindow ().Hide (true);
	}

	public void OnShare ()
	{
		if (fired)
			return;
		
		// On a successful share, analytics are logged for the race type and the race continues.
		// The failure callback is empty, so the prompt simply stays open.
		WindowsExt.ShowShare (
			Localization.Localize ("ContinueRace.Share.Internal.Caption"),
			string.Format (Localization.Localize ("ContinueRace.Share.Internal.Text"), "http://link.example/app"),
			"http://link.example/app",
			"http://cdn.example/rs/sharepicture.png",
		                              delegate(ME.SocialService.Type type) {
			switch (RaceController.lastRaceType) {
			case RaceController.RaceType.Missions:
				GoogleAnalytics.ContinueRace.OnShareMission (RaceController.GetCurrentRaceTry (), Missions.itemInfo.id);
				break;
			case RaceController.RaceType.FreeRide:
				GoogleAnalytics.ContinueRace.OnShareFreeRide (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Multiplayer:
				GoogleAnalytics.ContinueRace.OnShareMultiplayer (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Career:
				GoogleAnalytics.ContinueRace.OnShareCareer (RaceController.GetCurrentRaceTry ());
				break;
			}
			
			ContinueGame_INTERNAL ();
		}, 
		delegate() {
		}, true, "ContinueRaceCounter");
	}
	
	public void OnVideo ()
	{
		if (fired)
			return;

		locker = WindowsExt.ShowLockLoading (0f);
		VideoService.ShowVideo (delegate {
			switch (RaceController.lastRaceType) {
			case RaceController.RaceType.Missions:
				GoogleAnalytics.ContinueRace.OnVideoMission (RaceController.GetCurrentRaceTry (), Missions.itemInfo.id);
				break;
			case RaceController.RaceType.FreeRide:
				GoogleAnalytics.ContinueRace.OnVideoFreeRide (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Multiplayer:
				GoogleAnalytics.ContinueRace.OnVideoMultiplayer (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Career:
				GoogleAnalytics.ContinueRace.OnVideoCareer (RaceController.GetCurrentRaceTry ());
				break;
			}

			// Once set, later prompts skip the video option.
			videoUsed = true;
			if (locker != null)
				locker.Hide (true);

			ContinueGame_INTERNAL ();
		}, delegate {
			if (locker != null)
				locker.Hide (true);
		}, "ContinueRaceCounter");
	}
	
	public void OnContinue ()
	{
		if (fired)
			return;

		// A cost of zero cash and `cost` gold.
		Cost totalCost = new Cost (0, cost);
		if (UserData.CanSpend (totalCost)) {
			switch (RaceController.lastRaceType) {
			case RaceController.RaceType.Missions:
				GoogleAnalytics.ContinueRace.OnGoldMission (RaceController.GetCurrentRaceTry (), Missions.itemInfo.id);
				break;
			case RaceController.RaceType.FreeRide:
				GoogleAnalytics.ContinueRace.OnGoldFreeRide (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Multiplayer:
				GoogleAnalytics.ContinueRace.OnGoldMultiplayer (RaceController.GetCurrentRaceTry ());
				break;
			case RaceController.RaceType.Career:
				GoogleAnalytics.ContinueRace.OnGoldCareer (RaceController.GetCurrentRaceTry ());
				break;
			}

			UserData.Spend (totalCost);
			ContinueGame_INTERNAL ();
		} else {
			// When the player can't afford it, the shop opens for the shortfall, and a purchase
			// calls OnContinue again, which rechecks `fired` and affordability.
			Cost deltaCost = Cost.GetDeltaCostBetween (new Cost (UserData.GetCash (), UserData.GetGold ()), totalCost);
			WindowsExt.ShowShop (deltaCost,
			                     delegate {
				OnContinue ();
			},
			                     null);
		}
	}

	public void OnCancel ()
	{
		if (fired)
			return;
		// Set before the event is raised, so re-entry from the timer or a handler is ignored.
		fired = true;

		foreach (GameObject btn in buttons) {
			btn.SetActive (false);
		}
		GetWindow ().GetEvent ("OnCancel").Raise ();
		GetWindow ().Hide (true);
	}
}
