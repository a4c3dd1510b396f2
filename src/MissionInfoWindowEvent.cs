/*
 * Fills a mission briefing from the mission item passed in, with the map title and the friends'
 * tops taken from Missions.mapInfo. It also fills the task list, the award, and the main task's
 * distance and time, and picks a bot opponent. StartRace starts a mission race.
 */
using UnityEngine;

public class MissionInfoWindowEvent : WindowEvent {
    public UILabel mapHeader;

    public GridMissionInfoTasks tasks;
    public MissionInfoMainTask mainTask;
    public TopsFriends friendsTops;
    public MissionInfoAward award;

    public override void OnInit(object itemInfo) {
        MapItemInfo.Mission.Item info = itemInfo as MapItemInfo.Mission.Item;

        mapHeader.text = Missions.mapInfo.GetTitle();

        friendsTops.Init(RaceController.RaceType.Missions, Missions.mapInfo.id, info.id);
        tasks.Init(info);
        InitAward(info);
        mainTask.Init(info.finish.distance, info.finish.time);

        // Cleared first so an earlier mission's opponent does not carry over when the bot is
        // disabled.
        Missions.opponent = null;
        if(Missions.itemInfo.botInfo.enabled) {
            Missions.opponent = UserData.GetFreeRideOpponent(Missions.mapInfo.id, Missions.itemInfo.botInfo.carId);
        }
    }

    private void InitAward(MapItemInfo.Mission.Item info) {
        award.Init(info);
    }

    public override void OnShowStart(Window window) {
        tasks.OnShowStart();
    }

    public void StartRace() {
        RaceController.StartRace(RaceController.RaceType.Missions);
    }
}
