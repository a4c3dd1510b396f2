/*
 * Unlocks through a special offer: after the offer window reports back, onUnlock runs only if that
 * offer is completed.
 */
using UnityEngine;
using System;

public class LockedByOffer : MonoBehaviourExt
{
	int offerId;
	Action onUnlock;

	public void Init(int offerId, Action onUnlock)
	{
		this.offerId = offerId;
		this.onUnlock = onUnlock;
	}

	public void Unlock()
	{
		WindowsExt.ShowSpecialOffer(offerId, () => {
			Unlock_INTERNAL();
		});
	}

	void Unlock_INTERNAL()
	{
		if (FreeStuff.IsCompleted(offerId))
		{
			if (onUnlock != null)
				onUnlock();
		}
	}
}
