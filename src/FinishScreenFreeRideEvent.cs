/*
 * Fills the free-ride finish screen from FreeRide.roomInfo and the race result. The reward label
 * always starts with cash derived from the opponent's points. After a two-second tween, a win
 * moves that amount into the award widget, while a loss zeroes the award. Hiding without a
 * purchase counts the close and shows a banner, and X2Cash grants a bonus after a rewarded video
 * on a win.
 */
using UnityEngine;

public class FinishScreenFreeRideEvent : WindowEvent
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

	public GameObject x2CashContainer;
	
	RaceResult raceResult;

	//
	// Methods
	//
	public override void OnInit(object raceResult)
	{
		this.raceResult = raceResult as RaceResult;
		
		var won = FreeRide.roomInfo.IsMeWon(false);
		// Unlike the career screen, the reward block is shown on a loss too.
		this.wonAwardContainer.SetActive(true);
		this.wonAwardCash.costValueRaw = FreeRide.roomInfo.opponent.GetCashFromPoints();
		this.wonContainer.SetActive(won);
		this.lostContainer.SetActive(!won);
		if (this.everyplayShare != null) {
			this.everyplayShare.Init();
		}
		if (this.me != null) me.Init(FreeRide.roomInfo.my);
		if (this.opponent != null) opponent.Init(FreeRide.roomInfo.opponent);
		if (this.award != null) award.Init(this.raceResult);

		TweenerGlobal.instance.removeTweens(this);
		TweenerGlobal.instance.addTween(this, 2f, 0f, 1f).
			tag(this).
				onComplete((FinishScreenFreeRideEvent obj) => {
					
				if (won == true) {

					// On a win the label's amount is moved into the award widget and the label is
					// cleared to zero.
					var toMove = this.wonAwardCash.costValue;
					this.wonAwardCash.costValue = 0;
					this.award.AddValue(toMove);

				} else {

					// Show earned when lose
					this.wonAwardCash.costValue = FreeRide.roomInfo.opponent.GetCashFromPoints() + this.raceResult.cash;
					this.award.SetToZero();

				}
				
			});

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
		if (this.x2CashContainer == null || FreeRide.roomInfo.IsMeWon(false) == false) {

			return;

		}
		VideoService.ShowVideo(() => {
			
			// The win check is repeated inside the callback. On a win the bonus is the race cash
			// plus the opponent-derived cash, e.g. 50 + 200 = 250, which is both granted and added
			// to the award display.
			var reward = this.raceResult.cash + (FreeRide.roomInfo.IsMeWon(false) == true ? FreeRide.roomInfo.opponent.GetCashFromPoints() : 0);
			UserData.AddCash(reward);
			this.award.AddValue(reward);
			this.x2CashContainer.SetActive(false);
			
		});
	}
}
