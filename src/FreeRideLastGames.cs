/*
 * Lists the recent free-ride rooms for the selected map, showing the placeholder unless at least
 * one non-null room is added.
 */
using UnityEngine;

public class FreeRideLastGames : GridController
{
	public GameObject noContent;
	public GameObject content;
	
	public override void OnInit ()
	{
		noContent.SetActive(true);
		content.SetActive(false);
		ServerCommon.RoomItem[] rooms = ServerCommon.GetLastGames(FreeRide.mapInfo, RaceController.RaceType.FreeRide);
		// Returning here skips Clear, so earlier rows stay in the grid while the content object is
		// hidden.
		if(rooms == null || rooms.Length == 0) return; // noContent	
		Clear();
		int countDisplayed = 0;
		for(int i = 0; i < rooms.Length; i++)
		{
			ServerCommon.RoomItem room = rooms[i];
			if(room == null) continue;
			countDisplayed++;
			FreeRideGameItem item = CreateItemInstance<FreeRideGameItem>();
			item.Init(room.opponent, room.my);
		}

		if(countDisplayed > 0)
		{
			noContent.SetActive(false);
			content.SetActive(true);
			UpdateContent();
		}
	}
}
