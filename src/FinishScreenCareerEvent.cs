/*
 * Fills the career finish screen from Career.roomInfo and Career.itemInfo: win/lose containers,
 * both racers, the award widget, and the item's cash and gold reward. When the window finishes
 * hiding with no purchase made, a PlayerPrefs counter of finish-screen closes is incremented and a
 * banner is shown. X2Cash plays a rewarded video and then grants the item award.
 */
using UnityEngine;

public class FinishScreenCareerEvent : WindowEvent
{
	//
	// Variables
	//
	public FreeRideAward award;
	public FreeRideOpponentItem me;
	public FreeRideOpponentItem opponent;
	public EveryplayShare everyplayShare;
	public GameObject wonContainer;
	public GameObject lostContainer;
	public GameObject wonAwardContainer;
	public UILabel wonAwardCash;
	public UILabel wonAwardGold;

	public GameObject x2CashContainer;
	
	RaceResult raceResult;

	//
	// Methods
	//
	public override void OnInit(object raceResult)
	{
		this.raceResult = raceResult as RaceResult;

		var won = Career.roomInfo.IsMeWon(false);
		// The reward block is shown only on a win, but its labels are filled in either case.
		this.wonAwardContainer.SetActive(won);
		this.wonAwardCash.costValueRaw = Career.itemInfo.award.cashValue;
		this.wonAwardGold.costValueRaw = Career.itemInfo.award.goldValue;
		this.wonContainer.SetActive(won);
		this.lostContainer.SetActive(!won);
		if (this.everyplayShare != null) {
			this.everyplayShare.Init();
		}
		if (this.me != null) me.Init(Career.roomInfo.my);
		if (this.opponent != null) opponent.Init(Career.roomInfo.opponent);
		if (this.award != null) award.Init(this.raceResult);
		// The double offer appears only after a win with a video available, and X2Cash repeats the
		// win check.
		if (this.x2CashContainer != null) this.x2CashContainer.SetActive(won == true && VideoService.CanShowVideo() == true);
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

	public void X2Cash()
	{
		if (this.x2CashContainer == null || Career.roomInfo.IsMeWon(false) == false) {

			return;

		}
		VideoService.ShowVideo(() => {
			
			// AddAward is called once with the award itself, while the labels show twice its
			// values. For example, a cash value of 150 is displayed as 300. The offer is then
			// hidden so it cannot be used again.
			UserData.AddAward(Career.itemInfo.award);
			this.wonAwardCash.costValue = Career.itemInfo.award.cashValue * 2;
			this.wonAwardGold.costValue = Career.itemInfo.award.goldValue * 2;
			this.x2CashContainer.SetActive(false);
			
		});
	}
}
