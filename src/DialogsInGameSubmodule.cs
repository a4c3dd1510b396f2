/*
 * Plays a scripted dialog one entry at a time. Show cancels any playback in progress and starts a
 * coroutine that adds one DialogItem to the grid, waits the given seconds, and moves to the next
 * index. When the index passes the last entry, the grid hides its items, clears itself and calls
 * the continuation. Each new item is initialized with the item created before it.
 */
using UnityEngine;
using System.Collections;

public class DialogsInGameSubmodule : MonoBehaviourExt {

	#region declarations

	public Grid grid;
	public DialogItem source;

	[System.NonSerialized] int currentIndex;
	[System.NonSerialized] System.Action onContinue;
	/// <summary>
	/// The most recent item created. It is passed to the next item's Init, and Show does not reset
	/// it.
	/// </summary>
	[System.NonSerialized] DialogItem prevItem;

	#endregion

	#region public

	public void Show(TaskDialog dialogInfo, float time, System.Action onContinue) {
			
		this.onContinue = onContinue;

		this.currentIndex = 0;
		
		this.StopAllCoroutines();
		this.StartCoroutine(this.StartShow(dialogInfo, time, () => {

			if (this.onContinue != null) this.onContinue();

		}));

	}

	/// <summary>
	/// With an empty items array nothing is shown, and the grid hides and clears straight away.
	/// </summary>
	IEnumerator StartShow(TaskDialog dialogInfo, float time, System.Action onContinue) {
		
		DialogItem item = null;
		do {

			item = this.CreateItem(dialogInfo);
			if (item == null) break;

			this.grid.UpdateGrid();
			
			yield return new WaitForSeconds(time);
			
			// For example, with 3 items and a time of 2, items appear at 0, 2 and 4 s. The hide
			// starts at 6 s, when the fourth CreateItem returns null.
			++this.currentIndex;

		} while (item != null);
		
		this.grid.HideAllItems(() => {
			
			this.grid.ClearGrid(true);

			if (onContinue != null) onContinue();

		});

	}

	DialogItem CreateItem(TaskDialog dialogInfo) {

		if (this.currentIndex < 0 || this.currentIndex >= dialogInfo.items.Length) return null;

		var item = dialogInfo.items[this.currentIndex];

		var gridItem = MonoBehaviourExt.Instantiate(this.source);
		gridItem.SetParent(this.grid.transform);
		gridItem.name = "Item" + this.currentIndex.ToString("0000");
		gridItem.Init(item.GetCharacterId(), this.prevItem, item.GetAvatarLarge(), item.GetTitle(), item.GetText());
		gridItem.SetAlpha(1f);
		
		this.grid.AddGridItem(gridItem.transform);

		this.prevItem = gridItem;

		return gridItem;

	}

	#endregion

}
