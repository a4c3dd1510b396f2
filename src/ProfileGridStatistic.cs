/*
 * Lists the profile statistics flagged for output, one row per entry, then anchors to the last row
 * and refreshes the grid and scroll panel.
 */
using UnityEngine;

public class ProfileGridStatistic : GridController {

    public UIAnchor anchor;

    public override void OnInit() {

        var items = ProfileStatistic.GetItems();
        ProfileGridStatisticItem lastItem = null;

        foreach (var itemInfo in items) {

            if (itemInfo.outputToProfile == false) continue;

            lastItem = this.CreateItemInstance<ProfileGridStatisticItem>();
            lastItem.Init(itemInfo.GetTitle(), itemInfo.GetValue());
            
        }

        // Rows are created in order, so the anchor follows the bottom row.
        this.anchor.widgetContainer = lastItem.anchorTo;
        
        this.anchor.Reposition();
        
        this.UpdateContent();
        this.dragPanel.UpdateContent();
        
    }

}
