/*
 * Handles the Tops exam played in free ride and stores per-key Tops settings in UserData.
 * RegisterFreeRideExam arms a flag and a one-time handler for the race end screen. When that
 * handler fires, the exam date is recorded; on a completed and won room, the league index also
 * advances and the results are posted. The completion window is then shown with the outcome.
 */
using UnityEngine;

public class TopsController : MonoBehaviourExt
{
    #region implementation

    bool waitForFreeRideExam = false;

    #endregion

    #region statics

    static TopsController instance;

    #endregion

    #region implementation

    public void Awake()
    {
        instance = this;
    }

    #endregion

    #region statics

    public static void RegisterFreeRideExam()
    {
        instance.waitForFreeRideExam = true;
        RaceController.onEndShow += instance.OnEndExam;
    }

    void OnEndExam()
    {
        // The handler removes itself first, so it runs once per registration. A second
        // registration before the race ends adds another handler, which finds the flag already
        // cleared and does nothing else.
        RaceController.onEndShow -= OnEndExam;

        if(waitForFreeRideExam == true)
        {
            waitForFreeRideExam = false;

            var currentKey = TopsWindowEvent.GetCurrentKey();
            UserData.SetLastExamDate(currentKey);

            if(FreeRide.roomInfo.completed == true && FreeRide.roomInfo.IsMeWon(false) == true)
            {
                UserData.SetTopsNextLeagueIndex(currentKey);

                Leaderboard.PostResults(currentKey, 0, true, UserData.GetTopsLeagueIndex(currentKey));
                Windows.Show(Windows.Type.TopsExamCompleted, true);
            }
            else
            {
                Windows.Show(Windows.Type.TopsExamCompleted, false);
            }
        }
    }

    public static void SetFilterIndex(string key, int filterIndex)
    {
        UserData.SetTopsFilterIndex(key, filterIndex);
    }

    public static void SetUserLeagueIndex(string key, int newLeague)
    {
        UserData.SetTopsLeagueIndex(key, newLeague);
    }

    public static int GetFilterIndex(string key)
    {
        return UserData.GetTopsFilterIndex(key);
    }

    public static int GetUserLeagueIndex(string key)
    {
        return UserData.GetTopsLeagueIndex(key);
    }

    public static int GetTimeLeft(string key, int league, Leaderboard.TopPeriod topPeriod)
    {
        return 10;
    }

    public static int GetChangeLeagueGoldAward(string key)
    {
        return 0;
    }

    public static string GetKey(RaceController.RaceType raceType, int mapId)
    {
        // The race type name is lowercased, so map 3 gives Tops.Key.<type>.3, and the mission form
        // with mission 7 gives Tops.Key.<type>.3.7.
        return "Tops.Key." + raceType.ToString().ToLower() + "." + mapId;
    }

    public static string GetKey(RaceController.RaceType raceType, int mapId, int missionId)
    {
        return "Tops.Key." + raceType.ToString().ToLower() + "." + mapId + "." + missionId;
    }
    #endregion
}
