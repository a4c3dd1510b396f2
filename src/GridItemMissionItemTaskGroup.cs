/*
 * Builds one group of mission tasks and chains it below the previous group through UIAnchor. Each
 * Task entry gets a GridItemMissionItemTask anchored to the task before it, or to anchorToWidget
 * for the first. The group's anchorTo ends up as the last task's anchorTo, so the next group can
 * attach below it.
 */
using UnityEngine;

public class GridItemMissionItemTaskGroup : MonoBehaviourExt {

    public GameObject numberContainer;
    public UILabel number;
    public UIWidget anchorToWidget;
    public UIAnchor anchor;
    public GridItemMissionItemTask source;
    public Transform root;

    [HideInInspector]
    public UIWidget anchorTo;

    public void SetValue(int missionId, GridItemMissionItemTaskGroup prevItem, int number, MapItemInfo.Mission.Item.TaskGroup group, bool showIndex) {

        // The first group has no predecessor, so its anchor is turned off.
        if (prevItem != null) {

            this.anchor.enabled = true;
            this.anchor.widgetContainer = prevItem.anchorTo;

        } else {

            this.anchor.enabled = false;

        }

        // The number is shown only when the caller asks for it, for example when a mission has
        // more than one group.
        if (showIndex == true) {

            this.numberContainer.SetActive(true);
            this.number.text = number.ToString();

        } else {

            this.numberContainer.SetActive(false);

        }

        var i = 0;
        GridItemMissionItemTask prev = null;
        GridItemMissionItemTask last = null;

        var tasks = group.GetTasks();
        foreach (var task in tasks) {

            // Entries of any other type are skipped and do not advance the name counter.
            if (task.GetItemType() == TaskBase.Type.Task) {

                var taskInfo = task as TaskInfo;
                last = GameObject.Instantiate<GridItemMissionItemTask>(this.source);
                last.name = "Item" + (++i).ToString("00000");
                last.SetParent(this.root);
                last.anchor.enabled = true;
                if (prev != null) {

                    last.anchor.widgetContainer = prev.anchorTo;

                } else {

                    last.anchor.widgetContainer = this.anchorToWidget;

                }
                last.SetLast(false);
                last.SetValue(taskInfo.IsTimed() == true ? taskInfo.GetMaxTime() : 0, taskInfo.GetText(), taskInfo.id, taskInfo.combo);

                prev = last;
                this.anchorTo = last.anchorTo;
                // Each task is repositioned right away, so the next task anchors to its updated
                // place.
                last.anchor.Reposition();

            }

        }

        // Only the final task is marked last; with no tasks, nothing is marked.
        if (last != null) last.SetLast(true);

        // The group's own anchor is repositioned after all its tasks are placed.
        if (this.anchor.enabled == true) this.anchor.Reposition();
        
    }

}
