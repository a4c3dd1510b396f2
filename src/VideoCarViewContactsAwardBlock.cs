/*
 * Shows a popup that gives the player a gold award as soon as it appears, then reports
 * continuation when it is dismissed.
 */
using System;
using UnityEngine;

public class VideoCarViewContactsAwardBlock : VideoCarViewBaseBlock
{
	public bool inviteFriends;
	public UILabel awardGold;
	Action onContinue;

	public void Show(Action onContinue,Action onCancel)
	{
		ShowAnimation();
		gameObject.SetActive(true);

		this.onContinue = onContinue;


		int goldAward = inviteFriends ? 10 : 10;

		UserData.AddGold(goldAward);

		awardGold.text = Strings.FormatCost(goldAward);
	}

	public void OnOk()
	{
		HideAnimation (()=>{
			gameObject.SetActive(false);
		});

		// Continuation runs at once, without waiting for the hide animation to finish.
		if (onContinue != null)
			onContinue ();
	}
}
