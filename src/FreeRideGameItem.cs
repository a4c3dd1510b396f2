/*
 * Fills one row of the last-games list, comparing the opponent's score with the player's. It
 * returns without touching the widgets if either player is null or the opponent's car is unknown.
 */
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
		// A negative score marks an opponent who has not finished, shown as ? with no sign or
		// colour.
		bool freeRideCompleted = opponent.points >= 0;
		CarsInfo.Item car = Cars.GetCar(opponent.carId);
		if(car == null) return;
		UITexture.SetTexture(otherAvatar, opponent.avatar);
		otherUsername.text = opponent.username;
		otherCar.text = "(" + car.fullCaption + ")";
		otherPoints.text = freeRideCompleted ? Strings.FormatCost(opponent.points) : "?";
		UITexture.SetTexture(myAvatar, my.avatar);
		myPoints.text = Strings.FormatCost(my.points);

		if(freeRideCompleted)
		{

			// Ties fall to the else branch, so equal points show the green background.
			if(opponent.points > my.points)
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
