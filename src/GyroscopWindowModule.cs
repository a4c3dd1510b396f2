/*
 * Turns gyroscope input into a steering value. While the control type is Gyro, the module listens
 * to input moves and builds up an angle clamped to -1 through 1. On each frame of a started,
 * unpaused race, it passes that angle to InputController. Control type changes subscribe or
 * unsubscribe the move handler.
 */
using UnityEngine;

public class GyroscopWindowModule : WindowModule {

	float currentAngle = 0f;

	/// <summary>
	/// Starts at -1 so the first OnControlTypeChanged call from OnInit always counts as a change
	/// and is applied.
	/// </summary>
	[System.NonSerialized] int controlType = -1;

	#region public

	public override void OnEnable() {
		
		base.OnEnable();
		
		InputController.onControlTypeChanged += this.OnControlTypeChanged;

		this.InitEvents();
	}
	
	public override void OnDisable() {
		
		base.OnDisable();
		
		InputController.onControlTypeChanged -= this.OnControlTypeChanged;

		this.DeinitEvents();
	}
	
	void InitEvents() {

		if (this.controlType != (int)Config.ControlType.Gyro) return;

		InputController.onMove += this.OnMove;
	}
	
	void DeinitEvents() {
		
		InputController.onMove -= this.OnMove;
	}
	
	public override void OnInit() {

		this.currentAngle = 0f;

		this.OnControlTypeChanged(Settings.GetControlType());
	}
	
	public void HideShow() {
		
		if (this.controlType == (int)Config.ControlType.Gyro) {
			
			this.InitEvents();
			
		} else {
			
			this.DeinitEvents();
			
		}
		
	}
	
	void OnControlTypeChanged(int controlType) {
		
		if (this.controlType == controlType) return;

		this.controlType = controlType;

		this.HideShow();
	}

	void OnMove(int touchId, Vector2 acceleration) {
		
		if (this.controlType != (int)Config.ControlType.Gyro) return;

		// When the direction reverses, the angle is dropped to zero before the new input is added.
		// Steering therefore switches side at once instead of unwinding first.
		if (this.currentAngle > 0f && acceleration.x < 0f) {
			
			this.currentAngle = 0f;
			
		} else if (this.currentAngle < 0f && acceleration.x > 0f) {
			
			this.currentAngle = 0f;
			
		}

		// For example, acceleration.x 0.1 with sensitivity 0.5 gives 0.1 * 0.2 * (0.5 + 15) = 0.31
		// per move event.
		this.currentAngle += acceleration.x * 0.2f * (0.5f + Settings.GetSensitivity() * 30f);
		this.currentAngle = Mathf.Clamp(this.currentAngle, -1f, 1f);

	}

	public void Update() {

		if (RaceController.IsStarted() == false) return;
		if (RaceController.IsPaused() == true) return;

		if (this.controlType != (int)Config.ControlType.Gyro) return;

		InputController.OnGyroscopChange(this.currentAngle);

	}

	#endregion
	
}
