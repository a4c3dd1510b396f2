/*
 * Shows the shop grid, opened on bundles, gold or cash when type 0, 1 or 2 is passed, or with the
 * grid's own setup otherwise. Closing without a purchase raises OnCancel.
 */
using UnityEngine;

public class ShopWindowEvent : WindowEvent {
	public ShopGridItems gridItems;

	private bool bought;

	private bool initialized;

	public override void OnInit(object fromObject) {
		// Any other value leaves initialized false, so OnInit() falls back to gridItems.OnInit. A
		// non-int argument makes the cast throw.
		int type = (int)fromObject;
		switch (type) {
			case 0:
				gridItems.ShowBundles();
				initialized = true;
				break;
			case 1:
				gridItems.ShowGold();
				initialized = true;
				break;
			case 2:
				gridItems.ShowCash();
				initialized = true;
				break;
		}
	}

	public override void OnInit() {
		if (!initialized) gridItems.OnInit();

		TopPanelWindowModule topPanelWindowModule = GetWindow().GetModule("TopPanel") as TopPanelWindowModule;
		if (topPanelWindowModule != null) topPanelWindowModule.HideShopButton();		
	}

	/// <summary>
	/// bought stays set once OnBuy runs, so a later hide raises no OnCancel.
	/// </summary>
	public override void OnHideStart(Window window) {
		if (!bought) {
			OnCancel();
		}
	}

	public void OnBuy() {
		bought = true;

		Window.ManualEvent windowEvent = GetWindow().GetEvent("OnBuy");
		if (windowEvent != null)
			windowEvent.Raise();
	}

	public void OnCancel() {
		Window.ManualEvent windowEvent = GetWindow().GetEvent("OnCancel");
		if (windowEvent != null)
			windowEvent.Raise();

		GetWindow().Hide();
	}
}
