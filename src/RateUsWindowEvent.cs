/*
 * A five-star rating dialog. The star buttons light every star up to the chosen one. OnRate
 * refuses to submit until a star is picked and shows the error container instead. Ratings of three
 * or less are sent through the mail service, and higher ones open an external page. Either way,
 * rating is marked as used and the optional callback runs.
 */
using System;

using UnityEngine;

public class RateUsWindowEvent : WindowEvent {
	[Serializable]
	public class Star {
		public GameObject selected;

		public void SetActive(bool state) {
			selected.SetActive(state);
		}
	}

	public Star[] starsStates;
	public GameObject errorContainer;

	private int stars = -1;
	private bool setted;

	private Action onRate;

	public override void OnInit() {
		stars = -1;
		setted = false;

		errorContainer.SetActive(false);

		for (int i = 0, count = starsStates.Length; i < count; i++) {
			starsStates[i].SetActive(false);
		}
	}

	public void SetCallback(Action onRate) {
		this.onRate = onRate;
	}

	public void SetStar1() {
		SetStar_INTERNAL(1);
	}

	public void SetStar2() {
		SetStar_INTERNAL(2);
	}

	public void SetStar3() {
		SetStar_INTERNAL(3);
	}

	public void SetStar4() {
		SetStar_INTERNAL(4);
	}

	public void SetStar5() {
		SetStar_INTERNAL(5);
	}

	private void SetStar_INTERNAL(int stars) {
		for (int i = 0, count = starsStates.Length; i < count; i++) {
			// Example: picking 3 turns on indices 0, 1 and 2 and turns off 3 and 4.
			starsStates[i].SetActive((stars - 1 >= i));
		}

		setted = true;

		this.stars = stars;
	}

	public void OnRate() {
		if (!setted) {
			errorContainer.SetActive(true);
			return;
		}

		Rate_INTERNAL(stars);
	}

	private void Rate_INTERNAL(int stars) {
		if (stars <= 3) {
			ME.MailService.SendRate(stars);
		} else {
			Application.OpenURL("http://goo.gl/P2ihDF");
		}

		RateUs.SetUsed();

		if (onRate != null) {
			onRate();
		}

		// When no window hosts the dialog, it only deactivates its own GameObject.
		if (GetWindow() != null) {
			Window.ManualEvent windowEvent = GetWindow().GetEvent("OnRate");
			if (windowEvent != null) windowEvent.Raise();
		
			GetWindow().Hide();
		} else {
			gameObject.SetActive(false);
		}
	}
}
