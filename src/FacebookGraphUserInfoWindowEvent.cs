/*
 * Fills a player profile popup from a ServerCommon.PlayerInfo: avatar, VIP badge, username, car
 * caption, and localized victory and defeat counts. The window closes if the init object is not a
 * PlayerInfo.
 */
using UnityEngine;

public class FacebookGraphUserInfoWindowEvent : WindowEvent
{
	
	public GameObject VIP;
	public UITexture avatar;
	public UILabel car;
	public UILabel username;
	public UILabel defeatCounter;
	public UILabel victoryCounter;
	
	private ServerCommon.PlayerInfo playerInfo;
	
	public override void OnInit(object fromObject)
	{
		playerInfo = fromObject as ServerCommon.PlayerInfo;

		if (playerInfo == null)
		{
			GetWindow().Close();
		}
		else
		{
			UITexture.SetTexture(avatar, playerInfo.avatar);
			VIP.SetActive(playerInfo.vipStatus);
			
			// A car id of 0 is replaced with 1 in the shared PlayerInfo itself before the lookup,
			// so such a player is shown with car 1.
			if (playerInfo.carId == 0)
			{
				playerInfo.carId = 1;
			}
			
			CarsInfo.Item carInfo = Cars.GetCar(playerInfo.carId);
			
			username.text = playerInfo.username;
			this.car.text = carInfo.fullCaption;
			victoryCounter.text = string.Format(Localization.Localize("FacebookGraph.UserInfo.Victory.Label"), playerInfo.victoryCounter);
			defeatCounter.text = string.Format(Localization.Localize("FacebookGraph.UserInfo.Defeat.Label"), playerInfo.defeatCounter);
		}
	}
}
