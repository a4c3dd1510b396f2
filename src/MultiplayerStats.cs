/*
 * Shows how many players and games are online for the chosen type and map, and keeps polling the
 * server for both. UpdateContent starts a new session, cancels pending refresh waits and requests
 * both counts with their loaders visible. Each server reply sets a flag. Update turns that flag
 * into a coroutine that waits two seconds and requests again. Every request captures the session
 * number, so replies for older content are dropped. After a success, later refreshes are silent.
 * After a failure, the retry keeps the current mode, so a first load that fails leaves its loader
 * showing.
 */
using UnityEngine;
using System.Collections;

public class MultiplayerStats : MonoBehaviourExt {

	public Loader playersOnlineLoader;
	public GameObject playersOnlineContent;
	public UILabel playersOnline;

	public Loader gamesOnlineLoader;
	public GameObject gamesOnlineContent;
	public UILabel gamesOnline;

	private MultiplayerController.Type type;
	private MapItemInfo mapInfo;

	private bool needRefreshPlayers;
	private bool needRefreshGames;
	private bool needRefreshPlayersSilent;
	private bool needRefreshGamesSilent;
	/// <summary>
	/// Incremented on each UpdateContent. A reply is applied only if it carries the current value.
	/// </summary>
	private int session;

	public void UpdateContent(MultiplayerController.Type type, MapItemInfo mapInfo) {

		++this.session;
		this.needRefreshPlayers = false;
		this.needRefreshGames = false;

		this.type = type;
		this.mapInfo = mapInfo;

		// This cancels waiting refresh coroutines only. Requests already sent still reply, and the
		// session check discards those replies.
		this.StopAllCoroutines();
		this.UpdatePlayersOnline(false);
		this.UpdateGamesOnline(false);

	}

	public void Update() {

		// Callbacks only set these flags. The delayed re-request is started here on the next
		// frame.
		if (this.needRefreshPlayers == true) {

			this.needRefreshPlayers = false;
			StartCoroutine(this.RefreshPlayersOnline(this.needRefreshPlayersSilent));

		}

		if (this.needRefreshGames == true) {

			this.needRefreshGames = false;
			StartCoroutine(this.RefreshGamesOnline(this.needRefreshGamesSilent));

		}

	}

	private IEnumerator RefreshPlayersOnline(bool silent) {

		yield return new WaitForSeconds(2f);

		this.UpdatePlayersOnline(silent);
		
	}

	private IEnumerator RefreshGamesOnline(bool silent) {

		yield return new WaitForSeconds(2f);

		this.UpdateGamesOnline(silent);

	}

	private void UpdatePlayersOnline(bool silent) {
		
		if (silent == false) {

			this.playersOnlineLoader.Show();
			this.playersOnlineContent.SetActive(false);

		}

		// This local copy is captured by both callbacks. The field may change before the reply
		// arrives.
		int session = this.session;
		ServerCommon.GetPlayersOnline(this.type, this.mapInfo, (int value) => {

			// `this == null` uses Unity's overloaded equality, which is true once the component
			// has been destroyed.
			if (this == null || session != this.session) return;
			
			this.playersOnlineLoader.Hide();
			this.playersOnlineContent.SetActive(true);

			this.playersOnline.text = string.Format(Localization.Localize("Multiplayer.ServerStat.PlayersOnline"), value);

			this.needRefreshPlayers = true;
			this.needRefreshPlayersSilent = true;

		}, () => {

			if (this == null || session != this.session) return;
			
			this.needRefreshPlayers = true;
			// Keeps the failed request's mode. A visible loader stays visible until a success
			// hides it.
			this.needRefreshPlayersSilent = silent;

		});

	}

	private void UpdateGamesOnline(bool silent) {

		if (silent == false) {

			this.gamesOnlineLoader.Show();
			this.gamesOnlineContent.SetActive(false);

		}

		int session = this.session;
		ServerCommon.GetGamesOnline(this.type, this.mapInfo, (int value) => {

			if (this == null || session != this.session) return;
			
			this.gamesOnlineLoader.Hide();
			this.gamesOnlineContent.SetActive(true);

			this.gamesOnline.text = string.Format(Localization.Localize("Multiplayer.ServerStat.GamesOnline"), value);

			this.needRefreshGames = true;
			this.needRefreshGamesSilent = true;

		}, () => {

			// Same failure handling as for players: retry in two seconds without changing the
			// loader state.
			if (this == null || session != this.session) return;
			
			this.needRefreshGames = true;
			this.needRefreshGamesSilent = silent;

		});

	}

}
