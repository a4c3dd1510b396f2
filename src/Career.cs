/*
 * Keeps static state for the career race in progress and records it at both ends. CareerController
 * sets mapInfo, and itemInfo, opponent and maxIndex must also be set before RegisterStartRace
 * builds roomInfo. RegisterEndRace then scores that room, rewards a win and logs stats either way.
 */
using UnityEngine;
using static ServerCommon;

public static class Career {

	public static RoomItem roomInfo = null;
	public static MapItemInfo mapInfo = null;
	public static CareerInfo.Item itemInfo = null;
	public static ServerCommon.PlayerInfo opponent = null;
	public static int maxIndex;

	public static void RegisterStartRace() {
		
		roomInfo = new RoomItem(UserData.GetPlayerInfo(), opponent);
		roomInfo.mapId = mapInfo.id;

		FriendsController.GenerateCars();

	}

	public static void RegisterEndRace(RaceResult raceResults) {

		var item = roomInfo;
		item.my.points = raceResults.points;
		// Cash is derived from the stored points and written back into the result object the
		// caller passed in.
		raceResults.cash = item.my.GetCashFromPoints();
		item.completed = true;
		if (item.IsMeWon(false) == true) {

			UserData.AddAward(itemInfo.award);
            UserData.SetCarierIndexNext(mapInfo.id, maxIndex);
			ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CareerRaceSuccessCount);
            ME.SocialService.SubmitScore(RaceController.RaceType.Career, item.mapId, item.my.points);

		} else {
			
            ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CareerRaceFailedCount);

		}

		Rooms.RegisterRoom(RaceController.RaceType.Career, mapInfo, item, MultiplayerController.Type.All);
		ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CareerRaceCount);
		Windows.Show(Windows.Type.RaceMenu, 0);
		
	}

}
