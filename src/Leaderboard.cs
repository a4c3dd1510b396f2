/*
 * Fetches leaderboard pages and the local player's own entry from game servers, caches both under
 * one composite key, and posts match results. GetLeadeboards serves cached data unless the call is
 * forced or friends-only. For global boards it sends two requests in parallel: the board over
 * SendWwwIE and the player's place over GetMyPlace. The static lbRecievedKey and resetWait fields
 * let the place callback wait in a coroutine until the board arrives, and then FixMyPlace corrects
 * the place against it. A friends board comes from one GetLeaderboard call that carries both the
 * list and the own entry. PostResults clears the cached keys for every period after a successful
 * post.
 */
using System;
using System.Collections.Generic;
using CustomDataTypes;
using Extensions;
using ServerActions;

public class Leaderboard {
	/// <summary>
	/// One board row; place is 1-based.
	/// </summary>
	public class LeaderboardItem {
		public int place;
		public int previousPlace;
		public int victoryCounter;
		public int defeatCounter;
		public ServerCommon.PlayerInfo info;

		public LeaderboardItem() {
		}

		/// <summary>
		/// ParseLeaderboard passes the array position plus one as place. previousPlace falls back
		/// to place when pplace reads as zero or less, so place 4 with pplace 0 shows no movement.
		/// </summary>
		public LeaderboardItem( JSON data, int place ) {
			this.place = place;
			this.info = new ServerCommon.PlayerInfo( data );
			int pplace = data.ToInt( "pplace" );
			this.previousPlace = pplace > 0 ? pplace : place;
		}

		/// <summary>
		/// Points are written into the given info object itself, not into a copy made here.
		/// </summary>
		public LeaderboardItem( ServerCommon.PlayerInfo info, int place, int points, int prevPlace ) {
			this.place = place;
			this.info = info;
			this.info.points = points;
			this.previousPlace = prevPlace;
		}
	}

	/// <summary>
	/// Board arrays keyed by the composite key built in GetLeadeboards; the player's own entry for
	/// the same board sits in leaderBoardsCacheMy under the same key.
	/// </summary>
	private static Cache<string, LeaderboardItem[]> leaderBoardsCache = new Cache<string, LeaderboardItem[]>();
	private static Cache<string, LeaderboardItem> leaderBoardsCacheMy = new Cache<string, LeaderboardItem>();
	/// <summary>
	/// The numeric values are sent as the "period" argument and embedded in cache keys.
	/// </summary>
	public enum TopPeriod {
		AllTime = 0,
		Day = 1,
		Week = 2
	}

	/// <summary>
	/// Last own entry built from server data. It is reused when the user's league for the board
	/// differs from the current league, and PostResults sets it back to null.
	/// </summary>
	private static Leaderboard.LeaderboardItem lastMyInfo;

	/// <summary>
	/// Shared by every request and rebuilt each time with Clear and Add, so these initial values
	/// are replaced.
	/// </summary>
	private static Dictionary<string, string> leaderboardArgs = new Dictionary<string, string>() {
		{ "uid", UserInfo.GetDeviceID() },
		{ "period", "0" },
		{ "key", string.Empty },
		{ "league", string.Empty },
	};

	private static Dictionary<string, string> postResultsArgs = new Dictionary<string, string>();

