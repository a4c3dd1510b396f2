/*
 * Static hand-off for a free-ride race: the menu stores the chosen map and opponent,
 * RegisterStartRace builds the room from them, and RegisterEndRace scores that room, pays out on a
 * win and records it. RegisterStartRace must run first, since RegisterEndRace reads roomInfo.
 */
using UnityEngine;

public class FreeRide : MonoBehaviourExt
{
	public static ServerCommon.RoomItem roomInfo;
	public static ServerCommon.PlayerInfo opponent;
	public static MapItemInfo mapInfo;

	public static void RegisterStartRace()
	{
		roomInfo = new ServerCommon.RoomItem(UserData.GetPlayerInfo(), opponent);
		roomInfo.mapId = mapInfo.id;
		FriendsController.GenerateCars();
	}
	public static void RegisterEndRace(RaceResult raceResults)
	{
		ServerCommon.RoomItem room = roomInfo;
		
		//currentPlayer
		room.my.points = raceResults.points;
		// Cash is derived from the points just stored, and on a win the player also receives the
		// opponent's point-derived cash.
		raceResults.cash = room.my.GetCashFromPoints();
		room.completed = true;
		
		if(room.IsMeWon(false))
		{
			UserData.AddCash(raceResults.cash);
			UserData.AddCash(room.opponent.GetCashFromPoints());
			UserData.ClearFreeRideOpponent(room.mapId, room.my.carId);
			ProfileStatistic.AddValue(ProfileStatisticInfo.Key.FreeRideRaceSuccessCount, 1);
			ME.SocialService.SubmitScore(RaceController.RaceType.FreeRide, room.mapId, room.my.points);
		}
		else
		{
			ProfileStatistic.AddValue(ProfileStatisticInfo.Key.FreeRideRaceFailedCount, 1);
		}

		ServerCommon.Rooms.RegisterRoom(RaceController.RaceType.FreeRide, mapInfo, room, MultiplayerController.Type.All);
		ProfileStatistic.AddValue(ProfileStatisticInfo.Key.FreeRideRaceCount, 1);
	}
}
