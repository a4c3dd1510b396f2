/*
 * Keeps the player's saved progress behind static methods that read and write one shared Data
 * store of integer and string values under dotted key paths. Awake must run first so StartLoad can
 * use the instance. StartLoad builds the store for the device id, runs the first-start setup,
 * gives the store to ServerCommon, and starts NSController with a completion callback and
 * Data.ApplyData. Nearly every public member builds a key string from its arguments and calls
 * Data.GetValue, SetValue, GetValueString or SetValueString. Many writers then call SetDirty.
 * Currency, fuel, experience, purchase and selection changes also raise the static events so other
 * code can react.
 */
using UnityEngine;
using System.Collections;
using System.CodeDom.Compiler;
using System;
using System.Collections.Generic;
using KeyValue = System.Collections.Generic.KeyValuePair<string, int>;

/// <summary>
/// Every member except Awake and StartLoad_INTERNAL is static. They all work on the shared data
/// field, so none of them may be called before StartLoad has assigned it.
/// </summary>
public class UserData : MonoBehaviourExt
{
	/// <summary>
	/// Raised by SetVIPStatus with the new state, only when the stored flag actually changes.
	/// </summary>
	public static System.Action<bool> onVIPStatusChanged = null;
	public static System.Action<int, string> onInAppPurchased = null;	// id покупки, inApp
	public static System.Action<int> onCarPurchased = null;		// id - покапленная машина клеверного класса
	public static System.Action<int> onCarUnlocked = null;		// id - открытая машина
	public static System.Action<int, int> onVinylPurchased = null;	// id машины, id винила
	public static System.Action<int, int> onColorPurchased = null;	// id машины, id цвета
	public static System.Action<int, int> onDiskPurchased = null;	// id машины, id диска
	public static System.Action<int, int> onNeonPurchased = null;	// id машины, id неона
	public static System.Action<int> onCarChanged = null;		// id - выбор другой машины
	public static System.Action<int> onCashChanged = null;		// int - новое количество денег
	public static System.Action<int> onGoldChanged = null;		// int - новое количество денег
	/// <summary>
	/// Receives the current fuel and Fuel.GetFuelMax(). SetFuel, SetFuelMax and PurchaseCar raise
	/// it; PurchaseCar does so only when the bought car has a positive bonusFuelMax.
	/// </summary>
	public static System.Action<int, int> onFuelChanged = null;	// int - новое количество топлива

	public static System.Action<int> onFuelSubtract = null;	// int - потраченное количество топлива
	/// <summary>
	/// Raised from the Data.experience setter once for each level gained, so a large experience
	/// gain can fire it several times in a row.
	/// </summary>
	public static System.Action<int, int, int> onLevelChanged = null;	// (int, int) - новый уровень, потраченный опыт, общий опыт
	public static System.Action<int> onExperienceChanged = null;	// int - новое количество опыта
	public static System.Action<int> onGoldSubtract = null;		// (str) - вычилось китовой валюты
	public static System.Action<int> onGoldAdd = null;		// (str) - добавилось китовой валюты
	public static System.Action<int> onCashSubtract = null;		// (str) - вычилось денег
	public static System.Action<int> onCashAdd = null;		// (str) - добавилось денег
	public static System.Action<string> onUserNameChanged = null;	// str - изменнено имя
	public static System.Action<Texture2D> onUserAvatarChanged = null;	// texture - изменена аватарка
	public static Action onOfferCompleted = null;

	
	public static Action onLoaded = null;
	/// <summary>
	/// The one store shared by every static member. It is null until StartLoad_INTERNAL creates it.
	/// </summary>
	private static Data data;	// data.data & data.strings & data.dataSalt
	/// <summary>
	/// Set by Data.CheckForNewUser when the stored start count is zero. The experience setter reads
	/// it to skip the level-up window during first-start setup.
	/// </summary>
	private static bool isFirstStart = false;

	/// <summary>
	/// Assigned in Awake. StartLoad and the avatar helpers read folders and avatarsCount through
	/// it, so they fail if no UserData component has woken yet.
	/// </summary>
	private static UserData instance = null;
	public string avatarsFolder = "Atlases/Textures/PeopleIcons/";
	public string avatarsLargeFolder = "Atlases/Textures/PeopleIconsLarge/";
	/// <summary>
	/// Avatar indices run from 1 to this count. Index 0 in the store means no avatar has been
	/// chosen yet.
	/// </summary>
	public int avatarsCount = 25;	// 25 автарок

	public void Awake()
	{
		// A later Awake on another UserData component replaces this reference.
		instance = this;
	}

	public static void StartLoad(Action callback)
	{
		instance.StartLoad_INTERNAL(callback);
	}

	/// <summary>
	/// The order of steps matters. The store is created and assigned to the static field before
	/// CheckForNewUser, because the first-start grants and the experience setter read
	/// UserData.data. ServerCommon only receives the store after those grants are in place.
	/// </summary>
	private void StartLoad_INTERNAL(Action callback)
	{
		data = new Data(UserInfo.GetDeviceID());
		data.CheckForNewUser();

		ServerCommon.SetData(data);

		// The first argument runs when NSController finishes initializing. The second lets
		// NSController pass dictionaries of int and string keys to ApplyData, which replaces the
		// local store.
		NSController.Init(
			() => {
				// The invite-code fetch starts with no delay before the load callbacks run, so
				// callers do not wait for the server reply.
				StartCoroutine(GetInviteCode_INTERNAL(true));

				if (callback != null) {
					callback();
				}
				if (onLoaded != null) {
					onLoaded();
				}
			},
			data.ApplyData
		);
	}

	/// <summary>
	/// Stops as soon as a non-empty code is stored. Otherwise it asks ServerCommon. On the failure
	/// callback it restarts itself with noDelay false, so each retry waits three seconds first and
	/// the loop keeps going until a code is saved.
	/// </summary>
	private System.Collections.IEnumerator GetInviteCode_INTERNAL(bool noDelay) // continue if code added on server. after server response, delay and continue
	{
		if (!string.IsNullOrEmpty(GetInviteCode())) {
			yield break;
		}
		if (!noDelay) {
			yield return new WaitForSeconds(3f);
		}
		ServerCommon.GetInviteCode((string code) => {
			SetInviteCode(code);
			}, () => StartCoroutine(GetInviteCode_INTERNAL(false))
		);
	}

	public static void ClearFreeRideOpponent(int mapId, int userCarId)
	{
		// The key is per map and per player car. Writing an empty string makes the next
		// GetFreeRideOpponent call build a fresh opponent. noSync true keeps the key out of the
		// dirty string keys.
		string key = "FreeRide.opponents." + mapId.ToString() + "." + userCarId.ToString();
		data.SetValueString(key, string.Empty, true);
		SetDirty();
	}

	/// <summary>
	/// Returns the opponent cached for this map and car, or creates a random bot, stores it and
	/// returns that. Later calls with the same map and car get the same opponent until
	/// ClearFreeRideOpponent empties the key.
	/// </summary>
	public static ServerCommon.PlayerInfo GetFreeRideOpponent(int mapId, int userCarId, int carDelta = 1)
	{
		string key = "FreeRide.opponents." + mapId.ToString() + "." + userCarId.ToString();
		ServerCommon.PlayerInfo pi = null;

		string val = data.GetValueString(key);
		if (string.IsNullOrEmpty(val)) {
			// create
			BotsInfo.Item bot = Bots.GetRandomItem();
			
			Texture2D avatar = bot.GetAvatarSmall();
			string botName = bot.GetName();
			// Unity's integer Random.Range excludes its maximum. With userCarId 5 and carDelta 1
			// this picks from 4, 5 or 6. A carDelta of zero or less keeps the player's car, and
			// the result is then passed through Cars.VerifyCarId.
			int carId = (carDelta > 0) ? UnityEngine.Random.Range(userCarId - carDelta, userCarId + carDelta + 1) : userCarId;
			carId = Cars.VerifyCarId(carId);
			
			CarsInfo.Item car = Cars.GetCar(carId);
			int carPoints = car.GetPoints();

			pi = new ServerCommon.PlayerInfo(botName, avatar, carId, Vinyls.GetRandomId(), Colors.GetRandomId(), Wheels.GetRandomId(), Neons.GetRandomId(), carPoints, false, 0, 0);
			data.SetValueString(key, pi.ToString(), true);
			SetDirty();
		}
		else {
			pi = new ServerCommon.PlayerInfo(val);
		}
		return pi;
	}
	
