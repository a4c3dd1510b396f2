using UnityEngine;
using System.Collections.Generic;

// Fills its grid with copies of the source item (the source must not be a child of the grid).
public class GridController : MonoBehaviourExt
{
    public GridItem source;
    public Grid grid;
    public WUIDraggablePanel dragPanel;

    private readonly List<GridItem> items = new List<GridItem>();

    public virtual void OnInit()
    {
        UpdateContent();
    }

    public T CreateItemInstance<T>() where T : GridItem
    {
        var instance = GameObject.Instantiate<GridItem>(source);
        instance.name = "Item" + (items.Count + 1).ToString("0000");
        instance.SetParent(grid.transform);
        instance.gameObject.SetActive(true);
        instance.dragPanel = dragPanel;
        if (instance.dragContents != null) instance.dragContents.wdraggablePanel = dragPanel;

        items.Add(instance);
        grid.AddGridItem(instance.transform);

        return instance as T;
    }

    public void UpdateContent()
    {
        grid.UpdateGrid();
        if (dragPanel != null) dragPanel.UpdateContent();
    }

    public void Clear()
    {
        foreach (var item in items)
        {
            if (item == null) continue;
            grid.RemoveGridItem(item.transform);
            Destroy(item.gameObject);
        }
        items.Clear();
    }

    public int GetCount()
    {
        return items.Count;
    }

    public T GetItem<T>(int index) where T : GridItem
    {
        return items[index] as T;
    }
}
