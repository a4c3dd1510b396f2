/*
 * Holds the current mission race in static fields and steps it through start, show, success or
 * failure and end. StartMission resolves the map and mission item by id and hands off to
 * RaceController; RegisterStartRace resets per-race counters and starts the item;
 * SetCurrentSuccessed or SetCurrentFailed pause the race, let the item finish and end the race,
 * optionally after a listener calls back. RegisterEndRace treats crash and timeout endings as
 * failure and reports the outcome.
 */
using System;
using UnityEngine;

using static ServerCommon;


public class Missions : MonoBehaviourExt
{
    #region static
    public static Action<int> onStarsChanged;
    /// <summary>
    /// When a success or failure listener is set, the race ends only once it invokes the
    /// continuation it is given.
    /// </summary>
    public static Action<Action> onMissionSuccess;
    public static Action<Action> onMissionFailed;
    public static Action<float> onMissionCompleted;
    #endregion

    /// <summary>
    /// Rebuilt in RegisterStartRace only when an opponent exists; otherwise left null.
    /// </summary>
    public static RoomItem roomInfo;
    public static PlayerInfo opponent;

    public static MapItemInfo mapInfo;
    public static MapItemInfo.Mission.Item itemInfo;
    public static int complexityLevel;

    public static int currentMissionExperience;
    public static int currentMissionCash;

    #region Methods
    /// <summary>
    /// The selected car is stored before the lookup, so an id matching no mission returns without
    /// touching the mission fields or starting a race, yet the car selection stays changed.
    /// </summary>
    public static void StartMission(int missionId, int complexityLevel = 1, int carId = 0)
    {
        Main.SetSelectedCarInstance(CarViewController.GetCurrentCarView());

        MapItemInfo mapInfo = Maps.GetMapInfoFromMissionId(missionId);
        MapItemInfo.Mission.Item missionInfo = Maps.GetMissionInfo(missionId);

        if (mapInfo == null || missionInfo == null)
        {
            return;
        }

        Missions.mapInfo = mapInfo;
        Missions.itemInfo = missionInfo;

        Missions.complexityLevel = complexityLevel;

        RaceController.StartRace(RaceController.RaceType.Missions, carId);
    }
    #endregion

    #region static

    /// <summary>
    /// Scales distance only during mission races; reset to 1 at race start and end.
    /// </summary>
    private static float distanceCoefficient = 1f;

    public static void SetDistanceCoefficient(float value)
    {
        distanceCoefficient = value;
    }

    public static float GetDistanceCoefficient()
    {
        if (RaceController.lastRaceType == RaceController.RaceType.Missions)
            return distanceCoefficient;
        else
            return 1f;
    }

    public static int GetStars()
    {
        return RaceController.GetStars();
    }
    /// <summary>
    /// Stars are capped at 3; e.g. at 3 stars adding one stays at 3, but SetStars still runs and
    /// listeners are notified.
    /// </summary>
    public static void AddStar()
    {
        int stars = RaceController.GetStars();
        stars++;

        if (stars > 3)
            stars = 3;
        
        SetStars(stars);
    }
    public static void SetStars(int stars)
    {
        RaceController.SetStars(stars);

        if (onStarsChanged != null)
            onStarsChanged(stars);
    }

    private static Action continueStartEvent;

    /// <summary>
    /// Needs itemInfo, and mapInfo when an opponent is set, from StartMission. With an opponent, a
    /// room for the mission map is built with the opponent already finished, and onContinue runs at
    /// once and is then cleared so the mission item never receives it.
    /// </summary>
    public static void RegisterStartRace(bool hasDialogsOnStart, Action onContinue = null)
    {
        roomInfo = null;

        if (opponent != null)
        {
            roomInfo = new RoomItem(UserData.GetPlayerInfo(), opponent);
            roomInfo.mapId = Missions.mapInfo.id;
            roomInfo.opponent.isFinished = true;

            if (onContinue != null)
                onContinue();

            onContinue = null;
        }

        FriendsController.GenerateCars();

        currentMissionExperience = 0;
        currentMissionCash = 0;

        distanceCoefficient = 1f;

        itemInfo.OnStart(onContinue);

        GoogleAnalytics.MissionsEvents.Start(itemInfo.id);
    }

