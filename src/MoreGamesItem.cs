/*
 * One entry in a games list. Init gives the scrolling panel to its drag contents, fills caption
 * and text, and asks PicturesCache to set the picture from the item's link. A click hands this
 * entry and its item to the callback passed to Init.
 */
using System;
using UnityEngine;

public class MoreGamesItem : MonoBehaviourExt
{
	public UIDragPanelContents dragContents;
	public UITexture picture;
	public UILabel caption;
	public UILabel text;
	private MoreGamesInfo.Item item;
	private Action<MoreGamesItem, MoreGamesInfo.Item> onClick;

	public void Init(MoreGamesInfo.Item item, WUIDraggablePanel dragPanel, Action<MoreGamesItem, MoreGamesInfo.Item> onClick)
	{
		dragContents.wdraggablePanel = dragPanel;
		this.item = item;
		this.onClick = onClick;

		caption.text = item.caption;
		text.text = item.text;
		PicturesCache.Setup(picture, item.pictureLink);
	}

	public void OnClick()
	{
		// With no callback a click does nothing.
		if(this.onClick != null)
			this.onClick(this, this.item);
	}
}
