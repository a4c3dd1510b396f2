/*
 * Runs the HUD for Career races. It is available only when the last race type was Career. OnInit
 * sets up the lifes display and binds both score panels to the career room's players. On each
 * frame of a started, unpaused race, Update adds opponent points on a fixed timer and shows who
 * leads and by how far. While the module is enabled, each race restart refreshes the lifes count.
 */
using UnityEngine;

public class CareerModule : WindowModule {

	#region declarations

	public HUDCarDestruction carDestruction;
	public FreeRideUserScores myScores;
	public FreeRideUserScores opponentScores;
	public GameObject distanceContainer;
	public GameObject meWinContainer;
	public GameObject opponentWinContainer;
	public UILabel distanceLabel;

	/// <summary>
	/// Seconds counted toward the next opponent points award. OnInit and each award set it back to
	/// zero.
	/// </summary>
	[System.NonSerialized] float pointsTimer;
	[System.NonSerialized] float pointsStep;
	[System.NonSerialized] int pointsValue;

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
		
		return RaceController.lastRaceType == RaceController.RaceType.Career;
	}

	public override void OnInit() {

		this.carDestruction.Init(ContinueRaceWindowEvent.GetFreeCount());

		this.myScores.OnInit(Career.roomInfo.my, true);
		this.opponentScores.OnInit(Career.roomInfo.opponent, false);

		this.pointsTimer = 0f;
		this.pointsStep = Career.itemInfo.pointsStepTime;
		this.pointsValue = Career.itemInfo.pointsValue;
	}

	public void Update() {

		if (RaceController.IsStarted() == false) return;
		if (RaceController.IsPaused() == true) return;

		if (TrafficGenerator.GetOpponentCar() == null) {

			this.distanceContainer.SetActive(false);
			return;

		}

		this.distanceContainer.SetActive(true);

		this.pointsTimer += Time.deltaTime;
		// The timer goes back to zero instead of subtracting the step, so any overshoot is lost.
		// For example, with a step of 1.0 and a frame that reaches 1.03, the extra 0.03 seconds is
		// dropped.
		if (this.pointsTimer >= this.pointsStep) {

			this.pointsTimer = 0f;
			Career.roomInfo.opponent.points += this.pointsValue;
			this.opponentScores.SetScore(Career.roomInfo.opponent.points, 0.5f);

		}
		
		// This is positive when the player is further along z than the opponent. A gap of exactly
		// zero counts as the opponent leading. The label shows the rounded absolute gap, so -12.6
		// is shown as 13.
		float distance = PlayerCar.GetCar().transform.position.z - TrafficGenerator.GetOpponentCar().transform.position.z;
		if (distance > 0f) {
			
			this.meWinContainer.SetActive(true);
			this.opponentWinContainer.SetActive(false);

		} else {
			
			this.meWinContainer.SetActive(false);
			this.opponentWinContainer.SetActive(true);

		}

		this.distanceLabel.text = string.Format(Localization.Localize("Career.Distance.Label"), Mathf.RoundToInt(distance.Abs()));

	}

	#endregion

	#region private

	void OnRestartRace() {
		
		this.carDestruction.SetLifes(ContinueRaceWindowEvent.GetFreeCount());

	}

	#endregion

}
