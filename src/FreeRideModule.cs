/*
 * Runs the HUD for FreeRide races and is available only when the last race type was FreeRide.
 * OnInit sets the lifes display from the free continue count and binds both score panels to the
 * free ride room's players. While the module is enabled, each restart refreshes the lifes.
 */
using UnityEngine;

public class FreeRideModule : WindowModule {

	#region declarations

	public HUDCarDestruction carDestruction;
	public FreeRideUserScores myScores;
	public FreeRideUserScores opponentScores;

	#endregion

	#region public

	public override void OnEnable() {
		
		base.OnEnable();
		
		RaceController.onRestart += OnRestartRace;
	}
	
	public override void OnDisable() {
		
		base.OnDisable();
		
		RaceController.onRestart -= OnRestartRace;
	}
	
	public override bool IsAvailable() {

		return RaceController.lastRaceType == RaceController.RaceType.FreeRide;
	}
	
	public override void OnInit() {
		
		this.carDestruction.Init(ContinueRaceWindowEvent.GetFreeCount());
		
		this.myScores.OnInit(FreeRide.roomInfo.my, true);
		this.opponentScores.OnInit(FreeRide.roomInfo.opponent, false);
		
	}

	#endregion

	#region private

	void OnRestartRace() {

		this.carDestruction.SetLifes(ContinueRaceWindowEvent.GetFreeCount());
		
	}

	#endregion

}
