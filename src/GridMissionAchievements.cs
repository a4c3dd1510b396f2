/// <summary>
/// Lists the achievements that advanced in the last race through the delta form of
/// GridItemAchievement.Init, skipping entries with no gain or a scaled gain under 0.1.
/// </summary>
public class GridMissionAchievements : GridController {

    public override void OnInit() {

        var items = Achievements.GetLastRaceItems();

        foreach (var itemInfo in items) {

            var info = itemInfo.Key;
            var deltaValue = itemInfo.Value;
            var deltaOutput = deltaValue * info.GetOutputCoefficient();
            if (deltaValue <= 0 || deltaOutput < 0.1f) continue;

            var item = this.CreateItemInstance<GridItemAchievement>();
            item.Init(this.dragPanel, info, deltaValue);

        }

        this.UpdateContent();

    }

}
