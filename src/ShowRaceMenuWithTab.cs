/*
 * On click, hides the topmost window if hideCurrent is set and optionally opens the car shop, then
 * opens the race menu on the chosen tab. With showCarShop set, the topmost window is hidden before
 * the shop opens even when hideCurrent is off.
 */
using UnityEngine;

public class ShowRaceMenuWithTab : MonoBehaviourExt
{
	public int tab = 0;
	public bool showCarShop = false;
	public bool hideCurrent = true;

	public void OnClick()
	{
		if(hideCurrent)
		{
			Window window = Windows.GetLastWindow();
			if (window != null)
			{
				window.Hide();
			}
		}
		if(showCarShop)
		{
			if(!hideCurrent)
			{
				Window window = Windows.GetLastWindow();
				if (window != null)
				{
					window.Hide();
				}
			}
			Windows.Show(Windows.Type.CarShop);
		}
		Windows.Show(Windows.Type.RaceMenu, tab);
	}
}