    /// <summary>
    /// The continuation given to the item runs any pending start event and then onContinue,
    /// clearing the pending event so it fires at most once.
    /// </summary>
    public static void RegisterStartShowRace(Action onContinue = null)
    {
        itemInfo.OnStartShow(() =>
        {
            if (continueStartEvent != null)
                continueStartEvent();

            if (onContinue != null)
                onContinue();

            continueStartEvent = null;
        });
    }

    /// <summary>
    /// Success shows its finish screen and posts points to analytics, social scores and the
    /// leaderboard; end types other than success, failure, crash and timeout show no screen but
    /// still add to the total race count.
    /// </summary>
    public static void RegisterEndRace(RaceResult results, RaceController.EndType endType)
    {
        distanceCoefficient = 1f;
        continueStartEvent = null;

        if (endType == RaceController.EndType.Crash || endType == RaceController.EndType.CrashOffroad || endType == RaceController.EndType.TimeOut)
            endType = RaceController.EndType.MissionFailed;

        if (endType == RaceController.EndType.MissionSuccess)
        {
            Windows.Show(Windows.Type.FinishScreenMissionSuccess, results);
            GoogleAnalytics.MissionsEvents.Finish(itemInfo.id, RaceController.EndType.MissionSuccess);
            ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CampaignRaceSuccessCount, 1);

            ME.SocialService.SubmitScore(RaceController.RaceType.Missions, mapInfo.id, results.points);
            var topsKey = TopsController.GetKey(RaceController.RaceType.Missions, mapInfo.id, itemInfo.id);
            Leaderboard.PostResults(topsKey, results.points, true, UserData.GetTopsLeagueIndex(topsKey));
        }
        else if (endType == RaceController.EndType.MissionFailed)
        {
            Windows.Show(Windows.Type.FinishScreenMissionFailed, results);
            GoogleAnalytics.MissionsEvents.Finish(itemInfo.id, RaceController.EndType.MissionFailed);
            ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CampaignRaceFailedCount, 1);
        }

        ProfileStatistic.AddValue(ProfileStatisticInfo.Key.CampaignRaceCount, 1);
    }

    /// <summary>
    /// Collisions are turned off and the race paused while the item runs its end step; afterwards
    /// the race resumes and ends, directly or after the success listener calls back, and completion
    /// listeners then get the new progress.
    /// </summary>
    public static void SetCurrentSuccessed()
    {
        RaceController.Pause(false);
        GlobalEvents.OnSetCollisionsActive.Call(false);

        itemInfo.OnEnd(true, () =>
        {
            RaceController.Resume(false);

            if (onMissionSuccess != null)
                onMissionSuccess(() =>
                {
                    RaceController.EndRace(RaceController.EndType.MissionSuccess);

                    if (onMissionCompleted != null)
                        onMissionCompleted(Maps.GetMissionsProgress());
                });
            else
            {
                RaceController.EndRace(RaceController.EndType.MissionSuccess);

                if (onMissionCompleted != null)
                    onMissionCompleted(Maps.GetMissionsProgress());
            }
        });
    }

    /// <summary>
    /// Mirrors the success path without a progress report.
    /// </summary>
    public static void SetCurrentFailed()
    {
        RaceController.Pause(false);
        GlobalEvents.OnSetCollisionsActive.Call(false);
        itemInfo.OnEnd(false, () =>
        {
            RaceController.Resume(false);
            if (onMissionFailed != null)
                onMissionFailed(() => { RaceController.EndRace(RaceController.EndType.MissionFailed); });
            else
                RaceController.EndRace(RaceController.EndType.MissionFailed);
        });
    }
    #endregion
}
