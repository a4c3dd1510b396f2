using UnityEngine;

public class TopsFriends : GridController
{
    public GameObject noContent;

    int request;

    public void Init(RaceController.RaceType raceType, int mapId, int missionId, int count = 3)
    {
        var key = TopsController.GetKey(raceType, mapId, missionId);
        var current = ++request;

        Leaderboard.GetLeadeboards(key, items => {

            if (this == null || current != request) return;

            Clear();
            for (int i = 0; i < items.Length && i < count; ++i)
            {
                CreateItemInstance<TopsItem>().Init(items[i]);
            }
            if (noContent != null) noContent.SetActive(items.Length == 0);
            UpdateContent();

        }, null, () => {

            if (this == null || current != request) return;

            Clear();
            if (noContent != null) noContent.SetActive(true);
            UpdateContent();

        }, Leaderboard.TopPeriod.AllTime, true, true, true, count);
    }
}
