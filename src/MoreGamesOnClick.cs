/*
 * Shows a lock loader, then hides it when either more-games callback fires.
 */
using UnityEngine;

public class MoreGamesOnClick : MonoBehaviourExt
{
	public void OnClick()
	{
		Window loader = WindowsExt.ShowLockLoading(10f);

		UpsightSdk.MoreGames(
		() => {
			loader.Hide(true);
		},
		() => {
			loader.Hide(true);
		}
		);
	}
}