	/// <summary>
	/// Reads the five slots written by RegisterFreeRideGame; slot 0 holds the newest game. Each
	/// value is trimmed, and empty slots come back as null array entries, so callers must
	/// null-check every element.
	/// </summary>
	public static ServerCommon.RoomItem[] GetFreeRideGames(int mapId)
	{
		int casheItemsLen = 5;
		Data dataRef = UserData.data;
		string key = "FreeRide.games." + mapId.ToString() + ".game.";
		ServerCommon.RoomItem[] roomItems = new ServerCommon.RoomItem[casheItemsLen];
		for (int i = 0; i < casheItemsLen; i++) {
			string val = dataRef.GetValueString(key + i.ToString()).Trim();
			if (string.IsNullOrEmpty(val)) {
				roomItems[i] = null;
			}
			else {
				roomItems[i] = new ServerCommon.RoomItem(val);
			}
		}
		return roomItems;
	}

	/// <summary>
	/// The count is read with changedOnZero false and noSync true, so a first read of a missing
	/// counter does not mark it dirty.
	/// </summary>
	public static bool WasFreeRideGame()
	{
		Data dataRef = UserData.data;
		return dataRef.GetValue("FreeRide.games.count", false, true) > 0;
	}
	
	/// <summary>
	/// Bumps the global free-ride game counter, then pushes the new game onto the front of a
	/// five-slot list for this map and drops the oldest. For example, slots [A,B,C,D,E] become
	/// [new,A,B,C,D].
	/// </summary>
	public static void RegisterFreeRideGame(int mapId, ServerCommon.RoomItem roomInfo)
	{
		int casheItemsLen = 5;
		Data dataRef = UserData.data;
		int roomCount = dataRef.GetValue("FreeRide.games.count", false, true);
		roomCount++;
		dataRef.SetValue("FreeRide.games.count", roomCount);

		string val = roomInfo.ToString();
		string key = "FreeRide.games." + mapId.ToString() + ".game.";
		// All five old values are read before any slot is overwritten, because the shift writes
		// slot i from the old slot i-1.
		string[] vals = new string[casheItemsLen];
		for (int i = 0; i < casheItemsLen; i++) {
			vals[i] = dataRef.GetValueString(key + i.ToString());
		}
		for(int i = 1; i < casheItemsLen; i++) {
			// The shifted slots are written with noSync false and so are marked dirty. Slot 0
			// below is written with noSync true.
			dataRef.SetValueString(key + i.ToString(), vals[i - 1], false);
		}
		dataRef.SetValueString(key + "0", val, true);

		SetDirty();
	}

	/// <summary>
	/// Builds the local player's description from the current car and its selected vinyl, color,
	/// wheel and neon, plus the VIP flag and win and loss counters. Points are passed as 0, and uid
	/// is set to the device id.
	/// </summary>
	public static ServerCommon.PlayerInfo GetPlayerInfo()
	{
		int currCarId = GetCurrentCar();
		ServerCommon.PlayerInfo pi = new ServerCommon.PlayerInfo(GetUserName(), GetUserAvatar(), currCarId,
		                                                         GetVinylSelected(currCarId), GetColorSelected(currCarId), GetWheelSelected(currCarId), GetNeonSelected(currCarId),
		                                                         0, IsVIPStatus(), GetVictoryCounter(), GetDefeatCounter()
		) { uid = UserInfo.GetDeviceID() };
		return pi;
	}

	/// <summary>
	/// Advances the stored index by one unless that would go past maxIndex. For example, with index
	/// 3 and maxIndex 3 the new value 4 is rejected and 3 stays.
	/// </summary>
	public static void SetCarierIndexNext(int mapId, int maxIndex)
	{
		int index = GetCarierIndex(mapId);
		index++;
		if (index > maxIndex) return;
		string key = "Carier.Map." + mapId.ToString() + ".Index";
		data.SetValue(key, index);
	}

	public static int GetCarierIndex(int mapId)
	{
		string key = "Carier.Map." + mapId.ToString() + ".Index";
		// changedOnZero false means reading an unset index yields 0 without marking the key dirty.
		return data.GetValue(key, false);
	}

	/// <summary>
	/// Compares against today's date in the current culture's short date format. The same format
	/// must be used when writing the date, which SetLastExamDate does.
	/// </summary>
	public static bool WasExamToday(string topsKey)
	{
		string key = "Exam.Date." + topsKey;
		string date = DateTime.Today.ToString("d");
		if (data.GetValueString(key) == date) return true;
		return false;
	}

	public static void SetLastExamDate(string topsKey)
	{
		string key = "Exam.Date." + topsKey;
		string date = DateTime.Today.ToString("d");
		data.SetValueString(key, date);
		SetDirty();
	}
	
	public static void SetTopsFilterIndex(string topsKey, int filterIndex)
	{
		string key = topsKey + ".FilterIndex";
		data.SetValue(key, filterIndex);
		SetDirty();
	}
	
	public static int GetTopsFilterIndex(string topsKey)
	{
		string key = topsKey + ".FilterIndex";
		return data.GetValue(key, false);
	}

	/// <summary>
	/// Moves one step toward 1 and never goes below it. A fresh value of 10 from GetTopsLeagueIndex
	/// becomes 9, and repeated calls end at 1.
	/// </summary>
	public static void SetTopsNextLeagueIndex(string topsKey){
		int league = GetTopsLeagueIndex(topsKey);
		league--;
		if (league < 1) league = 1;// 10 - all, 9 better, 8-last
		SetTopsLeagueIndex(topsKey, league);
	}
	
	public static void SetTopsLeagueIndex(string topsKey, int league)
	{
		string key = topsKey + ".LeagueIndex";
		data.SetValue(key, league);
		SetDirty();
	}
	
	/// <summary>
	/// A stored 0 is treated as unset. It is replaced by 10 and written back, so this getter can
	/// call SetDirty.
	/// </summary>
	public static int GetTopsLeagueIndex(string topsKey)
	{
		string key = topsKey + ".LeagueIndex";
		int league = data.GetValue(key, false);
		if (league == 0) {
			league = 10;
			SetTopsLeagueIndex(topsKey, league);
		}
		return league;
	}

	public static int GetVideoCounter(string counterKey)
	{
		// An empty key always gives 0, and nothing is stored.
		if (string.IsNullOrEmpty(counterKey)) return 0;
		string key = "Video.Counter.Key" + counterKey;
		int counter = data.GetValue(key, false);
		return counter;
	}

	/// <summary>
	/// Adds one to the counter for this key and stamps today's short date. The key is appended
	/// directly after "Key" with no separator.
	/// </summary>
	public static void SetVideoToday(string counterKey)
	{
		if (string.IsNullOrEmpty(counterKey)) return;
		int count = 1;
		Data data = UserData.data;

		string key = "Video.Counter.Key" + counterKey;
		int val;
		val = data.GetValue(key);
		val += count;
		data.SetValue(key, val);

		key = "Video.Today.Key" + counterKey;
		data.SetValueString(key, DateTime.Today.ToString("d"));


		SetDirty();
	}

	/// <summary>
	/// True only when the stamp written by SetVideoToday equals today's short date string.
	/// </summary>
	public static bool WasVideoToday(string counterKey)
	{
		if (string.IsNullOrEmpty(counterKey)) return false;
		Data data = UserData.data;

		string key = "Video.Today.Key" + counterKey;
		if (data.GetValueString(key) == DateTime.Today.ToString("d"))
			return true;
		return false;
	}

	/// <summary>
	/// True only when the last new-friends date is exactly the given number of days before today.
	/// For example, with days 2 a stamp from yesterday returns false.
	/// </summary>
	public static bool WasNewFriendsDaysAgo(int days)
	{
		Data data = UserData.data;

		string key = "Friends.New.LastDate";
		string val = data.GetValueString(key);

		if (DateTime.Today.AddDays(-days).ToString("d") == val)
			return true;
		return false;
	}

	
	public static int GetFriendsCount()
	{
		Data data = UserData.data;
		
		string key = "Friends.Count";
		return data.GetValue(key, false);
	}

	/// <summary>
	/// Adds count to the running friend total, then records today as the last date new friends were
	/// registered. Both feed GetFriendsCount and WasNewFriendsDaysAgo.
	/// </summary>
	public static void RegisterFriends(int count)
	{
		Data data = UserData.data;
		
		string key = "Friends.Count";
		int val;
		val = data.GetValue(key);
		val += count;
		data.SetValue(key, val);

		key = "Friends.New.LastDate";
		data.SetValueString(key, DateTime.Today.ToString("d"));
		
		SetDirty();
	}


	/// <summary>
	/// The flag is written as 1 by AddSocialCounter for invite-type shares and is never cleared in
	/// this class.
	/// </summary>
	public static bool WasAnyInvite()
	{
		Data data = UserData.data;
		string key = "Social.Invite";
		return data.GetValue(key, false) == 1;
	}

	/// <summary>
	/// Like WasNewFriendsDaysAgo, this matches only the exact date that many days back, using the
	/// date AddSocialCounter stamps for invites.
	/// </summary>
	public static bool WasAnyInviteDaysAgo(int days)
	{
		Data data = UserData.data;
		
		string key = "Social.Invite.LastDate";
		string val = data.GetValueString(key);
		
		if (DateTime.Today.AddDays(-days).ToString("d") == val)
			return true;
		return false;
	}

