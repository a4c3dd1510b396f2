/*
 * Shows free-stuff offers in a grid. The parameterized OnInit, given a positive id of a known
 * item, builds only that item from singleItemSource and sets singleItem. Otherwise it closes the
 * window. The parameterless OnInit skips the full list when singleItem is set, and otherwise
 * builds one entry per incomplete item. Clicking an entry runs the item's action, and its
 * completion raises the window's OnCompleted event and hides the window. One-time entries are
 * removed from the grid, and in single-item mode a click also hides the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeStuffWindowEvent : WindowEvent
{
	public FreeStuffItem source;
	public FreeStuffItem singleItemSource;
	public Grid grid;

	private List<FreeStuffItem> items;
	private int count;
	private bool singleItem = false;

	public override void OnInit (object fromObject)
	{
		int id = (int) fromObject;
		if (id > 0) {
			FreeStuffInfo.Item item = FreeStuff.GetItem(id); 
			if (item != null) {
				singleItem = true;
				CreateItem (item, singleItemSource);
				grid.UpdateGrid();
				return;
			}
		}
		
		GetWindow().Close();
	}
	
	public override void OnInit ()
	{
		// Single-item mode has already built its one entry, so the full list is not built as well.
		if (singleItem)
			return;

		count = 0;
		items = new List<FreeStuffItem> ();
		FreeStuffInfo.Item[] incompletedItems = FreeStuff.GetIncompletedItems ();
		foreach (FreeStuffInfo.Item item in incompletedItems) {
			items.Add (CreateItem (item, source));
		}

		grid.UpdateGrid ();
	}

	void OnCompleted ()
	{
		Window.ManualEvent _event = GetWindow ().GetEvent ("OnCompleted");
		if (_event != null) {
			_event.Raise (0);
			GetWindow ().Hide ();
		}
	}

	private FreeStuffItem CreateItem (FreeStuffInfo.Item item, FreeStuffItem source)
	{
		FreeStuffItem current = source.Instantiate<FreeStuffItem> ();
 		// Pre-increments the counter, so names run Item0001, Item0002 and so on. Only the list
 		// path resets the counter.
 		current.name = "Item" + (++count).ToString ("0000");
		current.SetParent (grid.transform);
		current.Init (item, OnClick);
		grid.AddGridItem (current.transform);
		return current;
	}

	private void OnClick (FreeStuffItem uiItem, FreeStuffInfo.Item item)
	{
		// The item's action runs first; OnCompleted hides the window only if the window defines an
		// OnCompleted event.
		item.Do (OnCompleted);
		if (item.IsOneTime ()) {
			// The entry is destroyed only in the grid's removal callback, after the grid has let
			// it go.
			grid.RemoveGridItem (uiItem.transform, () => {
				Destroy (uiItem.gameObject);
			});
			grid.UpdateGrid ();
		}

		if (singleItem)
			GetWindow ().Hide ();
	}
}
