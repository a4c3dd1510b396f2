using UnityEngine;

public class GridMapsMissionItems : GridController
{
    MapItemInfo mapInfo;
    int complexity;

    public void Show(int complexity, MapItemInfo mapInfo)
    {
        this.complexity = complexity;
        this.mapInfo = mapInfo;

        Clear();

        var missions = mapInfo.GetMissions();
        for (int i = 0; i < missions.Length; ++i)
        {
            var mission = missions[i];
            var item = CreateItemInstance<GridItemMission>();
            item.Init(dragPanel, i + 1, mapInfo, mission, complexity, _ => OnMissionClick(mission));
        }

        UpdateContent();
    }

    void OnMissionClick(MapItemInfo.Mission mission)
    {
        var prev = mapInfo.GetMissionPreviousItem(mission);
        if (prev != null && prev.IsCompleted(complexity, 1) == false) return;

        var info = mission.GetItem(complexity);

        Missions.mapInfo = mapInfo;
        Missions.itemInfo = info;
        Missions.complexityLevel = complexity;

        info.OnClick(() => Windows.Show(Windows.Type.MissionInfo, info));
    }
}
