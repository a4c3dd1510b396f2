/*
 * Runs the HUD for Multiplayer races and is available only when the last race type was
 * Multiplayer. OnInit fills the lifes display from the free continue count and binds the two
 * multiplayer score panels to the room's own and opponent players. While the module is enabled,
 * each restart refreshes the lifes.
 */
using UnityEngine;

public class MultiplayerModule : WindowModule {

	#region declarations

	public HUDCarDestruction carDestruction;
	public MultiplayerUserScores myScores;
	public MultiplayerUserScores opponentScores;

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
		
		return RaceController.lastRaceType == RaceController.RaceType.Multiplayer;
	}
	
	public override void OnInit() {
		
		this.carDestruction.Init(ContinueRaceWindowEvent.GetFreeCount());
		
		this.myScores.OnInit(Multiplayer.roomInfo.my, true);
		this.opponentScores.OnInit(Multiplayer.roomInfo.opponent, false);
		
	}
	
	#endregion
	
	#region private
	
	void OnRestartRace() {
		
		this.carDestruction.SetLifes(ContinueRaceWindowEvent.GetFreeCount());
		
	}
	
	#endregion
	
}
