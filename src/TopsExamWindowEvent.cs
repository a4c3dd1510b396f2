/*
 * Sets up the exam screen for the leaderboard that TopsWindowEvent currently has open, reading its
 * shared static state. It shows one of three panels: an exam was already taken today, the player
 * ranks outside the top 100, or an opponent to race. For the opponent case it works out a car
 * index from the selected league, stores the map and opponent on FreeRide, and StartRaceFreeRide
 * then registers the exam and starts a fuel-free free ride race.
 */
using static Leaderboard;
using static ServerCommon;
using UnityEngine;

public class TopsExamWindowEvent : WindowEvent
{
    public FreeRideOpponentItem opponent;
    public GameObject opponentContainer;
    public GameObject examWasToday;

    public GameObject notInTopWarning;
    public UILabel notInTopWarningLabel;

    public override void OnInit(object fromObject)
    {
        var info = fromObject as TopsWindowEvent.Info;

        if (info == null)
        {
            GetWindow().Close();
            return;
        }

        // The once-per-day check uses the leaderboard key that TopsWindowEvent stored when it
        // opened.
        if (UserData.WasExamToday(TopsWindowEvent.GetCurrentKey()))
        {
            examWasToday.SetActive(true);
            notInTopWarning.SetActive(false);
            opponentContainer.SetActive(false);
        }
        else
        {
            var myInfo = TopsWindowEvent.GetMyInfo();
            // A null rank means the player's leaderboard entry was never stored, which is treated
            // as a lost connection, and the window closes.
            if (myInfo == null)
            {
                WindowsExt.ShowNoInternetConnection();
                GetWindow().Close();
                return;
            }

            // Places above 100 get a warning that shows the actual place, and no opponent is
            // offered.
            if (myInfo.place > 100)
            {
                notInTopWarningLabel.text = string.Format(Localization.Localize("TopsExam.NotInTopWarning.Label"), myInfo.place);
                notInTopWarning.SetActive(true);
                opponentContainer.SetActive(false);
                examWasToday.SetActive(false);
            }
            else
            {
                notInTopWarning.SetActive(false);
                opponentContainer.SetActive(true);
                examWasToday.SetActive(false);
                UpdateOpponent(info.mapId);
            }
        }
    }

    private void UpdateOpponent(int mapId)
    {
        // Higher league numbers map to lower car indexes: league 1 gives round(9 / 10 * 15) = 14
        // (13.5 rounds to even) and league 10 gives 0, and Cars.VerifyCarId then checks the
        // result.
        var index = Mathf.RoundToInt((10 - TopsWindowEvent.GetCurrentLeague()) / 10f * 15f);
        index = Cars.VerifyCarId(index);

        var mapInfo = Maps.GetMapInfo(mapId);

        // The map and the opponent are left on FreeRide so that the race started from this window
        // uses them.
        FreeRide.mapInfo = mapInfo;
        var player = UserData.GetFreeRideOpponent(FreeRide.mapInfo.id, index, 0);

        player.vipStatus = true;
        opponent.Init(player);

        FreeRide.opponent = player;
    }

    public void StartRaceFreeRide()
    {
        TopsController.RegisterFreeRideExam();
        // The exam is registered before the race starts, and the race is started without using
        // fuel.
        RaceController.StartRace(RaceController.RaceType.FreeRide, RaceController.StartType.FuelFree);
    }
}