	public static bool WasSocialToday(string sharesCounterKey)
	{
		if (string.IsNullOrEmpty(sharesCounterKey)) return false;
		Data data = UserData.data;
		
		string key = "Social.Today.Key" + sharesCounterKey;
		if (data.GetValueString(key) == DateTime.Today.ToString("d"))
			return true;
		return false;
	}

	/// <summary>
	/// Per-service version of WasSocialToday. The service type name is lowercased in the key,
	/// matching what AddSocialCounter writes.
	/// </summary>
	public static bool WasSocialToday(ME.SocialService.Type type, string sharesCounterKey)
	{
		if (string.IsNullOrEmpty(sharesCounterKey)) return false;
		Data data = UserData.data;
		
		string key = "Social.Today." + type.ToString().ToLower() + ".Key" + sharesCounterKey;
		if (data.GetValueString(key) == DateTime.Today.ToString("d"))
			return true;
		return false;
	}

	/// <summary>
	/// Reads the per-service counter that AddSocialCounter increments. An empty key gives 0.
	/// </summary>
	public static int GetSocialCounter(ME.SocialService.Type type, string sharesCounterKey)
	{
		if (string.IsNullOrEmpty(sharesCounterKey)) return 0;
		
		string key = "Social.Counter." + type.ToString().ToLower() + ".Key" + sharesCounterKey;
		int counter = data.GetValue(key, false);
		return counter;
	}

	/// <summary>
	/// Does nothing for an empty key or a non-positive count. Otherwise it raises the per-service
	/// counter and stamps today on both the per-service key and the general key. When sType is
	/// Invite, it also sets the global invite flag and its last date, which WasAnyInvite and
	/// WasAnyInviteDaysAgo read.
	/// </summary>
	public static void AddSocialCounter(ME.SocialService.Type type, string sharesCounterKey, int count = 1, SocialChooserWindowEvent.Info.Type sType = SocialChooserWindowEvent.Info.Type.Invite)
	{
		if (string.IsNullOrEmpty(sharesCounterKey)) return;
		if (count <= 0) return;
		Data data = UserData.data;

		string key;
		int val;
		key = "Social.Counter." + type.ToString().ToLower() + ".Key" + sharesCounterKey;
		val = data.GetValue(key);
		val += count;
		data.SetValue(key, val);

		if (sType == SocialChooserWindowEvent.Info.Type.Invite) {
			key = "Social.Invite";
			data.SetValue(key, 1, false);
			
			key = "Social.Invite.LastDate";
			data.SetValueString(key, DateTime.Today.ToString("d"));
		}

		key = "Social.Today." + type.ToString().ToLower() + ".Key" + sharesCounterKey;
		data.SetValueString(key, DateTime.Today.ToString("d"));

		key = "Social.Today.Key" + sharesCounterKey;
		data.SetValueString(key, DateTime.Today.ToString("d"));

		SetDirty();
	}

	public static void SetCheater(bool state)
	{
		string key = "UserCheater";
		data.SetValue(key, state ? 1 : 0);
		
		SetDirty();
	}

	/// <summary>
	/// Any purchase recorded by Shop clears the cheater status no matter what the stored flag says.
	/// </summary>
	public static bool IsCheater()
	{
		bool isAnyPurchase = Shop.IsAnyPurchase();
		if (isAnyPurchase) return false;

		string key = "UserCheater";
		return data.GetValue(key, false) == 1;
	}

	public static bool IsShareItemConditionUsed(int id)
	{
		string key = "ItemShare.Condition." + id.ToString() + ".Used";
		return data.GetValue(key, false) == 1;
	}

	public static void SetShareItemConditionUsed(int id)
	{
		string key = "ItemShare.Condition." + id.ToString() + ".Used";
		data.SetValue(key, 1);
		SetDirty();
	}

	public static void ItemShareTurnOff()
	{
		string key = "ItemShare.Enabled";
		data.SetValue(key, 0);
		SetDirty();
	}

	public static void ItemShareTurnOn()
	{
		string key = "ItemShare.Enabled";
		data.SetValue(key, 1);
		SetDirty();
	}

	public static bool IsItemShareEnabled()
	{
		string key = "ItemShare.Enabled";
		return data.GetValue(key, false) == 1;
	}

	/// <summary>
	/// Answers are stored as 1 for yes and 2 for no, so zero still means unanswered. Item sharing
	/// is switched off first, so after any answer IsItemShareAnswered reports true for every item.
	/// </summary>
	public static void SetItemShareAnswer(string item, int id, bool state)
	{
		ItemShareTurnOff();
		string key = "ItemShare.Answered." + item + "." + id.ToString();
		data.SetValue(key, state ? 1 : 2);
		SetDirty();
	}

	/// <summary>
	/// When sharing is disabled, everything counts as answered. Otherwise either stored answer, 1
	/// or 2, counts.
	/// </summary>
	public static bool IsItemShareAnswered(string item, int id)
	{
		if (!IsItemShareEnabled()) return true;
		string key = "ItemShare.Answered." + item + "." + id.ToString();
		return data.GetValue(key, false) > 0;
	}

	
	public static void SetInviteFriendsAwardGot(int indexInStack)
	{
		string key = "InviteFriends.CurrentStack." + indexInStack.ToString();
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}
	
	public static bool IsInviteFriendsAwardGot(int indexInStack)
	{
		string key = "InviteFriends.CurrentStack." + indexInStack.ToString();
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}
	
	/// <summary>
	/// Resets award flags 0 through length-1 to zero and calls SetDirty once at the end, not once
	/// per slot.
	/// </summary>
	public static void ClearInviteFriendsAwards(int length)
	{
		for (int i = 0; i < length; i++) {
			string key = "InviteFriends.CurrentStack." + i.ToString();
			data.SetValue(key, 0);
		}
		SetDirty();
	}

	public static int GetInviteFriendsStackIndex()
	{
		string key = "InviteFriends.Stack.Index";
		Data data = UserData.data;
		// Uses GetValue with its default changedOnZero true, so the first read of an unset index
		// stores 0 and marks that key dirty.
		return data.GetValue(key);
	}

	public static void SetInviteFriendsStackIndex(int index)
	{
		string key = "InviteFriends.Stack.Index";
		Data data = UserData.data;
		data.SetValue(key, index);
		SetDirty();
	}

	
	/// <summary>
	/// Writes the ".shown" flag for this map and complexity level; IsLeagueNew returns true once it
	/// is set.
	/// </summary>
	public static void SetLeagueNew(int mapId, int complexityLevel)
	{
		string key = "Maps.Leagues." + mapId.ToString() + "." + complexityLevel.ToString() + ".shown";
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}
	
	public static bool IsLeagueNew(int mapId, int complexityLevel)
	{
		string key = "Maps.Leagues." + mapId.ToString() + "." + complexityLevel.ToString() + ".shown";
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}

	public static void SetRateUsState(bool state)
	{
		string key = "RateUs.Rated";
		data.SetValue(key, state ? 1 : 0);
		SetDirty();
	}

	public static bool GetRateUsState()
	{
		string key = "RateUs.Rated";
		return data.GetValue(key, false) == 1;
	}

	public static bool IsGameVoiceShown(int id)
	{
		string key = "GameVoice.dialog." + id.ToString() + ".state";
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}
	
	public static void SetGameVoiceShown(int id)
	{
		string key = "GameVoice.dialog." + id.ToString() + ".state";
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}


	public static bool IsDialogShown(int id)
	{
		string key = "Dialogs.dialog." + id.ToString() + ".state";
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}
	
	public static void SetDialogShown(int id)
	{
		string key = "Dialogs.dialog." + id.ToString() + ".state";
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}


	/// <summary>
	/// Read-modify-write on the stored counter. Each Set call also calls SetDirty.
	/// </summary>
	public static void AddDefeatCounter(int count = 1)
	{
		SetDefeatCounter(GetDefeatCounter() + count);
	}
	
	public static void AddVictoryCounter(int count = 1)
	{
		SetVictoryCounter(GetVictoryCounter() + count);
	}

	public static int GetDefeatCounter()
	{
		Data data = UserData.data;
		return data.GetValue("Statistic.DefeatCounter");
	}
	
	public static int GetVictoryCounter()
	{
		Data data = UserData.data;
		return data.GetValue("Statistic.VictoryCounter");
	}

	public static void SetDefeatCounter(int count)
	{
		Data data = UserData.data;
		data.SetValue("Statistic.DefeatCounter", count);
		SetDirty();
	}
	
	public static void SetVictoryCounter(int count)
	{
		Data data = UserData.data;
		data.SetValue("Statistic.VictoryCounter", count);
		SetDirty();
	}

