/*
 * Lets the player lift a level requirement by paying gold, 100 per missing level with a minimum of
 * 100. If the gold is there it is spent at once. Otherwise the shop opens with the shortfall and
 * the spend is retried after a purchase. onUnlock runs only when the spend succeeds.
 */
using UnityEngine;
using System;

public class LockedByLevel : MonoBehaviourExt
{
	public UILabel needLevel;
	public UILabel cost;

	int neededLevel;
	Action onUnlock;

	public void Init(int neededLevel, Action onUnlock)
	{
		this.neededLevel = neededLevel;
		needLevel.text = string.Format(Localization.Localize("LockedByLevel.caption"), this.neededLevel);
		cost.text = Strings.FormatCost(GetGoldCost());
		this.onUnlock = onUnlock;
	}

	public void Unlock()
	{
		Cost realCost = new Cost(0, GetGoldCost());

		if (UserData.CanSpend(realCost))
		{
			Unlock_INTERNAL();
		}
		else
		{
			// The shop receives the difference between the player's cash and gold and the price,
			// and its success callback retries the spend.
			WindowsExt.ShowShop(Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), realCost),
				() => {
					Unlock_INTERNAL();
				},
				null
			);
		}
	}

	void Unlock_INTERNAL()
	{
		// The price is recomputed at spend time, so a level gained in the meantime lowers it.
		Cost realCost = new Cost(0, GetGoldCost());

		if (UserData.Spend(realCost))
		{
			if (onUnlock != null)
				onUnlock();
		}
	}

	int GetGoldCost()
	{
		// Needing level 12 at level 9 costs 300; at or above the needed level it still costs 100.
		int delta = neededLevel - UserData.GetLevel();
		if (delta <= 0)
			delta = 1;
		return delta * 100;
	}
}
