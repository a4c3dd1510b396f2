using UnityEngine;

public class FreeRideGameItem : GridItem
{
	public UITexture otherAvatar;
	public UILabel otherUsername;
	public UILabel otherCar;
	public UILabel otherPoints;
	public UILabel myPoints;
	public UITexture myAvatar;
	public UILabel sign;
	public GameObject backgroundGreen;
	public GameObject backgroundRed;

	public void Init(ServerCommon.PlayerInfo opponent, ServerCommon.PlayerInfo my)
	{
		if(opponent == null || my == null) return;
		Texture2D TotherAvatar = opponent.avatar as Texture2D;
		string TotherUsername = opponent.username;
		int TotherCarId = opponent.carId;
		int TotherPoints = opponent.points;
		int TmyPoints = my.points;
		Texture2D TmyAvatar = my.avatar as Texture2D;
		bool TfreeRideCompleted = TotherPoints >= 0? true: false;
		CarsInfo.Item car = Cars.GetCar(TotherCarId);
		if(car == null) return;
		UITexture.SetTexture(otherAvatar, TotherAvatar);
		otherUsername.text = TotherUsername;
		otherCar.text = "(" + car.fullCaption + ")";
		otherPoints.text = TfreeRideCompleted ? Strings.FormatCost(TotherPoints) : "?";
		UITexture.SetTexture(myAvatar, TmyAvatar);
		myPoints.text = Strings.FormatCost(TmyPoints);

		if(TfreeRideCompleted)
		{

			if(TotherPoints > TmyPoints)
			{
				sign.text = ">";
				backgroundGreen.SetActive(false);
				backgroundRed.SetActive(true);
			}
			else
			{
				sign.text = "<";
				backgroundGreen.SetActive(true);
				backgroundRed.SetActive(false);
			}
		}
		else
		{
			sign.text = string.Empty;
			backgroundGreen.SetActive(false);
			backgroundRed.SetActive(false);
		}
	}
}
