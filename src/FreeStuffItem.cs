/*
 * Fills one free-stuff offer tile from an item and forwards clicks to a caller-supplied handler.
 * Init must run first, because it stores the item and handler that OnClick passes back.
 */
using System;
using UnityEngine;

public class FreeStuffItem : MonoBehaviourExt
{
	public UISprite icon;
	public UISprite background;
	public UILabel buttonCaption;
	public GameObject costContainer;
	public GameObject costCashIcon;
	public GameObject costGoldIcon;
	public UILabel costTitle;
	public UILabel offerCaption;
	public UILabel offerSubCaption;
	
	private FreeStuffInfo.Item item;
	private Action<FreeStuffItem, FreeStuffInfo.Item> onClick;

	public void Init(FreeStuffInfo.Item item, Action<FreeStuffItem, FreeStuffInfo.Item> onClick)
	{		
		this.item = item;
		this.onClick = onClick;

		// Both currency icons are cleared so that exactly one is switched on by the branch below.
		this.costCashIcon.SetActive(false);
		this.costGoldIcon.SetActive(false);

		// A free item shows the cash icon and a localized no-cost title. Its cost box is hidden
		// when hideCostIfFree is set.
		if(item.cost.IsFree() == true)
		{
			this.costCashIcon.SetActive(true);
			this.costContainer.SetActive(!item.hideCostIfFree);
			this.costTitle.text = Localization.Localize("FreeStuff.NoCost.Title");
		}
		else if(item.cost.IsCash() == true)
		{
			this.costCashIcon.SetActive(true);
			// Paid costs are shown as a gain with a plus sign, formatted from the cash or gold
			// value.
			this.costTitle.text = "+" + Strings.FormatCost(item.cost.cashValue, false);
		}
		else
		{
			this.costGoldIcon.SetActive(true);
			this.costTitle.text = "+" + Strings.FormatCost(item.cost.goldValue, false);
		}

		this.offerCaption.text = item.title;
		this.offerSubCaption.text = item.subTitle;
		this.icon.spriteName = item.iconSprite;
		this.background.color = item.backgroundColor;
		this.buttonCaption.text = item.buttonCaption;
	}

	public void OnClick()
	{
		// Without a handler, clicks are ignored.
		if(this.onClick != null) this.onClick(this, this.item);
	}
}
