/*
 * Mirrors an opponent's car from network events. Steering input events go straight to Car.Turn.
 * Sync events snap the transform and shift values only when the car has drifted more than
 * MIN_SYNC_DELTA from the reported position. Init stores the PlayerInfo and subscribes; OnDisable
 * unsubscribes.
 */
using UnityEngine;
using static ServerCommon;

public class MultiplayerUserCar : MonoBehaviourExt 
{
	private const float MIN_SYNC_DELTA = 1f;

	public Car car;

	private PlayerInfo opponentInfo;

	public void InitEvents()
	{
		this.opponentInfo.onMultiplayerCarInput += this.OnCarInput;
		this.opponentInfo.onMultiplayerCarSync += this.OnCarSync;
	}

	public void OnDisable()
	{
		if (this.opponentInfo != null) {
			this.opponentInfo.onMultiplayerCarInput -= this.OnCarInput;
			this.opponentInfo.onMultiplayerCarSync -= this.OnCarSync;
		}
	}

	public void Init(PlayerInfo opponentInfo)
	{
		this.opponentInfo = opponentInfo;

		this.InitEvents();
	}

	private void OnCarInput(float delta)
	{
		this.car.Turn(delta);
	}

	private void OnCarSync(Vector3 position, Quaternion rotation, float shift, float targetShift)
	{
		var delta = (position - this.car.transform.position).magnitude;
		// small differences are left alone: a reported position 0.8 away is ignored, while 1.5
		// away snaps position, rotation, shift and targetShift together.
		if (delta > MIN_SYNC_DELTA) {
			Debug.Log("SYNC CAR", this);
			this.car.transform.position = position;
			this.car.transform.rotation = rotation;
			this.car.shift = shift;
			this.car.targetShift = targetShift;
		}
	}
}
