/*
 * Shows a yes/no prompt that starts hiding itself and passes the answer to the continue or cancel
 * callback right away, while the hide animation runs.
 */
using System;
using UnityEngine;

public class VideoCarViewQuestionBlock : VideoCarViewBaseBlock
{
	Action onContinue;
	Action onCancel;

	public void Show(Action onContinue,Action onCancel)
	{
		ShowAnimation();
		gameObject.SetActive(true);

		this.onContinue = onContinue;
		this.onCancel = onCancel;
	}

	public void OnYes()
	{
		HideAnimation (()=>{
			gameObject.SetActive(false);
		});

		if (onContinue != null)
			onContinue ();
	}

	public void OnNo()
	{
		HideAnimation (()=>{
			gameObject.SetActive(false);
		});

		if (onCancel != null)
			onCancel ();
	}
}
