/*
 * Extends the free-ride score panel for multiplayer. The local player's panel takes its points
 * from the PlayerInfo given to OnInit. An opponent's panel follows the points and finish events of
 * that opponent's PlayerInfo. When assigned, completedContainer is hidden on init and shown when
 * the opponent finishes.
 */
using UnityEngine;
using static ServerCommon;

public class MultiplayerUserScores : FreeRideUserScores 
{
	public GameObject completedContainer;

	private PlayerInfo playerInfoOpponent;

	public void InitEvents()
	{
		this.playerInfoOpponent.onMultiplayerUpdatePoints += this.OnUpdatePoints;
		this.playerInfoOpponent.onMultiplayerFinish += this.OnFinish;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		if (this.playerInfoOpponent != null) {
			this.playerInfoOpponent.onMultiplayerUpdatePoints -= this.OnUpdatePoints;
			this.playerInfoOpponent.onMultiplayerFinish -= this.OnFinish;
		}
	}

	public override void OnInit(PlayerInfo playerInfo, bool isMe)
	{
		if (this.completedContainer != null) this.completedContainer.SetActive(false);

		if (isMe == false) {
			// only an opponent's info is subscribed to; the local player's info is stored in the
			// inherited playerInfo field without events.
			this.playerInfoOpponent = playerInfo;

			this.InitEvents();
		} else {
			this.playerInfo = playerInfo;
		}

		this.Init(isMe);

		this.SetAvatar(playerInfo.avatar);
		this.SetName(playerInfo.username);
		// an opponent's score is not set here; it first appears with OnUpdatePoints, which passes
		// the event's nextUpdate as the second argument instead of 0.5.
		if (isMe == true) this.SetScore(playerInfo.points, 0.5f);
		this.SetVIP(playerInfo.vipStatus);
	}

	private void OnUpdatePoints(int points, float nextUpdate)
	{
		this.SetScore(points, nextUpdate);
	}

	private void OnFinish()
	{
		if (this.completedContainer != null) this.completedContainer.SetActive(true);
	}
}
