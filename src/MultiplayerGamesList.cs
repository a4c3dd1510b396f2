/*
 * Fills a grid with past multiplayer results. MultiplayerLastGames clears the grid, shows a loader
 * and asks the server for the last games on a map and type. It then creates one
 * MultiplayerGameItem for each non-null entry and gives it both players' info. Each item shows
 * both avatars and both scores, and treats a negative opponent score as a game the opponent has
 * not finished.
 */
using System;
using UnityEngine;

public class MultiplayerGameItem : GridItem 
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
		if (opponent == null || my == null) return;

		var carId = Cars.VerifyCarId(opponent.carId);
		// A negative opponent score means the result is still open: for example, -1 shows "?" with
		// no sign and with both backgrounds off.
		bool gameFinished = opponent.points >= 0;

		var carItem = Cars.GetCar(carId);

        UITexture.SetTexture(otherAvatar, opponent.avatar);
        otherUsername.text = opponent.username;
		otherCar.text = "(" + carItem.fullCaption + ")";
		otherPoints.text = gameFinished ? Strings.FormatCost(opponent.points, false) : "?";
		
        UITexture.SetTexture(myAvatar, my.avatar);
        myPoints.text = Strings.FormatCost(my.points, false);

		if (gameFinished) {
			// Equal scores fall to the else branch, so a tie shows "<" with the green background.
			if (opponent.points > my.points) {
				sign.text = ">";
				backgroundGreen.SetActive(false);
				backgroundRed.SetActive(true);
			} else {
				sign.text = "<";
				backgroundGreen.SetActive(true);
				backgroundRed.SetActive(false);
			}
		} else {
			sign.text = string.Empty;
			backgroundGreen.SetActive(false);
			backgroundRed.SetActive(false);
		}
	}
}

public class MultiplayerLastGames : GridController 
{
	public Loader loader;
	public GameObject noContent;
	public GameObject content;

	public void UpdateList(MapItemInfo mapInfo, MultiplayerController.Type selectedType)
	{
		loader.Show();
		noContent.SetActive(false);
		content.SetActive(false);

		Clear();

		ServerCommon.GetLastGames(mapInfo, RaceController.RaceType.Multiplayer, selectedType, items => {
			// The reply can arrive after the component has been destroyed, and Unity's overloaded
			// null check stops the callback from touching destroyed objects.
			if (this == null) return;

			loader.Hide();

			var count = 0;

			if (items == null || items.Length == 0) {

            } else {
                foreach (var item in items) {
                    
                    if (item == null) continue;
                    count++;
                    var game = CreateItemInstance<MultiplayerGameItem>();
				    game.Init(item.opponent, item.my);
                }
            }

			// Only non-null entries are counted, so a list made up only of nulls still shows the
			// empty state.
			if (count > 0) {
				noContent.SetActive(false);
				content.SetActive(true);
				UpdateContent();
			} else {
                noContent.SetActive(true);
				content.SetActive(false);
			}
		}, () => {
			if (this == null) return;

			loader.Hide();
		});
	}
}
