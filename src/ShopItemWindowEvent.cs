/*
 * Offers a single purchasable item. Given a Cost, it shows the shop item nearest that cost, or
 * opens the full shop if none is found; given a special item, it shows that item. Purchases end in
 * OnBuy or OnCancel, which raise the window's matching event and hide it.
 */
using UnityEngine;

public class ShopItemWindowEvent : WindowEvent {
	public ShopItem source;
	public Transform root;

	public int starterKitId;

	public override void OnInit(object fromObject) {
		Cost cost = fromObject as Cost;
		if (cost != null) {
			ShopInfo.Item nearestItem = Shop.GetItemNearestToCost(cost);
			if (nearestItem == null) {
				// Opens shop type 1 for gold costs, 2 for cash, and 0 otherwise, then returns
				// early so the top panel's shop button is left as is.
				WindowsExt.ShowShop(cost.IsGold() ? 1 : cost.IsCash() ? 2 : 0, () => {
					OnBuy();
				}, () => {
					OnCancel();
				});

				return;
			}

			ShopItem item = MonoBehaviourExt.Instantiate<ShopItem>(source);
			item.SetParent(root);

			item.Init(null, nearestItem, Buy);
		} else {
			ShopInfo.SpecialItem specialItem = fromObject as ShopInfo.SpecialItem;
			if (specialItem != null) {
				ShopItem item = MonoBehaviourExt.Instantiate<ShopItem>(source);
				item.SetParent(root);

				item.Init(null, specialItem, Buy);
			}
		}

		TopPanelWindowModule topPanelWindowModule = GetWindow().GetModule("TopPanel") as TopPanelWindowModule;
		if (topPanelWindowModule != null) topPanelWindowModule.HideShopButton();
	}

	public void BuyStarterKit() {
		ShopInfo.BaseItem item = Shop.GetSpecialItem(starterKitId);
		if (item == null) return;

		Shop.Buy(item, () => {
			OnBuy();
		}, () => {
			OnCancel();
		});
	}

	public void Buy(ShopInfo.BaseItem itemInfo) {
		Shop.Buy(itemInfo, () => {
			OnBuy();
		}, () => {
			OnCancel();
		});
	}

	public void OnBuy() {
		Window.ManualEvent windowEvent = GetWindow().GetEvent("OnBuy");
		if (windowEvent != null) windowEvent.Raise();
		
		GetWindow().Hide();
	}

	public void OnCancel() {
		// OnCancel is not raised while a race is running, though the window is still hidden.
		if (!RaceController.IsStarted()) {
			Window.ManualEvent windowEvent = GetWindow().GetEvent("OnCancel");
			if (windowEvent != null) windowEvent.Raise();
		}
		
		GetWindow().Hide();
	}
}
