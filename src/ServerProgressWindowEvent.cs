/*
 * Shows progress found on the server (level, cash, gold and car count) in a localized template. As
 * with the offer dialog, fired lets OnYes from OnLoad, or OnNo from any other hide, be raised at
 * most once. Missing Info hides the window without raising either.
 */
using UnityEngine;

public class ServerProgressWindowEvent : WindowEvent {
	public class Info {
		public int level;
		public int cash;
		public int gold;
		public int carsCount;
	}

	public UILabel text;

	private bool fired;

	public override void OnInit(object data) {
		fired = true;

		Info info = data as Info;
		if (info != null) {
			fired = false;

			text.text = string.Format(
				Localization.Localize("ServerProgress.text"), new object[] {
					info.level,
					info.cash,
					info.gold,
					info.carsCount
				}
			);
		} else {
			GetWindow().Hide();
		}
	}

	public override void OnHideStart(Window window) {
		if (!fired) {
			fired = true;

			Window win = GetWindow();

			win.GetEvent("OnNo").Raise();
		}
	}

	public void OnLoad() {
		Window win = GetWindow();

		// Set before raising OnYes so that the Hide below does not raise OnNo too.
		fired = true;

		win.GetEvent("OnYes").Raise();

		win.Hide();
	}

	public void OnCancel() {
		GetWindow().Hide();
	}
}