	public static void GetLeadeboards( string key, Action<Leaderboard.LeaderboardItem[]> onSuccess, Action<Leaderboard.LeaderboardItem> onSuccessMyInfo, Action onError, Leaderboard.TopPeriod period = TopPeriod.AllTime, bool forced = false, bool friendsOnly = false, bool includeSocial = true, int limit = -1 ) {
		// Example: key "race", period Week, league 3, friends only gives "race.2.3.friends".
		var keyWithPeriod = key + "." + ( (int)period ) + "." + TopsWindowEvent.GetCurrentLeague() + ( friendsOnly ? ".friends" : string.Empty );
		// Friends boards skip this cache read, although ParseLeaderboard still stores them.
		if( !forced && !friendsOnly && leaderBoardsCache.HasValidKey( keyWithPeriod ) ) {
			if( onSuccess != null ) {
				onSuccess(leaderBoardsCache.GetValue( keyWithPeriod ));
			}
			if( onSuccessMyInfo != null ) {
				onSuccessMyInfo(leaderBoardsCacheMy.GetValue( keyWithPeriod ));
			}
			return;
		}
		
		leaderboardArgs.Clear();
		leaderboardArgs.Add( "uid", UserInfo.GetDeviceID() );
		leaderboardArgs.Add( "period", ( (int)period ).ToString() );
		leaderboardArgs.Add( "key", key );
		// Friends requests send league "10", while the cache key still uses the current league.
		var league = friendsOnly ? "10" : TopsWindowEvent.GetCurrentLeague().ToString();
		leaderboardArgs.Add( "league", league );
		
		if( friendsOnly ) {
			leaderboardArgs.Add( "friend", "1" );
			leaderboardArgs.Add( "fcount", limit.ToString() );

			if( includeSocial ) {
				var friends = ServerCommon.LoadFriends( ServerCommon.FriendInfo.Type.FacebookInGame );
				var ids = new string[friends.Length];
				for( int i = 0, imax = friends.Length; i < imax; i++ ) {
					ids[i] = friends[i].id;
				}
				// Builds a one-element query array that matches any friend id under the field "sn"
				// plus the social network number.
				var snsQuery = "[{\"sn" + (int)SceneController.CurrentSocialNet + "\": {\"$in\": " + ME.Network.JSONBuilder.MakeArray( true, ids ) + "}}]";
				leaderboardArgs.Add( "sns", snsQuery );
			}
		}

		if( !friendsOnly ) {
			// Clearing the received key and raising resetWait tells a coroutine still waiting from
			// an earlier request to stop.
			lbRecievedKey = string.Empty;
			resetWait = true;
			var kind = "tops";
			if( period == TopPeriod.Day ) {
				kind = "daily";
			} 
			if( period == TopPeriod.Week ) {
				kind = "weekly";
			}		
			// For example "leaderboard/daily/race/3".
			var path = "leaderboard/" + kind + "/" + key + "/" + league;
			NSController.instance.SendWwwIE( ME.Network.Common.NetworkConstants.Common.CACHE_SERVER + "/" + path, ( res ) => {
				if( string.IsNullOrEmpty( res ) ) {
					if( onError != null ) {
						onError();
					}
					return;
				}
				// The response is a bare JSON array; wrapping it under "leaders" lets ToArray read
				// it.
				var json = new CustomDataTypes.JSON() { serialized = "{\"leaders\":" + res.Trim() + "}" };
				var data = json.ToArray( "leaders" );
				ParseLeaderboard( data, key, keyWithPeriod, onSuccess, friendsOnly, limit );
				// Set after ParseLeaderboard has cached the array, so a waiting coroutine finds
				// the board in the cache.
				lbRecievedKey = keyWithPeriod;
			}, onError );
			NSController.instance.GetMethod( ME.Network.Common.NetworkConstants.Common.LEADERBOARD_SERVER, NSController.Methods.GetMyPlace, ( result ) => {
				var my = result.ToJSON( "my" );
				Leaderboard.LeaderboardItem myItem;
				// When the user's league for this board differs from the current league, the
				// earlier own entry is kept instead of the server's.
				if( !friendsOnly && TopsController.GetUserLeagueIndex( key ) != TopsWindowEvent.GetCurrentLeague() && Leaderboard.lastMyInfo != null ) {
					myItem = Leaderboard.lastMyInfo;
				} else {
					// Without a "pplace" field, the previous place equals the current place.
					var pplace = my.fields.ContainsKey("pplace") ? my.ToInt("pplace") : my.ToInt( "place" );
					Leaderboard.lastMyInfo = myItem = new Leaderboard.LeaderboardItem( UserData.GetPlayerInfo(), my.ToInt( "place" ), my.ToInt( "points" ), pplace );
				}
				
				// The two requests can finish in either order. If the board has not arrived yet,
				// FixMyPlace is deferred to a coroutine that polls lbRecievedKey.
				if( lbRecievedKey != keyWithPeriod ) {
					NSController.instance.StartCoroutine( WaitLeaderboard( keyWithPeriod, myItem, onSuccessMyInfo ) );
				} else {
					myItem = FixMyPlace( myItem, keyWithPeriod );
					if( onSuccessMyInfo != null ) {
						onSuccessMyInfo( myItem );
					}
				}
			}, ( error ) => {
				if( onError != null ) {
					onError();
				}
			}, leaderboardArgs, true );
			
			return;
		}
		// Friends path: one call returns both "leaders" and "my".
		NSController.instance.GetMethod( ME.Network.Common.NetworkConstants.Common.LEADERBOARD_SERVER, NSController.Methods.GetLeaderboard, ( result ) => {
			var my = result.ToJSON("my");
			Leaderboard.LeaderboardItem myItem;
			if( !friendsOnly && TopsController.GetUserLeagueIndex( key ) != TopsWindowEvent.GetCurrentLeague() && Leaderboard.lastMyInfo != null ) {
				myItem = Leaderboard.lastMyInfo;
			} else {
				var pplace = my.fields.ContainsKey("pplace") ? my.ToInt("pplace") : my.ToInt( "place" );
				Leaderboard.lastMyInfo = myItem = new Leaderboard.LeaderboardItem( UserData.GetPlayerInfo(), my.ToInt( "place" ), my.ToInt( "points" ), pplace );
			}
			
			// Passing myItem lets ParseLeaderboard add the player to the friends list when absent.
			ParseLeaderboard( result.ToArray( "leaders" ), key, keyWithPeriod, onSuccess, friendsOnly, limit, myItem );

			leaderBoardsCacheMy.AddValue( keyWithPeriod, new CacheItem<Leaderboard.LeaderboardItem>( myItem ) );
			if( onSuccessMyInfo != null ) {
				onSuccessMyInfo( myItem );
			}
		}, ( err ) => {
			if( onError != null ) {
				onError();
			}
		}, leaderboardArgs, true );
	}