	/// <summary>
	/// The value is always written. The event and SetDirty only follow a real change, compared
	/// against the state read before the write.
	/// </summary>
	public static void SetVIPStatus(bool state)
	{
		bool prevStatus = IsVIPStatus();
		Data data = UserData.data;
		data.SetValue("VIP.Status", state ? 1 : 0);

		bool isChanged = false;
		if (prevStatus != state) {
			isChanged = true;
		}

		if (isChanged && onVIPStatusChanged != null) {
			onVIPStatusChanged(state);
		}

		if (isChanged) {
			SetDirty();
		}
	}
	
	public static bool IsVIPStatus()
	{
		Data data = UserData.data;
		return data.GetValue("VIP.Status", false) == 1;
	}


	/// <summary>
	/// The enum name is lowercased in the key, so renaming an enum member changes which stored
	/// value is read.
	/// </summary>
	public static void SetProfileStatistic(ProfileStatisticInfo.Key key, int value)
	{
		string keyStr = "ProfileStatistic." + key.ToString().ToLower() + ".Value";
		Data data = UserData.data;
		data.SetValue(keyStr, value);
		SetDirty();
	}

	public static int GetProfileStatistic(ProfileStatisticInfo.Key key)
	{
		string keyStr = "ProfileStatistic." + key.ToString().ToLower() + ".Value";
		Data data = UserData.data;
		return data.GetValue(keyStr);
	}

	public static void SetTutorialCompleted(int id)
	{
		string key = "Tutorial.ActionGroup." + id.ToString() + ".Completed";
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}

	public static bool IsTutorialCompleted(int id)
	{
		string key = "Tutorial.ActionGroup." + id.ToString() + ".Completed";
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}

	public static bool IsAnyPurchase()
	{
		Data data = UserData.data;
		return data.GetValue("Shop.anyPurchase", false) == 1;
	}

	/// <summary>
	/// Increments the purchase count for this id and in-app pair and sets the global any-purchase
	/// flag. It raises onInAppPurchased before calling SetDirty.
	/// </summary>
	public static void RegisterInApp(int id, string inApp)
	{
		string key = "Shop." + id.ToString() + "." + inApp + ".count";
		Data data = UserData.data;
		int val = data.GetValue(key);
		val += 1;
		data.SetValue(key, val);
		data.SetValue("Shop.anyPurchase", 1);

		if (onInAppPurchased != null) {
			onInAppPurchased(id, inApp);
		}

		SetDirty();
	}

	public static bool IsInAppRegistered(int id, string inApp)
	{
		string key = "Shop." + id.ToString() + "." + inApp + ".count";
		Data data = UserData.data;
		// Any count above zero means the pair was bought at least once. Reading an unset pair
		// stores 0 and marks it dirty, because GetValue is called with its defaults.
		return data.GetValue(key) > 0;
	}

	public static bool IsMissionTaskCompleted(int id, int index)
	{
		string key = "Missions." + id.ToString() + ".Task" + index.ToString() + ".completed";
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}

	public static void SetMissionTaskCompleted(int id, int index)
	{
		string key = "Missions." + id.ToString() + ".Task" + index.ToString() + ".completed";
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}
	
	public static int GetMissionScore(int id)
	{
		string key = "Missions." + id.ToString() + ".points";
		Data data = UserData.data;
		return data.GetValue(key);
	}
	
	public static void SetMissionScore(int id, int points)
	{
		string key = "Missions." + id.ToString() + ".points";
		Data data = UserData.data;
		data.SetValue(key, points);
		SetDirty();
	}

	/// <summary>
	/// The flag is written both to the store and to the ME.Utilities key cache, which
	/// IsMissionCompleted checks first.
	/// </summary>
	public static void SetMissionCompleted(int id, int stars)
	{
		string key = "Missions." + id.ToString() + "." + stars.ToString() + ".completed";
		Data data = UserData.data;
		data.SetValue(key, 1);
		ME.Utilities.CacheKeyValue(key, 1);
		SetDirty();
	}

	public static bool IsMissionCompleted(int id, int stars)
	{
		string key = "Missions." + id.ToString() + "." + stars.ToString() + ".completed";
		int keyVal = 0;
		// A hit in the key cache decides the result, and the store is consulted only when
		// CacheKeyValue returns false.
		if (ME.Utilities.CacheKeyValue(key, out keyVal)) {
			return keyVal == 1;
		}
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}
	
	public static void SetAchievementAwardCollected(AchievementsInfo.Key key, int index)
	{
		string keyStr = "Achievements." + key.ToString() + ".collected." + index.ToString();
		Data data = UserData.data;
		data.SetValue(keyStr, 1);
		SetDirty();
	}
	
	public static bool IsAchievementAwardCollected(AchievementsInfo.Key key, int index)
	{
		string keyStr = "Achievements." + key.ToString() + ".collected." + index.ToString();
		Data data = UserData.data;
		return data.GetValue(keyStr, false) == 1;
	}

	public static void SetAchievementProgress(AchievementsInfo.Key key, int index, int progress)
	{
		string keyStr = "Achievements." + key.ToString() + ".progress." + index.ToString();
		Data data = UserData.data;
		data.SetValue(keyStr, progress);
		SetDirty();
	}

	public static int GetAchievementProgress(AchievementsInfo.Key key, int index)
	{
		string keyStr = "Achievements." + key.ToString() + ".progress." + index.ToString();
		Data data = UserData.data;
		return data.GetValue(keyStr);
	}

	public static int GetAchievementIndex(AchievementsInfo.Key key)
	{
		string keyStr = "Achievements." + key.ToString() + ".index";
		Data data = UserData.data;
		return data.GetValue(keyStr, false);
	}
	
	public static void SetAchievementIndex(AchievementsInfo.Key key, int index)
	{
		string keyStr = "Achievements." + key.ToString() + ".index";
		Data data = UserData.data;
		data.SetValue(keyStr, index);
		SetDirty();
	}

	public static void SetAchievementCompleted(AchievementsInfo.Key key)
	{
		string keyStr = "Achievements." + key.ToString() + ".completed";
		Data data = UserData.data;
		data.SetValue(keyStr, 1);
		SetDirty();
	}
	
	public static bool IsAchievementCompleted(AchievementsInfo.Key key)
	{
		string keyStr = "Achievements." + key.ToString() + ".completed";
		Data data = UserData.data;
		return data.GetValue(keyStr, false) == 1;
	}

	/// <summary>
	/// Hands the value to the achievement item from Achievements, which decides how to apply it.
	/// </summary>
	public static void SubmitAchievementProgress(AchievementsInfo.Key key, int value)
	{
		AchievementsInfo.Item info = Achievements.GetItem(key);
		info.SubmitProgress(value);
	}


	/// <summary>
	/// Unlock flags are separate per race type, whose name is lowercased in the key.
	/// </summary>
	public static void SetMapUnlocked(RaceController.RaceType raceType, int id)
	{
		string key = "Maps.unlocked." + raceType.ToString().ToLower() + "." + id.ToString();
		Data data = UserData.data;
		data.SetValue(key, 1);
		SetDirty();
	}

	public static bool IsMapUnlocked(RaceController.RaceType raceType, int id)
	{
		string key = "Maps.unlocked." + raceType.ToString().ToLower() + "." + id.ToString();
		Data data = UserData.data;
		return data.GetValue(key, false) == 1;
	}
	
	public static bool IsInviteCodeUsed()
	{
		return false;
	}

	public static void UseInviteCode()
	{
	}

	/// <summary>
	/// Stored by SetInviteCode, which GetInviteCode_INTERNAL calls with the server reply. An empty
	/// result makes that coroutine ask the server.
	/// </summary>
	public static string GetInviteCode()
	{
		string key = "User.invite.code";
		Data data = UserData.data;
		return data.GetValueString(key);
	}

	public static void SetInviteCode(string code)
	{
		string key = "User.invite.code";
		Data data = UserData.data;
		data.SetValueString(key, code);
		SetDirty();
	}
	
	private static int GetCurrentAvatarIndex()
	{
		return data.GetValue("User.avatar.index");//, 0 - не задана
	}

	/// <summary>
	/// Steps the stored index back one and wraps below 1 to avatarsCount. For example, index 1, or
	/// an unset 0, becomes 25 with the default count. The new index is stored before the texture is
	/// loaded.
	/// </summary>
	public static Texture2D GetPreviousAvatar()
	{
		int avatarsCount = instance.avatarsCount;
		Data data = UserData.data;
		int newIndex = GetCurrentAvatarIndex();
		--newIndex;
		if (newIndex < 1) {
			newIndex = avatarsCount;
		}
		data.SetValue("User.avatar.index", newIndex);
		return GetAvatar(newIndex);
	}
	
