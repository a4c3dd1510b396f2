/*
 * Runs the opponent-matching panel. StartMatching stores fuel, cost, type and map, and stops any
 * earlier matching. If the player can pay and has fuel, it asks the server for an opponent;
 * otherwise it shows a need-fuel or need-money panel. Server callbacks fill in the opponent's
 * details or the ready mark. On failure they set flags that Update turns into a retry one second
 * later. Buy opens the shop for the missing amount and restarts matching from the shop's callback.
 */
using System;
using System.Collections;

using UnityEngine;

public class MultiplayerOpponentItem : MonoBehaviourExt
{
	public ME.Tweener tweener;

	public Transform goContainer;
	
	public GameObject checkedContainer;
	public GameObject notCheckedContainer;
	public GameObject otherReadyContainer;

    public UITexture VIP;
    
    /// NEED MONEY ONLY
    public GameObject needFuelContainer;
	public GameObject needMoneyContainer;
	public MultiplayerCost needMoney;

	/// MATCHING
	public MultiplayerCost money;

	public GameObject content;
	public Loader loader;
	public GameObject infoContainer;
	public UITexture avatar;
	public UILabel username;
	public UILabel car;
	public  GameObject buttonContainer;
	public GameObject refreshButtonContainer;

	/// <summary>
	/// This is the fuel level saved at the last StartMatching, which OnFuelChanged compares against
	/// to detect a rise from zero.
	/// </summary>
	int currentFuel;
	Cost cost;
	MultiplayerController.Type type;
	MapItemInfo mapInfo;
	/// <summary>
	/// The failure callback sets this flag and Update reads it, so the retry coroutine is started
	/// from Update rather than from inside the server callback.
	/// </summary>
	bool needRefresh;
	bool needRefreshSilent;

	public void StartMatching(MultiplayerController.Type type, MapItemInfo mapInfo)
	{
		var cost = mapInfo.GetMultiplayerCost();
		currentFuel = UserData.GetFuel();
		needRefresh = false;
		needRefreshSilent = false;
		this.type = type;
		this.mapInfo = mapInfo;
		this.cost = cost;
		ServerCommon.StopMatching();
		// This cancels a pending RefreshOpponent, so an older retry cannot start a second matching
		// on top of this one.
		StopAllCoroutines();
		if (UserData.CanSpend(cost) && currentFuel > 0) {
			needFuelContainer.SetActive(false);
			content.SetActive(true);
			needMoneyContainer.SetActive(false);
			needMoney.Hide();
			money.Show(cost);
			UpdateOpponent(false);
		} else {
            // Fuel is checked before money, so with zero fuel the need-fuel panel shows even when
            // the cost is also unaffordable.
            if (currentFuel == 0) {
                content.SetActive(false);
                needMoneyContainer.SetActive(false);
                needFuelContainer.SetActive(true);
            } else {
                needFuelContainer.SetActive(false);
                content.SetActive(false);
                needMoneyContainer.SetActive(true);
                money.Hide();
                needMoney.Show(cost);
            }
		}
	}

	public void OnFuelChanged(int fuel, int fuelMax)
	{
		// Matching restarts only when fuel rises from exactly zero. A null mapInfo means
		// StartMatching has never run, so there is nothing to restart.
		if (currentFuel == 0 && fuel > 0) {
			if (mapInfo != null) {
				StartMatching(type, mapInfo);
			}
		}
	}

	public void SetOtherNotPreReady()
	{
		otherReadyContainer.SetActive(false);
	}

	public void SetOtherPreReady()
	{
		otherReadyContainer.SetActive(true);
	}

	public void SetChecked()
	{
		// Removing tweens tagged with this item keeps an earlier spin's onComplete from
		// overwriting the new checked state.
		tweener.removeTweens(this);
		tweener.addTweenZRotation(goContainer, 0.3f, 0f, 360f)
			.tag(this)
			.ease(ME.Ease.OutBounce)
			.onComplete(obj => {
				checkedContainer.SetActive(true);
				notCheckedContainer.SetActive(false);
			});
	}

	public void SetNotChecked()
	{
		tweener.removeTweens(this);
		tweener.addTweenZRotation(goContainer, 0.3f, 0f, 360f)
			.tag(this)
			.ease(ME.Ease.OutBounce)
			.onComplete(obj => {
				notCheckedContainer.SetActive(true);
				checkedContainer.SetActive(false);
			});
	}

	IEnumerator RefreshOpponent(bool silent)
	{
		yield return new WaitForSeconds(1f);
		UpdateOpponent(silent);
	}

	void UpdateOpponent(bool silent)
	{
		// Silent retries leave the current opponent view in place and keep the loader hidden.
		if (!silent) {
			loader.Show();
			buttonContainer.SetActive(false);
			infoContainer.SetActive(false);
		    refreshButtonContainer.SetActive(false);
		}

		SetOtherNotPreReady();
		SetNotChecked();
		Multiplayer.SetMultiplayerState(Multiplayer.MultiplayerState.Matching);
		Multiplayer.type = type;
		ServerCommon.StartMatching(type, playerInfo => {
			if (this == null) return;

			loader.Hide();

		    Multiplayer.tempMatchingOpponent = playerInfo;

            var carItem = Cars.GetCar(playerInfo.carId);

            UITexture.SetTexture(avatar, playerInfo.avatar);
			username.text = playerInfo.username;
		    

            VIP.gameObject.SetActive(playerInfo.vipStatus);
		    car.text = carItem.fullCaption;
            refreshButtonContainer.SetActive(true);
			buttonContainer.SetActive(true);
			infoContainer.SetActive(true);
            
			SetNotChecked();
		}, () => {
			if (this == null) return;
			
			SetNotChecked();
			needRefresh = true;
			needRefreshSilent = silent;
		}, () => {
			if (this == null) return;

			SetOtherPreReady();
		});
	}

	public void Update()
	{
		if (needRefresh) {
			needRefresh = false;
			StartCoroutine(RefreshOpponent(needRefreshSilent));
		}
	}
	
	public void Buy()
	{
		// The shop is given the difference between the player's current cash and gold and the
		// stored matching cost.
		WindowsExt.ShowShop(Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), cost), () => {
			StartMatching(type, mapInfo);
		}, null);
	}
}
