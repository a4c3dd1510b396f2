/*
 * Builds a mission's task list as a chain of task groups, each anchored to the one before it, then
 * refreshes the scroll panel.
 */
using System.Collections;
using UnityEngine;

public class GridMissionInfoTasks : MonoBehaviourExt {

    public WUIDraggablePanel dragPanel;
    public GridItemMissionItemTaskGroup source;
    public Transform root;
    
    public void Init(MapItemInfo.Mission.Item itemInfo) {

        var tasks = itemInfo.GetTasksGroups();

        var i = 0;
        var prevItem = (GridItemMissionItemTaskGroup)null;
        foreach (var task in tasks) {

            var item = GameObject.Instantiate<GridItemMissionItemTaskGroup>(this.source);
            item.name = "Item" + i.ToString("000000");
            item.SetParent(this.root);
            // ++i gives 1-based group numbers, while the name used the 0-based value. Numbers show
            // only when there are several groups.
            item.SetValue(itemInfo.id, prevItem, ++i, task, tasks.Length > 1);

            prevItem = item;

        }

        this.dragPanel.UpdateContent();

    }

    public void OnShowStart() {

        // OnShowStart refreshes the panel again one second later, after the anchored layout has
        // had time to settle.
        this.StartCoroutine(this.NGUIFixReposition_INTERNAL());

    }

    private IEnumerator NGUIFixReposition_INTERNAL() {

        yield return new WaitForSeconds(1f);

        this.dragPanel.UpdateContent();

    }

}
