/*
 * Shows the remaining tries as "left/max". The label is refreshed on init, on race start and on
 * restart.
 */
using UnityEngine;

public class LifesWindowModule : WindowModule {

	public UILabel lifes;

	#region public

	public override void OnEnable() {
		
		base.OnEnable();
		
		RaceController.onStart += OnStart;
		RaceController.onRestart += OnRestart;

	}

	public override void OnDisable() {
		
		base.OnDisable();
		
		RaceController.onStart -= OnStart;
		RaceController.onRestart -= OnRestart;

	}

	public override void OnInit() {
		
		this.UpdateLifes();
		
	}
	
	void OnStart() {
		
		this.UpdateLifes();
		
	}

	void OnRestart() {
		
		this.UpdateLifes();
		
	}

	public void UpdateLifes() {
		
		int currentTry = RaceController.GetCurrentRaceTry();
		
		int maxLifes = Cars.GetBonusLifes();
		// Remaining lifes are the bonus lifes minus the current try, never below 0. With 3 max,
		// try 1 shows "2/3" and try 5 shows "0/3".
		int lifes = maxLifes - currentTry;
		if (lifes < 0) lifes = 0;

		this.lifes.text = lifes + "/" + maxLifes;
		
	}
	
	#endregion

}