	/// <summary>
	/// Steps forward and wraps past avatarsCount to 1. For example, 25 becomes 1, and an unset 0
	/// becomes 1.
	/// </summary>
	public static Texture2D GetNextAvatar()
	{
		int avatarsCount = instance.avatarsCount;
		Data data = UserData.data;
		int newIndex = GetCurrentAvatarIndex();
		++newIndex;
		if (newIndex > avatarsCount) {
			newIndex = 1;
		}
		data.SetValue("User.avatar.index", newIndex);
		return GetAvatar(newIndex);
	}

	public static Texture2D GetRandomAvatar()
	{
		int avatarsCount = instance.avatarsCount;
		// The integer Range excludes its maximum, so this picks 1 through avatarsCount inclusive.
		// That index is stored, and it also drives the large avatar lookup in
		// Data.userAvatarLarge.
		int newIndex = UnityEngine.Random.Range(1, avatarsCount + 1);
		Data data = UserData.data;
		data.SetValue("User.avatar.index", newIndex);
		return GetAvatar(newIndex);
	}

	/// <summary>
	/// The resource path is the folder followed by the bare index, for example the small folder
	/// plus "7". It is loaded through ME.Utilities' cache under the UserAvatar cache type.
	/// </summary>
	private static Texture2D GetAvatar(int index)
	{
		string folder = instance.avatarsFolder;
		return ME.Utilities.GetFromCache<Texture2D>(folder + index.ToString(), ME.Utilities.CacheType.UserAvatar);
	}
	
	private static Texture2D GetAvatarLarge(int index)
	{
		string folder = instance.avatarsLargeFolder;
		return ME.Utilities.GetFromCache<Texture2D>(folder + index.ToString(), ME.Utilities.CacheType.UserAvatar);
	}

	public static string GetUserId()
	{
		Data data = UserData.data;
		return data.GetValueString("UserData.userId");
	}

	public static void SetUserId(string userId)
	{
		Data data = UserData.data;
		data.SetValueString("UserData.userId", userId);
	}

	public static int GetStartCount()
	{
		Data data = UserData.data;
		// Incremented by Data.CheckForNewUser on every load, so it is zero only before the first
		// one.
		return data.GetValue("UserData.startCount");
	}

	public static bool IsFirstStart()
	{
		return isFirstStart;
	}
	
	
	public static bool IsOfferCompleted(int offerId)
	{
		string key = "Offer." + offerId.ToString() + ".flags.completed";
		return data.GetValue(key, false) == 1;
	}

	/// <summary>
	/// Flag first, then the event, then SetDirty, so listeners already see the offer as completed.
	/// </summary>
	public static void SetOfferCompleted(int offerId)
	{
		string key = "Offer." + offerId.ToString() + ".flags.completed";
		data.SetValue(key, 1);
		if (onOfferCompleted != null) {
			onOfferCompleted();
		}
		SetDirty();
	}

	public static bool IsCarBought(int carId)
	{
		return data.IsCarBought(carId);
	}

	public static bool IsNeonBought(int carId, int neonId)
	{
		string key = "Car." + carId.ToString() + ".neons." + neonId.ToString() + ".flags.bought";
		return data.GetValue(key, false) == 1;
	}

	public static bool IsVinylBought(int carId, int vinylId)
	{
		string key = "Car." + carId.ToString() + ".vinyls." + vinylId.ToString() + ".flags.bought";
		return data.GetValue(key, false) == 1;
	}
	
	public static bool IsColorBought(int carId, int colorId)
	{
		string key = "Car." + carId.ToString() + ".colors." + colorId.ToString() + ".flags.bought";
		return data.GetValue(key, false) == 1;
	}

	public static bool IsWheelBought(int carId, int wheelId)
	{
		string key = "Car." + carId.ToString() + ".wheels." + wheelId.ToString() + ".flags.bought";
		return data.GetValue(key, false) == 1;
	}

	/// <summary>
	/// Compares against the stored ".current" id. An unset selection reads as 0, so id 0 counts as
	/// selected for a car with nothing stored.
	/// </summary>
	public static bool IsNeonSelected(int carId, int neonId)
	{
		string key = "Car." + carId.ToString() + ".neons.current";
		return data.GetValue(key) == neonId;
	}
	
	public static bool IsVinylSelected(int carId, int vinylId)
	{
		string key = "Car." + carId.ToString() + ".vinyls.current";
		return data.GetValue(key) == vinylId;
	}
	
	public static bool IsColorSelected(int carId, int colorId)
	{
		string key = "Car." + carId.ToString() + ".colors.current";
		return data.GetValue(key) == colorId;
	}

	public static bool IsWheelSelected(int carId, int wheelId)
	{
		string key = "Car." + carId.ToString() + ".wheels.current";
		return data.GetValue(key) == wheelId;
	}

	public static int GetNeonSelected(int carId)
	{
		string key = "Car." + carId.ToString() + ".neons.current";
		return data.GetValue(key);
	}

	public static int GetVinylSelected(int carId)
	{
		string key = "Car." + carId.ToString() + ".vinyls.current";
		return data.GetValue(key);
	}

	public static int GetColorSelected(int carId)
	{
		string key = "Car." + carId.ToString() + ".colors.current";
		return data.GetValue(key);
	}

	public static int GetWheelSelected(int carId)
	{
		string key = "Car." + carId.ToString() + ".wheels.current";
		return data.GetValue(key);
	}

	public static void SetNeonSelected(int carId, int neonId)
	{
		string key = "Car." + carId.ToString() + ".neons.current";
		data.SetValue(key, neonId);
		SetDirty();
	}
	
	public static void SetVinylSelected(int carId, int vinylId)
	{
		string key = "Car." + carId.ToString() + ".vinyls.current";
		data.SetValue(key, vinylId);
		SetDirty();
	}
	
	public static void SetColorSelected(int carId, int colorId)
	{
		string key = "Car." + carId.ToString() + ".colors.current";
		data.SetValue(key, colorId);
		SetDirty();
	}
	
	public static void SetWheelSelected(int carId, int wheelId)
	{
		string key = "Car." + carId.ToString() + ".wheels.current";
		data.SetValue(key, wheelId);
		SetDirty();
	}

	/// <summary>
	/// Listeners hear about a real change, or about any call made with forcedEvent. SetDirty runs
	/// only on a real change.
	/// </summary>
	public static void SetCarSelected(int carId, bool forcedEvent = false)
	{
		int prev = data.currentCar;
		data.currentCar = carId;
		bool changed = carId != prev;
		if (changed || forcedEvent) {
			if (onCarChanged != null) {
				onCarChanged(carId);
			}
		}
		if (changed) {
			SetDirty();
		}
	}

	/// <summary>
	/// Reaching the car's needLevel unlocks it without any flag. Below that level only an explicit
	/// UnlockCar flag counts.
	/// </summary>
	public static bool IsCarUnlocked(int carId)
	{
		CarsInfo.Item car = Cars.GetCar(carId);
		int needLevel = car.needLevel;
		if (GetLevel() >= needLevel) return true;
		string key = "Car." + carId.ToString() + ".flags.unlocked";
		return data.GetValue(key, false) == 1;
	}

	public static void UnlockCar(int carId)
	{
		string key = "Car." + carId.ToString() + ".flags.unlocked";
		data.SetValue(key, 1);

		if (onCarUnlocked != null) {
			onCarUnlocked(carId);
		}

		SetDirty();
	}

	/// <summary>
	/// Marks the car bought and raises onCarPurchased. When the car has a positive bonusFuelMax, it
	/// also re-sends the fuel pair with Fuel.GetFuelMax() so fuel displays can refresh.
	/// </summary>
	public static void PurchaseCar(int carId)
	{
		string key = "Car." + carId.ToString() + ".flags.bought";
		data.SetValue(key, 1);

		if (onCarPurchased != null) {
			onCarPurchased(carId);
		}

		CarsInfo.Item car = Cars.GetCar(carId);
		if (car != null && car.bonusFuelMax > 0 && onFuelChanged != null) {
			onFuelChanged(GetFuel(), Fuel.GetFuelMax());
		}

		SetDirty();
	}
	
	public static void PurchaseNeon(int carId, int neonId)
	{
		string key = "Car." + carId.ToString() + ".neons." + neonId.ToString() + ".flags.bought";
		data.SetValue(key, 1);
		
		if (onNeonPurchased != null) {
			onNeonPurchased(carId, neonId);
		}

		SetDirty();
	}
	
	public static void PurchaseVinyl(int carId, int vinylId)
	{
		string key = "Car." + carId.ToString() + ".vinyls." + vinylId.ToString() + ".flags.bought";
		data.SetValue(key, 1);
		
		if (onVinylPurchased != null) {
			onVinylPurchased(carId, vinylId);
		}

		SetDirty();
	}

	public static void PurchaseColor(int carId, int colorId)
	{
		string key = "Car." + carId.ToString() + ".colors." + colorId.ToString() + ".flags.bought";
		data.SetValue(key, 1);
		
		if (onColorPurchased != null) {
			onColorPurchased(carId, colorId);
		}

		SetDirty();
	}

