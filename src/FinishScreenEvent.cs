/*
 * Fills the mission finish screen from the race result and Missions.itemInfo. On the victory
 * variant, the mission's experience and cash replace the result's values. The item is then marked
 * completed with the earned stars and points, and the friends tops are loaded. The experience and
 * cash labels start at zero and get their final values when a two-second tween completes. Hiding
 * without a purchase counts the close and shows a banner, and X2Cash doubles the cash after a
 * rewarded video.
 */
using UnityEngine;

using ME;

public class FinishScreenEvent : WindowEvent
{
	//
	// Variables
	//

	public bool victoryScreen		= false;
	public UILabel experience		= null;
	public UILabel cash				= null;
	public MissionInfoMainTask mainTask = null;
	public GridMissionInfoTasks tasks = null;
	public GridMissionAchievements achievements = null;
	public MissionInfoStars stars = null;
	public MissionInfoTip tip = null;
	public EveryplayShare everyplayShare;
	public TopsFriends friendsTops;
	public GameObject x2CashContainer;
	
	RaceResult raceResult;
	private MapItemInfo.Mission.Item item;
	
	//
	// Methods
	//
	public override void OnInit(object raceResult)
	{
		this.raceResult = raceResult as RaceResult;
		
		this.item = Missions.itemInfo;
		if (this.victoryScreen == true) {
			// These overwrite whatever the passed result held, so the labels, the x2 check and
			// X2Cash all use the mission values.
			this.raceResult.experience = Missions.currentMissionExperience;
			this.raceResult.cash = Missions.currentMissionCash;

			this.item.SetCompleted(this.raceResult.stars, this.raceResult.points);
			// The friends tops are loaded here and loaded again when the tween completes.
			this.friendsTops.Init(RaceController.RaceType.Missions, Missions.mapInfo.id, this.item.id, 4);
		}
		if (this.everyplayShare != null) {
			this.everyplayShare.Init();
		}
		if (this.experience != null) this.experience.costValueRaw = 0;
		if (this.cash != null) this.cash.costValueRaw = 0;
		
		// Any earlier tween tagged with this object is removed, so a reopened screen does not
		// apply stale values.
		TweenerGlobal.instance.removeTweens(this);
		TweenerGlobal.instance.addTween(this, 2f, 0f, 1f).
			tag(this).
				onComplete((FinishScreenEvent obj) => {
					
					if (this.experience != null) this.experience.costValue = this.raceResult.experience;
					if (this.cash != null) this.cash.costValue = this.raceResult.cash;
					if (this.victoryScreen == true) {
						this.friendsTops.Init(RaceController.RaceType.Missions, Missions.mapInfo.id, this.item.id, 4);
					}
					
		});

		if (this.mainTask != null) {
			this.mainTask.Init(this.item.finish.distance, this.item.finish.time);
		}
		if (this.tasks != null) {
			this.tasks.Init(this.item);
		}
		if (this.achievements != null) {
			this.achievements.OnInit();
		}
		if (this.tip != null) {
			this.tip.Init(this.item);
		}
		if (this.stars != null) {
			this.stars.Init();
		}
		// The double offer appears only when some cash was earned and a video can be shown.
		if (this.x2CashContainer != null) this.x2CashContainer.SetActive(this.raceResult.cash > 0 && VideoService.CanShowVideo() == true);
		Achievements.ClearLastRaceItems();
	}

	public override void OnHideEnd(Window window)
	{
		if (Shop.IsAnyPurchase() == false) {
			
			var key = "Banners.FinishScreenClosed";
			var current = PlayerPrefs.GetInt(key, 0);
			++current;

			PlayerPrefs.SetInt(key, current);
			Services.AdsSdkController.ShowBanner();
		}
	}

	public override void OnShowEnd(Window window)
	{
		// Stars are set only after the show animation ends, and the experience/cash callback is
		// left empty.
		if (this.stars != null) this.stars.SetValue(this.raceResult.stars, (int experience, int cash) => {
		});
	}

	public void X2Cash()
	{
		if (this.x2CashContainer == null) {

			return;

		}

		VideoService.ShowVideo(() => {
			
			this.x2CashContainer.SetActive(false);
			// The current cash is granted once, then the stored and displayed value doubles. For
			// example, 120 gives AddCash(120) and the label shows 240. Hiding the container
			// prevents a second use.
			UserData.AddCash(this.raceResult.cash);
			this.raceResult.cash *= 2;
			if (this.cash != null) this.cash.costValue = this.raceResult.cash;
			
		});
	}

	public void RestartRace()
	{
		// Restarts using whatever race type was recorded last.
		RaceController.StartRace(RaceController.lastRaceType);
	}
}