	private static bool resetWait = false;
	/// <summary>
	/// Checks once per frame until the awaited board key is received. It exits without calling back
	/// once resetWait is set.
	/// </summary>
	private static System.Collections.IEnumerator WaitLeaderboard( string keyWithPeriod, Leaderboard.LeaderboardItem my, Action<Leaderboard.LeaderboardItem> callback ) {
		resetWait = false;
		while( keyWithPeriod != lbRecievedKey ) {
			if( resetWait ) {
				yield break;
			}
			yield return false;
		}
		my = FixMyPlace( my, keyWithPeriod );
		if( callback != null ) {
			callback( my );
		}
	}
	/// <summary>
	/// If the player is in the cached board, place becomes that 1-based index and points come from
	/// the row. If the player is absent, the board has under 100 rows and the server place falls
	/// inside it, the place moves just below the last row: with 40 rows and server place 12 it
	/// becomes 41. The result is stored in leaderBoardsCacheMy even when no board is cached.
	/// </summary>
	private static Leaderboard.LeaderboardItem FixMyPlace( Leaderboard.LeaderboardItem my, string key ) {
		var leaders = leaderBoardsCache.GetValue( key );
		if( leaders != null ) {
			var isIn = false;
			for( int i = 0, imax = leaders.Length; i < imax; i++ ) {
				if( leaders[i].info.uid == my.info.uid ) {
					my.info.points = leaders[i].info.points;
					my.place = i + 1;
					isIn = true;
					break;
				}
			}
			
			if( !isIn && leaders.Length < 100 && my.place <= leaders.Length ) {
				my.place = leaders.Length + 1;
			}
		}
		leaderBoardsCacheMy.AddValue( key, new CacheItem<Leaderboard.LeaderboardItem>( my ) );
		return my;
	}
	private static string lbRecievedKey = string.Empty;
	/// <summary>
	/// Places follow array order rather than any server field. The array is cached before the own
	/// entry is added.
	/// </summary>
	private static void ParseLeaderboard( CustomDataTypes.JSON[] data, string key, string keyWithPeriod, Action<Leaderboard.LeaderboardItem[]> onSuccess, bool friendsOnly, int limit, Leaderboard.LeaderboardItem my = null ) {
		int count = data.Length;
		var leaders = new Leaderboard.LeaderboardItem[ count ];
		for( int i = 0; i < count; i++ ) {
			leaders[ i ] = new Leaderboard.LeaderboardItem( data[ i ], i + 1 );
		}

		leaderBoardsCache.AddValue( keyWithPeriod, new CacheItem<Leaderboard.LeaderboardItem[]>( leaders ) );
		
		// Only friends boards where the player has positive points get the own entry.
		if( my != null && friendsOnly && my.info.points > 0 ) {
			var isIn = false;
			foreach( var v in leaders ) {
				if( v.info.uid == my.info.uid ) {
					isIn = true;
					break;
				}
			}
			
			if( !isIn ) {
				// When the list already holds limit rows, the last row is replaced by the player
				// instead of growing: with limit 10 and 10 rows, row 10 becomes the player.
				if( limit < 0 || leaders.Length < limit ) {
					System.Array.Resize( ref leaders, leaders.Length + 1 );
				}
				leaders[leaders.Length - 1] = my;
			}
		}

		if( onSuccess != null ) {
			onSuccess( leaders );
		}
	}

	/// <summary>
	/// The league argument is sent to the server, but the cache reset below uses the current
	/// league.
	/// </summary>
	public static void PostResults( string key, int points, bool meWon, int league ) {
		postResultsArgs.Clear();
		postResultsArgs.Add( "uid", UserInfo.GetDeviceID().Trim() );
        postResultsArgs.Add( "key", key.Trim() );
		postResultsArgs.Add( "win", meWon ? "1" : "0" );
		postResultsArgs.Add( "points", points.ToString() );
		postResultsArgs.Add( "league", league.ToString() );

		NSController.instance.GetMethod( ME.Network.Common.NetworkConstants.Common.LEADERBOARD_SERVER, NSController.Methods.PostTopResults, ( r ) => {
			var periods = System.Enum.GetValues( typeof(TopPeriod) );
			Leaderboard.lastMyInfo = null;
			foreach( TopPeriod period in periods ) {
				string keyWithPeriod = key + "." + ( (int)period ) + "." + TopsWindowEvent.GetCurrentLeague();
				leaderBoardsCache.ResetByKey( keyWithPeriod );
				leaderBoardsCacheMy.ResetByKey( keyWithPeriod );
			}
		}, ( err ) => {
			// Failed posts are handed to SendagainManager.
			SendagainManager.Add(err);
		}, postResultsArgs , true);
	}

}