	public static void PurchaseWheel(int carId, int wheelId)
	{
		string key = "Car." + carId.ToString() + ".wheels." + wheelId.ToString() + ".flags.bought";
		data.SetValue(key, 1);
		
		if (onDiskPurchased != null) {
			onDiskPurchased(carId, wheelId);
		}
		
		SetDirty();
	}
	
	public static int GetCurrentCar() {
		return data.currentCar;
	}

	/// <summary>
	/// Both currencies must cover their part. For example, 500 cash and 3 gold cannot pay a cost of
	/// 400 cash and 5 gold.
	/// </summary>
	public static bool CanSpend(Cost cost)
	{
		int has = GetCash();
		int ned = cost.cashValue;
		if (has < ned) {
			return false;
		}
		has = GetGold();
		ned = cost.goldValue;
		if (has < ned) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Nothing is taken unless both balances suffice. Cash is subtracted before gold, and each Sub
	/// call raises its own events and sound only when its amount is non-zero.
	/// </summary>
	public static bool Spend(Cost cost)
	{
		if (CanSpend(cost)) {
			SubCash(cost.cashValue);
			SubGold(cost.goldValue);
			return true;
		}
		return false;
	}

	public static string GetUserName() {
		return data.userName;
	}

	public static Texture2D GetUserAvatar() {
		return data.userAvatar;
	}

	public static Texture2D GetUserAvatarLarge()
	{
		return data.userAvatarLarge;
	}

	/// <summary>
	/// Returns experience gained inside the current level: total experience minus the sum of maxima
	/// of all lower levels. For example, at level 3 with 500 total, the lower levels sum to 45 plus
	/// 95, which is 140, leaving 360.
	/// </summary>
	public static int GetCurrentLevelExperience()
	{
		int exp = data.experience;
		int expCurve = data.GetLevelExperiencePrevSummMax(GetLevel());
		
		return exp - expCurve;
	}

	public static int GetCurrentLevelMaxExperience()
	{
		return data.GetLevelExperienceMax(GetLevel());
	}

	public static void RefillFuel()
	{
		SetFuel(Fuel.GetFuelMax());
	}

	public static long GetFuelRespawnTime() {
		return data.nextFuelSpawnTime;
	}

	/// <summary>
	/// Passed through Data.nextFuelSpawnTime, which keeps every value in memory but persists only
	/// larger jumps.
	/// </summary>
	public static void SetFuelRespawnTime(long time) {
		data.nextFuelSpawnTime = time;
	}
	/// <summary>
	/// A stored maximum below 10 is raised to 10 and written back on read.
	/// </summary>
	public static int GetFuelMax() {
		int fuelMax = data.fuelMax;
		if (fuelMax < 10) {
			fuelMax = data.fuelMax = 10;
		}
		return fuelMax;
	}
	public static int GetFuel()
	{
		return data.fuel;
	}
	/// <summary>
	/// Negative amounts become zero. The new maximum is based on Fuel.GetFuelMax(), not on this
	/// class's GetFuelMax.
	/// </summary>
	public static void AddFuelMax(int value) {
		if (value < 0) {
			value = 0;
		}
		SetFuelMax(Fuel.GetFuelMax() + value);
	}
	public static void AddFuel(int value)
	{
		if (value < 0) {
			value = 0;
		}
		SetFuel(GetFuel() + value);
	}
	/// <summary>
	/// The subtract event reports the requested amount whenever it is positive, even if fuel was
	/// already 0 and clamping left it unchanged.
	/// </summary>
	public static void SubFuel(int value)
	{
		if (value < 0) {
			value = 0;
		}
		SetFuel(GetFuel() - value);

		if (value > 0 && onFuelSubtract != null) {
			onFuelSubtract(value);
		}
	}
	/// <summary>
	/// Clamps into 0 to Fuel.GetFuelMax(). For example, with a max of 10, 8 fuel plus 5 stores 10.
	/// The event and SetDirty only follow an actual change.
	/// </summary>
	private static void SetFuel(int value)
	{
		int prev = data.fuel;
		data.fuel = Mathf.Clamp(value, 0, Fuel.GetFuelMax());
		bool changed = data.fuel != prev;

		if (changed && onFuelChanged != null) {
			onFuelChanged(GetFuel(), Fuel.GetFuelMax());
		}

		if (changed) {
			SetDirty();
		}
	}
	public static void SetFuelMax(int value)
	{
		if (value < 0) {
			value = 0;
		}
		int prev = data.fuelMax;
		data.fuelMax = value;
		bool changed = data.fuelMax != prev;
		
		if (changed && onFuelChanged != null) {
			onFuelChanged(GetFuel(), Fuel.GetFuelMax());
		}

		if (changed) {
			SetDirty();
		}
	}
	public static int GetLevel()
	{
		return data.level;
	}
	public static int GetCash()
	{
		return data.cash;
	}
	public static int GetGold()
	{
		return data.gold;
	}
	/// <summary>
	/// Negative gains become zero. Assigning through the experience property runs its level-up loop
	/// and level-up window before onExperienceChanged fires.
	/// </summary>
	public static void AddExperience(int value)
	{
		if (value < 0) {
			value = 0;
		}
		data.experience += value;

		bool changed = value > 0;
		if (changed && onExperienceChanged != null) {
			onExperienceChanged(data.experience);
		}
		
		if (changed) {
			SetDirty();
		}
	}
	public static void SetUserName(string username)
	{
		string prev = data.userName;
		data.userName = username;
		bool changed = data.userName != prev;
		if (changed && onUserNameChanged != null) {
			onUserNameChanged(data.userName);
		}
		if (changed) {
			SetDirty();
		}
	}
	
	/// <summary>
	/// Decodes both images into new textures, since LoadImage replaces the 1 by 1 placeholder size,
	/// and stores them. This overload always treats the avatar as changed.
	/// </summary>
	public static void SetUserAvatar(byte[] small, byte[] large)
	{
		Texture2D prevAvatarSmall = new Texture2D(1, 1);
		prevAvatarSmall.LoadImage(small);
		
		Texture2D prevAvatarLarge = new Texture2D(1, 1);
		prevAvatarLarge.LoadImage(large);
		
		data.userAvatar = prevAvatarSmall;
		data.userAvatarLarge = prevAvatarLarge;
		bool changed = true;
		if (changed && onUserAvatarChanged != null) {
			onUserAvatarChanged(data.userAvatar);
		}
		if (changed) {
			SetDirty();
		}
	}

	/// <summary>
	/// The large avatar is not derived from the given texture. It is reloaded from the large-avatar
	/// folder using the stored avatar index.
	/// </summary>
	public static void SetUserAvatar(Texture2D avatar)
	{
		Texture2D prev = data.userAvatar;
		data.userAvatar = avatar;
		data.userAvatarLarge = GetAvatarLarge(GetCurrentAvatarIndex());
		bool changed = data.userAvatar != prev;
		if (changed && onUserAvatarChanged != null) {
			onUserAvatarChanged(data.userAvatar);
		}
		if (changed) {
			SetDirty();
		}
	}
	
	/// <summary>
	/// Grants both currencies through AddCash and AddGold, so events and sounds fire only for
	/// non-zero parts, then resets VideoService.lastVideoType.
	/// </summary>
	public static void AddAward(Cost award)
	{
		AddCash(award.cashValue);
		AddGold(award.goldValue);
		
		VideoService.lastVideoType = VideoService.Type.None;
	}

	/// <summary>
	/// Negative amounts become zero, so a zero or negative call changes nothing and raises no event
	/// or sound.
	/// </summary>
	public static void AddCash(int value)
	{
		if (value < 0) {
			value = 0;
		}
		int prev = data.cash;
		data.cash += value;
		bool changed = data.cash != prev;

		if (changed && onCashAdd != null) {
			onCashAdd(value);
		}

		if (changed && onCashChanged != null) {
			onCashChanged(data.cash);
		}

		if (changed) {
			SoundsManager.PlayMenuCashGot();
			SetDirty();
		}
	}
	
	/// <summary>
	/// Only Spend checks the balance first; this method subtracts whatever non-negative amount it
	/// is given.
	/// </summary>
	public static void SubCash(int value)
	{
		if (value < 0) {
			value = 0;
		}
		int prev = data.cash;
		data.cash -= value;
		bool changed = data.cash != prev;

		if (changed && onCashSubtract != null) {
			onCashSubtract(value);
		}

		if (changed && onCashChanged != null) {
			onCashChanged(data.cash);
		}
		
		if (changed) {
			SoundsManager.PlayMenuCashSpent();
			SetDirty();
		}
	}

	public static void AddGold(int value)
	{
		if (value < 0) {
			value = 0;
		}
		int prev = data.gold;
		data.gold += value;
		bool changed = data.gold != prev;

		if (changed && onGoldAdd != null) {
			onGoldAdd(value);
		}
		
		if (changed && onGoldChanged != null) {
			onGoldChanged(data.gold);
		}

		if (changed) {
			SoundsManager.PlayMenuGoldGot();
			SetDirty();
		}
	}
	
	public static void SubGold(int value)
	{
		if (value < 0) {
			value = 0;
		}
		int prev = data.gold;
		data.gold -= value;
		bool changed = data.gold != prev;

		if (changed && onGoldSubtract != null) {
			onGoldSubtract(value);
		}

		if (changed && onGoldChanged != null) {
			onGoldChanged(data.gold);
		}

		if (changed) {
			SoundsManager.PlayMenuGoldSpent();
			SetDirty();
		}
	}

	

	
	/// <summary>
	/// Does nothing while NSController.instance is null. Otherwise it calls StartBlock and EndBlock
	/// back to back on it.
	/// </summary>
	private static void SetDirty()
	{
		if (NSController.instance == null) return;
		NSController.instance.StartBlock();
		NSController.instance.EndBlock();
	}
	
	/// <summary>
	/// Store for one player, keyed by id plus "." plus the dotted key. Int values are kept offset
	/// by a per-key random salt, and every change is also written through CheatToolkit under the
	/// prefixed key. Dirty tracking and backups come from PartialSerialization through
	/// SetDirtyIntKey, SetDirtyStringKey and the backup calls.
	/// </summary>
	[System.Serializable()]
	public class Data : PartialSerialization
	{
		private string id;

		/// <summary>
		/// A cached value of 0 means not loaded, so the getter parses the stored string, treating
		/// empty as "0". The setter always updates the cache but persists only when the value
		/// exceeds the last persisted value by more than 30. For example, after saving 1000,
		/// setting 1020 stays in memory while 1031 is written.
		/// </summary>
		public long nextFuelSpawnTime
		{
			get {
				if (nextFuelSpawnTimeCache == 0) {
					string str = GetValueString("UserData.fuelRespawnTime");
					if (string.IsNullOrEmpty(str)) {
						str = "0";
					}
					nextFuelSpawnTimeCache = long.Parse(str);
				}
				return nextFuelSpawnTimeCache;
			}
			set {
				if (value > nextFuelSpawnTimeCacheSave + 30) {
					SetValueString("UserData.fuelRespawnTime", value.ToString());
					nextFuelSpawnTimeCacheSave = value;
				}
				nextFuelSpawnTimeCache = value;
			}
		}
		private long nextFuelSpawnTimeCache;
		private long nextFuelSpawnTimeCacheSave;

		/// <summary>
		/// Stored as Base64 of Strings.GetBytes. The default "Player" is not valid Base64, so
		/// decoding it throws. The catch then writes it back encoded and returns the plain text,
		/// and later reads decode normally.
		/// </summary>
		public string userName {
			get {
				string s = GetValueString("UserData.user.name");
				if (string.IsNullOrEmpty(s)) {
					s = "Player";
				}
				try {
					s = Strings.GetString(Convert.FromBase64String(s));
				}
				catch (System.Exception) {
					userName = s;
				}
				return s;
			}
			set {
				SetValueString("UserData.user.name", Convert.ToBase64String(Strings.GetBytes(value)));
			}
		}
		/// <summary>
		/// With nothing stored, a random avatar is picked, which also stores its index, and saved
		/// as PNG Base64. Otherwise the PNG is decoded into a new texture on every read.
		/// </summary>
		public Texture2D userAvatar {
			get {
				Texture2D avatar = null;
				string s = GetValueString("UserData.user.avatar");
				if (string.IsNullOrEmpty(s)) {
					avatar = userAvatar = UserData.GetRandomAvatar();
				}
				else {
					avatar = new Texture2D(1, 1);
					avatar.LoadImage(Convert.FromBase64String(s));
				}
				return avatar;
			}
			set {
				if (value != null) {
					SetValueString("UserData.user.avatar", Convert.ToBase64String(value.EncodeToPNG()));
				}
			}
		}
		/// <summary>
		/// With nothing stored, the large image is loaded by the current avatar index and saved
		/// only if that load returned a texture.
		/// </summary>
		public Texture2D userAvatarLarge {
			get {
				Texture2D avatar = null;
				string s = GetValueString("UserData.user.avatarLarge");
				if (string.IsNullOrEmpty(s)) {
					int currentAvatarIndex = GetCurrentAvatarIndex();
					avatar = UserData.GetAvatarLarge(currentAvatarIndex);
					if (avatar != null) {
						userAvatarLarge = avatar;
					}
				}
				else {
					avatar = new Texture2D(1, 1);
					avatar.LoadImage(Convert.FromBase64String(s));
				}
				return avatar;
			}
			set {
				if (value != null) {
					SetValueString("UserData.user.avatarLarge", Convert.ToBase64String(value.EncodeToPNG()));
				}
			}
		}

		public int fuelMax {
			get {
				return GetValue("UserData.fuelMax");
			}
			set {
				SetValue("UserData.fuelMax", value);
			}
		}

		public int fuel
		{
			get {
				return GetValue("UserData.fuel");
			}
			set {
				SetValue("UserData.fuel", value);
			}
		}

		/// <summary>
		/// Storing experience re-runs level computation. The loop keeps adding levels while the
		/// experience inside the current level reaches that level's maximum. At a first start with
		/// level 0 and experience 0, level 0's maximum is 0, so the player moves to level 1 and
		/// stops there because 0 is below 45.
		/// </summary>
		public int experience
		{
			get {
				return GetValue("UserData.experience");
			}
			set {
				SetValue("UserData.experience", value);
				// Captured before the loop so the level-up handling below covers every level
				// gained by this single assignment.
				int prevLevel = this.level;
				while (UserData.GetCurrentLevelExperience() >= UserData.GetCurrentLevelMaxExperience()) {
					this.level += 1;
					if (onLevelChanged != null) {
						onLevelChanged(UserData.data.level, UserData.GetCurrentLevelExperience(), UserData.GetCurrentLevelMaxExperience());
					}
				}
				if (!UserData.IsFirstStart()) // last level up at first start was visible on main screen
				{
					if (level > prevLevel) {
						int from = prevLevel + 1;
						int to = level;
						// Collects cars not yet bought, plus campaign, free-ride and multiplayer
						// maps, for the span from the first new level up to the reached level.
						// Each one is registered as a new item with its icon and localized text.
						CarsInfo.Item[] cars = Cars.GetBetweenLevelsNotBought(from, to);
						MapItemInfo[] missions = Maps.GetMissionsBetweenLevels(from, to);
						MapItemInfo[] quickRides = Maps.GetFreeRideBetweenLevels(from, to);
						MapItemInfo[] mps = Maps.GetMultiplayerBetweenLevels(from, to);
						foreach (CarsInfo.Item car in cars) {
							NewItemsController.RegisterNewItem(
								new NewLevelWindowEvent.Info.NewItem() {
									icon = car.GetBrandIconTexture(),
									text = string.Format(Localization.Localize("NewItemUnlocked.Car"), car.fullCaption)
								}
							);
						}
						foreach (MapItemInfo mii in missions) {
							NewItemsController.RegisterNewItem(
								new NewLevelWindowEvent.Info.NewItem() {
									icon = mii.GetCampaignIcon(),
									text = string.Format(Localization.Localize("NewItemUnlocked.CampaignMap"), mii.GetTitle())
								}
							);
						}
						foreach (MapItemInfo mii in quickRides) {
							NewItemsController.RegisterNewItem(
								new NewLevelWindowEvent.Info.NewItem() {
									icon = mii.GetFreeRideIcon(),
									text = string.Format(Localization.Localize("NewItemUnlocked.FreeRideMap"), mii.GetTitle())
								}
							);
						}
						foreach (MapItemInfo mii in mps) {
							NewItemsController.RegisterNewItem(
								new NewLevelWindowEvent.Info.NewItem() {
									icon = mii.GetMultiplayerIcon(),
									text = string.Format(Localization.Localize("NewItemUnlocked.MultiplayerMap"), mii.GetTitle())
								}
							);
						}
						
						// newItems is left null here; the items reach the level-up flow through
						// NewItemsController instead.
						NewLevelWindowEvent.Info info = new NewLevelWindowEvent.Info() {
							newItems = null,
							level = level
						};
						WindowsExt.ShowLevelUp(info);
					}
				}
			}
		}
		public int level
		{
			get {
				return GetValue("UserData.level");
			}
			set {
				SetValue("UserData.level", value);
			}
		}
		public int cash
		{
			get {
				return GetValue("UserData.cash");
			}
			set {
				SetValue("UserData.cash", value);
			}
		}
		public int gold
		{
			get {
				return GetValue("UserData.gold");
			}
			set {
				SetValue("UserData.gold", value);
			}
		}


		/// <summary>
		/// Zero means the store has not been read yet. The getter falls back to the stored value
		/// until the setter fills this cache.
		/// </summary>
		private int _currentCar = 0;
		public int currentCar
		{
			get {
				return this._currentCar == 0 ? GetValue("UserData.currentCar") : this._currentCar;
			}
			set {
				SetValue("UserData.currentCar", value);
				this._currentCar = value;
			}
		}

		/// <summary>
		/// A start count of zero marks the first start. It then grants car 1, 3000 cash, 16 gold,
		/// and fuel max and fuel of 10, and resets level and experience, which lifts the player to
		/// level 1. The start count is increased on every call, first start or not.
		/// </summary>
		public void CheckForNewUser()
		{
			UserData.isFirstStart = UserData.GetStartCount() == 0;
			if (UserData.IsFirstStart()) {
				Cars.PurchaseCar(1, false, true);
				UserData.AddCash(3000);
				UserData.AddGold(16);
				UserData.SetFuelMax(10);
				UserData.SetFuel(10);
				level = 0;
				experience = 0;
			}
			SetValue("UserData.startCount", UserData.GetStartCount() + 1);
		}

		/// <summary>
		/// The id becomes the prefix of every stored key, so stores built with different ids never
		/// see each other's values.
		/// </summary>
		public Data(string id)
		{
			this.id = id;
			SetId(id);
		}

		public Dictionary<string, int> GetData() {
			return data;
		}

		public Dictionary<string, string> GetDataStrings() {
			return dataStrings;
		}

		/// <summary>
		/// Replaces everything local. It clears CheatToolkit, all three dictionaries and the
		/// backup, then loads the given keys with '#' turned back into '.'. Each value goes through
		/// SetValue or SetValueString with noSync false, so it is re-added as dirty and mirrored to
		/// CheatToolkit.
		/// </summary>
		public void ApplyData(Dictionary<string, int> iKeys, Dictionary<string, string> sKeys)
		{
			CheatToolkit.DeleteAll();
			dataStrings.Clear();
			data.Clear();
			dataSalt.Clear();
			ClearBackup();
			
			foreach (KeyValuePair<string, int> kv in iKeys) {
				SetValue(kv.Key.Replace("#", "."), kv.Value, true, false);
			}
			foreach (KeyValuePair<string, string> kv in sKeys) {
				SetValueString(kv.Key.Replace("#", "."), kv.Value, false);
			}
		}

		/// <summary>
		/// Builds a JSON-like text of only the dirty keys, with '.' turned into '#' and every value
		/// quoted. For example, only cash at 3000 yields {"intKeys": {"UserData#cash": "3000"},
		/// "strKeys": {} }. It returns an empty string when nothing is dirty. The dirty lists are
		/// taken before BackupKeys runs.
		/// </summary>
		public string Serialize()
		{
			List<string> iKeys = GetDirtyIntKeys();
			List<string> sKeys = GetDirtyStringKeys();
			
			BackupKeys(true);
			BackupKeys(false);
			
			if (iKeys.Count == 0 && sKeys.Count == 0) return string.Empty;
			
			string iKeysString = iKeys.Count > 0 ? "{" : "{}";
			string sKeysString = sKeys.Count > 0 ? "{" : "{}";

			int i, len;
			for (i = 0, len = iKeys.Count; i < len; ++i) {
				iKeysString += "\"" + iKeys[i].Replace(".", "#") + "\": \"" + GetValue(iKeys[i]) + "\"";
				if (i != len - 1) {
					iKeysString += ", ";
				}
				else {
					iKeysString += "}";
				}
			}
			iKeysString = "\"intKeys\": " + iKeysString;

			for (i = 0, len = sKeys.Count; i < len; ++i) {
				sKeysString += "\"" + sKeys[i].Replace(".", "#") + "\": \"" + GetValueString(sKeys[i]) + "\"";
				if (i != len - 1) {
					sKeysString += ", ";
				}
				else {
					sKeysString += "}";
				}
			}
			sKeysString = "\"strKeys\": " + sKeysString;
			
			return "{" + iKeysString + ", " + sKeysString + " }";
		}

		public bool IsCarBought(int carId)
		{
			return GetValue("Car." + carId.ToString() + ".flags.bought", false) == 1;
		}

		
		/// <summary>
		/// Sums the maxima of levels 1 through level-1. For example, level 3 gives 45 plus 95,
		/// which is 140. Level 0 or 1 gives 0.
		/// </summary>
		public int GetLevelExperiencePrevSummMax(int level) {
			int summ = 0;
			for (int i = 1; i < level; ++i) {
				summ += GetLevelExperienceMax(i);
			}
			return summ;
		}
		
		/// <summary>
		/// Level L needs 5·L·(L-1)/2 plus 45·L experience. Levels 1, 2 and 3 need 45, 95 and 150.
		/// Level 0 needs 0, which makes a level-0 player level up at once.
		/// </summary>
		public int GetLevelExperienceMax(int level) {
			return Mathf.RoundToInt(5f * level * (level - 1) * 0.5f) + 45 * level;
		}
		
		/// <summary>
		/// A key missing from either the value or salt dictionary is loaded from CheatToolkit with
		/// default 0 and stored through SetValue. With changedOnZero true, which is the default,
		/// even a first read of 0 marks the key dirty. The result removes the salt.
		/// </summary>
		public int GetValue(string key, bool changedOnZero = true, bool noSync = false)
		{
			string actualKey = id + "." + key;

			int val = 0;
			if (!data.TryGetValue(actualKey, out val) || !dataSalt.ContainsKey(actualKey)) {
				val = CheatToolkit.GetInt(actualKey, 0);
				SetValue(key, val, changedOnZero, noSync);
			}
			return data[actualKey] - dataSalt[actualKey];
		}

		/// <summary>
		/// Holds each int as value plus its salt, under the id-prefixed key.
		/// </summary>
		private Dictionary<string, int> data = new Dictionary<string, int>();
		private Dictionary<string, string> dataStrings = new Dictionary<string, string>();
		/// <summary>
		/// The salt for each entry in data. GetValue subtracts it, and SetValue replaces it on
		/// every real change.
		/// </summary>
		private Dictionary<string, int> dataSalt = new Dictionary<string, int>();

		/// <summary>
		/// Each real change stores the value under a fresh salt from -99999 to 99998. For example,
		/// 1500 stored with salt 300 sits as 1800; setting 1500 again changes nothing, while
		/// setting 1600 with salt -20 stores 1580. A stored salt of 0 forces a rewrite. A new key
		/// counts as changed unless its value is 0 and changedOnZero is false.
		/// </summary>
		public void SetValue(string key, int value, bool changedOnZero = true, bool noSync = false)
		{
			string actualKey = id + "." + key;

			bool changed = false;
			int salt = UnityEngine.Random.Range(-99999, +99999);
			if (data.ContainsKey(actualKey)) {
				int oldSalt = 0;
				if (!dataSalt.TryGetValue(actualKey, out oldSalt)) {
					dataSalt.Add(actualKey, salt);
				}
				if (data[actualKey] - oldSalt != value || oldSalt == 0) {
					data[actualKey] = value + salt;
					dataSalt[actualKey] = salt;
					changed = true;
				}
			}
			else {
				data.Add(actualKey, value + salt);
				dataSalt.Add(actualKey, salt);
				if (changedOnZero || value != 0) {
					changed = true;
				}
			}
			
			// Changed values are marked dirty unless noSync is set, and they are written to
			// CheatToolkit either way.
			if (changed) {
				if (!noSync) {
					SetDirtyIntKey(key);
				}
				CheatToolkit.SetInt(actualKey, value);
			}
		}

		/// <summary>
		/// A missing key is loaded from CheatToolkit with an empty default and stored. Since a new
		/// entry always counts as changed, that first read marks the key dirty unless noSync is
		/// set.
		/// </summary>
		public string GetValueString(string key, bool noSync = false)
		{
			string actualKey = id + "." + key;
			
			string val = string.Empty;
			if (!dataStrings.TryGetValue(actualKey, out val)) {
				val = CheatToolkit.GetString(actualKey, string.Empty);
				SetValueString(key, val, noSync);
			}
			return val;
		}

		/// <summary>
		/// A new key always counts as changed, even when the value is empty. An existing one counts
		/// only when the text differs.
		/// </summary>
		public void SetValueString(string key, string value, bool noSync = false)
		{
			string actualKey = id + "." + key;

			bool changed = false;
			if (dataStrings.ContainsKey(actualKey)) {
				if (dataStrings[actualKey] != value) {
					dataStrings[actualKey] = value;
					changed = true;
				}
			}
			else {
				dataStrings.Add(actualKey, value);
				changed = true;
			}
			
			if (changed) {
				if (!noSync) {
					SetDirtyStringKey(key);
				}
				CheatToolkit.SetString(actualKey, value);
			}
		}

	}

}
