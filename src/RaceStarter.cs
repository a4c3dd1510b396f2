/*
 * Moves from the garage view into the race. StartRaceView slides the UI up, and the completion of
 * that slide runs MoveCamera. MoveCamera flies the garage camera to the game camera's pose and
 * then sets uiCompleted. Update polls until both that flag and gamePreloaded are set. Then
 * OnCompleted fades the background, destroys the garage camera and invokes the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using ME;

public class RaceStarter : MonoBehaviourExt
{
	public Tweener tweener;
	public UIRoot uiRoot;

	public Transform uiContainer;
	public Transform carViewContainer;
	public Camera cameraView;

	private bool loading;
	private bool gamePreloaded;
	private bool uiCompleted;

	private Action onLoaded;

	public void StartRaceView(Action onLoaded)
	{
		this.loading = true;
		// This is cleared so a flag left over from a previous run cannot let Update finish before
		// this run's camera move.
		this.uiCompleted = false;

		this.onLoaded = onLoaded;

		HideUI(() => {
            MoveCamera();
        });
	}

	private IEnumerator OnCompleted()
	{
		Color color = Color.black;
		color.a = 0f;
		
		Windows.ChangeBackgroundColor(color, 0.5f);

		yield return new WaitForSeconds(0.5f);

		Destroy(this.cameraView.gameObject);

		if(onLoaded != null) onLoaded();
	}

	private void MoveCamera()
	{
		GameStarter game = Main.GetGameInstance();

		CarViewGarage carView = CarViewController.GetCurrentCarView();
		carView.transform.localScale = Vector3.one;
		carView.transform.localScale = Vector3.one;

		// The car is moved to the origin and the camera is shifted by the same offset, which keeps
		// their framing. For example, a car at (5,0,2) goes to zero and the camera moves by
		// (-5,0,-2).
		Vector3 offet = carView.transform.position;
		carView.transform.position = Vector3.zero;
        
		cameraView.transform.localScale = Vector3.one;
		cameraView.transform.position -= offet;

		float duration = 3f;

		Camera start = this.cameraView;
		Camera end = game.gameCamera;

		Vector3 startPos = start.transform.position;
		Quaternion startRot = start.transform.rotation;

		Vector3 endPos = end.transform.position;
		Quaternion endRot = end.transform.rotation;

		this.tweener.removeTweens(this);
		this.tweener.addTween(start, duration, 0f, 1f)
			.tag(this)
				.onUpdate((obj, value) => {
					start.transform.position = Vector3.Lerp(startPos, endPos, value);
					start.transform.rotation = Quaternion.Slerp(startRot, endRot, value);
				})
					.onComplete((obj) => {
						this.uiCompleted = true;
					});
	}
	
	private void HideUI(Action onCompleted)
	{
		CarViewGarage carView = CarViewController.GetCurrentCarView();
		carView.transform.parent = null;
		cameraView.transform.parent = null;

		float duration = 0.5f;
		float adjusted = this.uiRoot.pixelSizeAdjustment;
		
		Vector3 start = Vector3.zero;
		// Screen pixels times the UI root's adjustment give the slide height in UI units, for
		// example 1080 × 0.5 = 540.
		Vector3 end = new Vector3(0, Screen.height * adjusted, 0f);

		this.tweener.removeTweens(this);
		this.tweener.addTween(this.uiContainer, duration, start, end)
			.tag(this)
				.onComplete((obj) => {
					if(onCompleted != null) onCompleted();
				});
	}

	private void Update()
	{
		if(this.loading == true)
		{
			if(this.gamePreloaded == true && this.uiCompleted == true)
			{
				StartCoroutine(this.OnCompleted());
				
				// Clearing loading makes the finishing coroutine start only once.
				this.loading = false;
			}
		}
	}
}
