/*
 * Asks the player about an offer, either a car or a generic item. If the init object prints as a
 * positive integer, it is taken as a car id: the window shows the car's caption and brand icon,
 * and either a special-item marker or a gold or cash price. Otherwise the item module shows the
 * object. OnBuyCar later reuses the stored carId to check the same price, opening the shop for any
 * shortfall. Accepting raises the window's "OnYes" event, OnGO raises "OnNo", and both then hide
 * the window.
 */
using UnityEngine;

public class CarShopItemInfoWindowEvent : WindowEvent
{
	public ItemInfoWindowModule itemInfo;
	public GameObject carContainer;
	public UITexture carIcon;
	public UILabel carCaption;
	public GameObject carRealGoldContainer;
	public GameObject carCostContainer;
	public UILabel continueOnDefault;

	public Grid gridCost;
	public GameObject costGold;
	public GameObject costCash;
	public UILabel buyCost;

	private int carId;

	public override void OnInit(object itemInfo)
	{
		int parsedCarId = 0;
		// A non-numeric object leaves parsedCarId at 0. For example, "42" selects car 42, while
		// anything that doesn't parse to a positive integer takes the item branch.
		int.TryParse(itemInfo.ToString(), out parsedCarId);

		if (parsedCarId > 0)
		{
			carId = parsedCarId;

			int defaultCarId = CarViewController.GetLastBoughtCar();
			CarsInfo.Item defaultCarItem = Cars.GetCar(defaultCarId);

			continueOnDefault.text = string.Format(Localization.Localize("CarShop.GoButton.ContinueOnDefaultCar.Label"), defaultCarItem.fullCaption);

			this.itemInfo.gameObject.SetActive(false);
			carContainer.SetActive(true);

			CarsInfo.Item carItem = Cars.GetCar(parsedCarId);

			UITexture.SetTexture(carIcon, carItem.GetBrandIconTexture());
			carCaption.text = carItem.fullCaption;

			bool isRealGold = Shop.IsSpecialItemCarId(carId);

			carRealGoldContainer.SetActive(isRealGold);
			carCostContainer.SetActive(!isRealGold);

			// A locked car shows its gold unlock price. An unlocked car shows its buy cost, using
			// the gold value when the cost has gold and the cash value otherwise.
			if (!isRealGold)
			{
				if (!UserData.IsCarUnlocked(parsedCarId))
				{
					costGold.SetActive(true);
					costCash.SetActive(false);

					buyCost.text = Strings.FormatCost(carItem.unlockCostGold);
				}
				else
				{
					costGold.SetActive(carItem.cost.IsGold());
					costCash.SetActive(carItem.cost.IsCash());

					buyCost.text = Strings.FormatCost(carItem.cost.IsGold() ? carItem.cost.goldValue : carItem.cost.cashValue);
				}
				
				gridCost.UpdateGrid();
			}
		}
		else
		{
			continueOnDefault.text = Localization.Localize("CarShop.GoButton.ContinueWithoutItem.Label");

			this.itemInfo.gameObject.SetActive(true);
                   carContainer.SetActive(false);

			// The item module's confirm callback forwards its bool state to "OnYes" as 1 or 0,
			// while its cancel callback only hides the window.
			this.itemInfo.Init(state =>
            {
				var evt = GetWindow().GetEvent("OnYes");
				if (evt != null)
					evt.Raise(state ? 1 : 0);
				GetWindow().Hide();
			}, () =>
            {
				GetWindow().Hide();
			});
			
			this.itemInfo.Show(itemInfo);
		}
	}

	public override void OnHideStart(Window window)
	{
	}

	public void OnGO()
	{
		var evt = GetWindow().GetEvent("OnNo");
		if (evt != null)
			evt.Raise(0);
		GetWindow().Hide();
	}

	/// <summary>
	/// carId is set only by the car branch of OnInit, so in the item branch it stays 0 and this
	/// does nothing.
	/// </summary>
	public void OnBuyCar()
	{
		if (carId > 0)
		{
			CarsInfo.Item carItem = Cars.GetCar(carId);

			bool isRealGold = Shop.IsSpecialItemCarId(carId);

			if (isRealGold)
			{
				WindowsExt.ShowShop(Shop.GetSpecialItemFromCarId(carId), () =>
				                    {
					var evt = GetWindow().GetEvent("OnYes");
					if (evt != null)
						evt.Raise(0);
					GetWindow().Hide();
				}, null);
			}
			else
			{
				// Rebuilds the price shown in OnInit: the unlock gold for a locked car, otherwise
				// both the cash and gold parts of the car's cost.
				Cost cost = new Cost(0, 0);
				
				if (!UserData.IsCarUnlocked(carId))
				{
					cost.goldValue = carItem.unlockCostGold;
				}
				else
				{
					cost.cashValue = carItem.cost.cashValue;
					cost.goldValue = carItem.cost.goldValue;
				}
				
				if (UserData.CanSpend(cost))
				{
					var evt = GetWindow().GetEvent("OnYes");
					if (evt != null)
						evt.Raise(0);
					
					GetWindow().Hide();
				}
				else
				{
					// Opens the shop with the difference between the current balance and the cost.
					// Its success callback calls OnBuyCar again, so the spend check re-runs
					// against the new balance.
					WindowsExt.ShowShop(Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), cost), () =>
					{
						OnBuyCar();
					}, null);
				}
			}
		}
	}
}
