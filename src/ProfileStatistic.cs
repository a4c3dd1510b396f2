/*
 * Collects profile statistics from race, currency, purchase, multiplayer and mission events and
 * adds them to the matching items in the configured info. While a race is running, additions are
 * buffered per item and written to the items only when the race ends. SetValue and additions made
 * outside a race go straight to the item. Handlers are attached in OnEnable and detached in
 * OnDisable, and the static methods use the instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileStatistic : MonoBehaviourExt
{
    //==============================================================================
    // Public
    //==============================================================================

    public ProfileStatisticInfo info;

    //==============================================================================
    // Private
    //==============================================================================

    Dictionary<ProfileStatisticInfo.Item, int> currentRaceStatistic;

    static ProfileStatistic instance;

    //==============================================================================
    // Implementation
    //==============================================================================

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        // The race buffer is created in Start, so AddValue during a race needs Start to have run.
        currentRaceStatistic = new Dictionary<ProfileStatisticInfo.Item, int>();
    }

    public void OnEnable()
    {
        RaceController.onEnd += OnEndRace;

        GameEventsController.onRegisterId += OnRegisterTrickId;

		UserData.onCarPurchased += OnCarPurchased;
		UserData.onFuelSubtract += OnFuelSubtract;
		UserData.onGoldSubtract += OnGoldSubtract;
	    UserData.onGoldAdd += OnGoldAdd;
		UserData.onCashSubtract += OnCashSubtract;
	    UserData.onCashAdd += OnCashAdd;
		Multiplayer.onRoomCompleted += OnMultiplayerRoomClosed;

        RaceController.onPointsEarned += OnPointsEarned;
        RaceController.onInGameTimeAdd += OnInGameTimeAdd;
        Missions.onMissionCompleted += OnMissionCompleted;
    }

    public void OnDisable()
    {
        RaceController.onEnd -= OnEndRace;

		GameEventsController.onRegisterId -= OnRegisterTrickId;
		
		UserData.onCarPurchased -= OnCarPurchased;
		UserData.onFuelSubtract -= OnFuelSubtract;
		UserData.onGoldSubtract -= OnGoldSubtract;
	    UserData.onGoldAdd -= OnGoldAdd;
		UserData.onCashSubtract -= OnCashSubtract;
	    UserData.onCashAdd -= OnCashAdd;
		Multiplayer.onRoomCompleted -= OnMultiplayerRoomClosed;

        RaceController.onPointsEarned -= OnPointsEarned;
        RaceController.onInGameTimeAdd -= OnInGameTimeAdd;
        Missions.onMissionCompleted -= OnMissionCompleted;
    }

    void OnEndRace()
    {
        // Each buffered total is written to its item once, then the buffer is emptied so the next
        // race starts from zero.
        foreach(var statistic in currentRaceStatistic)
        {
            statistic.Key.AddValue(statistic.Value);
        }
        currentRaceStatistic.Clear();
    }

	void OnMultiplayerRoomClosed(ServerCommon.RoomItem roomInfo)
	{
		// Every completed room counts toward exactly one of the two counters, depending on
		// IsMeWon(false).
		if(roomInfo.IsMeWon(false) == true)
		{
			AddValue(ProfileStatisticInfo.Key.MultiplayerSuccessCount, 1);
		}
		else
		{
			AddValue(ProfileStatisticInfo.Key.MultiplayerFailedCount, 1);
		}
	}

    void OnMissionCompleted(float progress)
    {
        // Progress is a fraction turned into a whole percent: 0.456 becomes 45.6 and rounds to 46.
        // The result replaces the stored value instead of adding to it.
        SetValue(ProfileStatisticInfo.Key.CampaignCompletedPercent, Mathf.RoundToInt(progress * 100.0f));
    }

    void OnInGameTimeAdd(int value)
    {
        AddValue(ProfileStatisticInfo.Key.TimeInGame, value);
    }

    void OnPointsEarned(int value)
    {
        AddValue(ProfileStatisticInfo.Key.PointsEarned, value);
    }

    void OnGoldSubtract(int value)
	{
		AddValue(ProfileStatisticInfo.Key.GoldSpent, value);
    }
	
	void OnGoldAdd(int value)
	{
		AddValue(ProfileStatisticInfo.Key.GoldEarned, value);
    }

    void OnCashSubtract(int value)
	{
		AddValue(ProfileStatisticInfo.Key.CashSpent, value);
    }
	
	void OnCashAdd(int value)
	{
		AddValue(ProfileStatisticInfo.Key.CashEarned, value);
    }

    void OnFuelSubtract(int value)
	{
		AddValue(ProfileStatisticInfo.Key.FuelSpent, value);
    }

    void OnCarPurchased(int carId)
    {
        // Each purchase adds one, whatever the car id.
        AddValue(ProfileStatisticInfo.Key.CarsBought, 1);
    }

    void OnRegisterTrickId(TaskInfo.Id id, int count)
    {
        // These ids are left out of TricksCompleted. Any other id adds its count to it.
        if(id == TaskInfo.Id.Distance
        || id == TaskInfo.Id.PoliceBreak
        || id == TaskInfo.Id.PropsDestroyConus
        || id == TaskInfo.Id.PropsDestroyFence
        || id == TaskInfo.Id.PropsDestroyRoadBlock
        || id == TaskInfo.Id.PropsDestroyRoadSign
        || id == TaskInfo.Id.PropsDestroyWaterBlock
        || id == TaskInfo.Id.Survive
        || id == TaskInfo.Id.Points)
        {
            return;
        }

        AddValue(ProfileStatisticInfo.Key.TricksCompleted, count);
    }

    //==============================================================================
    // Statics
    //==============================================================================

    public static ProfileStatisticInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static void AddValue(ProfileStatisticInfo.Key key, int value = 1)
    {
        // Items are scanned in order and only the first item with the key is changed. A key with
        // no item is ignored.
        foreach(var item in instance.info.items)
        {
            if(item.key == key)
            {
                if(RaceController.IsStarted() == true)
                {
                    // Buffered values accumulate per item. For example, points of 50 and 30 in one
                    // race give a single entry of 80, written when the race ends.
                    if(instance.currentRaceStatistic.ContainsKey(item) == true)
                    {
                        instance.currentRaceStatistic[item] += value;
                    }
                    else
                    {
                        instance.currentRaceStatistic.Add(item, value);
                    }
                }
                else
                {
                    item.AddValue(value);
                }
                break;
            }
        }
    }

    public static void SetValue(ProfileStatisticInfo.Key key, int value)
    {
        foreach(var item in instance.info.items)
        {
            if(item.key == key)
            {
                // SetValue ignores the race state and writes immediately.
                item.SetValue(value);
                break;
            }
        }
    }

    public static int GetRawValue(ProfileStatisticInfo.Key key)
    {
        // Reads the stored value from UserData instead of the configured items, so buffered race
        // values are not included.
        return UserData.GetProfileStatistic(key);
    }
}
