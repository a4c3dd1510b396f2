/*
 * Rebuilds the combo designation grid with one row for each combo flagged for the designation
 * list, alternating row backgrounds, then refreshes the layout.
 */
using UnityEngine;

public class ComboDesignationGrid : GridController
{
    public override void OnInit()
    {
        Clear();

        CombosInfo.Item[] combos = Combo.GetInfo();

        int i = 0;
        foreach (var combo in combos)
        {
            if (combo.showInDesignationList == false)
                continue;

            var comboDesignationItem = CreateItemInstance<ComboDesignationItem>();
            // The counter advances only for rows actually shown, so every second visible row gets
            // the even background even when hidden combos lie between.
            comboDesignationItem.Init(combo, ((++i) % 2) == 0);
        }

        UpdateContent();
    }
}
