/*
 * Shows the current opponent's avatar, name, car, optional points label and VIP badge; the points
 * label is the only widget checked for null.
 */
using UnityEngine;

public class FreeRideOpponentItem : MonoBehaviourExt
{
	public UITexture VIP;
	public UITexture avatar;
	public UILabel username;
	public UILabel car;

	public UILabel points;

	public void Init(ServerCommon.PlayerInfo playerInfo)
	{
		CarsInfo.Item car = Cars.GetCar(playerInfo.carId);

		UITexture.SetTexture(avatar, playerInfo.avatar);
		username.text = playerInfo.username;
		this.car.text = car.fullCaption;

		if(points != null)
		{
			points.costValue = playerInfo.points;
		}
		VIP.gameObject.SetActive(playerInfo.vipStatus);
	}
}
