/*
 * Shows a prompt for a special offer: an install prompt, or with finalize set, an open prompt
 * using localized text. The fired flag lets at most one of OnYes or OnNo be raised per show.
 * OnLoad raises OnYes, and any other hide raises OnNo.
 */
using UnityEngine;

public class OffersQueryWindowEvent : WindowEvent {
	public class SpecialOfferInfo {
		public Offers.Offer offer;
		public bool finalize;
	}

	public UILabel text;
	public UILabel header;
	public UILabel confirm_button;

	private bool fired;

	public override void OnInit(object data) {
		// Starts true so that a call without offer data hides the window without raising OnNo.
		fired = true;

		SpecialOfferInfo offer = data as SpecialOfferInfo;
		if (offer != null) {
			fired = false;

			text.text = offer.finalize?Localization.Localize("servercheck.offer.open.text"):offer.offer.text;
			header.text = offer.finalize ? string.Empty : offer.offer.dialog;

			confirm_button.text = offer.finalize?Localization.Localize("servercheck.offer.open.button"):Localization.Localize("servercheck.offer.button.download");

			header.color = Color.black;

			if (offer.finalize) {
				AnalyticsHelper.SendStatistics("finalize_show", "offer", offer.offer.id.ToString());
			} else {
				AnalyticsHelper.SendStatistics("offer_install_show", "offer", offer.offer.id.ToString());
			}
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

		win.GetEvent("OnYes").Raise();

		// Set before Hide so that OnHideStart does not also raise OnNo.
		fired = true;

		win.Hide();
	}

	public void OnCancel() {
		GetWindow().Hide();
	}
}
