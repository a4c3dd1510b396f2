/*
 * Shows the fuel tank: a gauge arrow, a "current of max" label, a time-until-refill label, and
 * options to refill for gold or watch a video for fuel. While the window is enabled it follows
 * UserData.onFuelChanged. Each change resets the full state and the refill price, which is one
 * gold per missing unit. Update refreshes the timer text each frame until the tank is full.
 */
using UnityEngine;

public class FuelWindowEvent : WindowEvent
{
	/// <summary>
	/// The arrow's Z angle: x is used at empty and y at full.
	/// </summary>
	public Vector2 arrowClamp = new Vector2 (55f, -55f);
	public Transform arrowPivot;
	public GameObject notFullContainer;
	public GameObject fullContainer;
	public UILabel tankage;
	public UILabel refillForGold;
	public UILabel timer;

	private bool isFull = false;
	private int refillCost = 0;

	public void OnEnable ()
	{
		UserData.onFuelChanged += OnFuelChanged;
	}
	
	public void OnDisable ()
	{
		UserData.onFuelChanged -= OnFuelChanged;
	}

	public override void OnInit ()
	{
		// Fills the timer before the first frame, then draws the current fuel state.
		Update ();
		OnFuelChanged (UserData.GetFuel (), Fuel.GetFuelMax ());
	}

	public void OnRefillForGold ()
	{
		// If gold is short, the shop opens for the shortfall, and after a purchase the refill is
		// tried once more.
		if (!RefillForGold ()) {
			Cost cost = Cost.GetDeltaCostBetween (new Cost (UserData.GetCash (), UserData.GetGold ()), new Cost (0, refillCost));
			WindowsExt.ShowShop (cost, delegate {
				RefillForGold ();
			}, null);
		}
	}

	private bool RefillForGold ()
	{
		// A full tank gives a zero cost, and a level above max gives a negative one; neither
		// spends or refills.
		if (refillCost > 0) {
			int gold = UserData.GetGold ();
			if (gold >= refillCost) {
				UserData.SubGold (refillCost);
				UserData.RefillFuel ();
				GoogleAnalytics.ShopEvents.PurchaseFuelGold ();
				return true;
			}
		}
		
		return false;
	}

	public void OnWatchVideo ()
	{
		VideoService.ShowVideo (delegate {
			// Adds a fixed 3 units of fuel per video.
			UserData.AddFuel (3);
			GoogleAnalytics.ShopEvents.PurchaseFuelVideo ();
		});
	}

	public void Update ()
	{
		if (!isFull) {
			timer.text = Fuel.GetTimeString ();
		}
	}

	private void OnFuelChanged (int current, int max)
	{
		notFullContainer.SetActive (false);
		fullContainer.SetActive (false);
		// Mathf.Lerp clamps progress to 0..1. For example, 6 of 10 gives 0.6, so the angle is 55 -
		// 110 × 0.6 = -11.
		SetArrow ((float)current / max);
		tankage.text = string.Format (Localization.Localize ("Fuel.FromTo.Label"), current, max);

		isFull = current >= max;
		// The price equals the missing units, for example 10 - 6 = 4 gold.
		refillCost = max - current;

		if (isFull) {
			timer.text = "00:00";
			notFullContainer.SetActive (false);
			fullContainer.SetActive (true);
		} else {
			notFullContainer.SetActive (true);
			fullContainer.SetActive (false);
		}

		refillForGold.text = string.Format (Localization.Localize ("Buttons.RefillForGold.Label"), refillCost);
	}
	
	private void SetArrow (float progress)
	{
		float angle = Mathf.Lerp (arrowClamp.x, arrowClamp.y, progress);
		arrowPivot.localEulerAngles = new Vector3 (0, 0, angle);
	}
}
