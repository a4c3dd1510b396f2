/*
 * Builds the more-games list. For each entry from MoreGames.GetItems it clones the source item and
 * parents it under the grid. Clicks are wired to run that entry's action, and the grid is laid out
 * once after all items are added.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoreGamesWindowEvent : WindowEvent
{
    public MoreGamesItem source;
    public Grid grid;
    public WUIDraggablePanel dragPanel;

    private List<MoreGamesItem> items;
    private int count = 0;

    public override void OnInit()
    {
        count = 0;
        items = new List<MoreGamesItem>();

        var infos = MoreGames.GetItems();
        foreach (var info in infos)
        {
            var uiItem = MonoBehaviourExt.Instantiate<MoreGamesItem>(source);
            // The counter is reset in OnInit, so the names run Item0001, Item0002 and so on,
            // zero-padded to four digits.
            uiItem.name = "Item" + (++count).ToString("0000");
            uiItem.SetParent(grid.transform);
            uiItem.Init(info, dragPanel, OnClick);

            items.Add(uiItem);

            grid.AddGridItem(uiItem.transform);
        }
        grid.UpdateGrid();
    }

    void OnClick(MoreGamesItem uiItem, MoreGamesInfo.Item item)
    {
        item.Do();
    }
}
