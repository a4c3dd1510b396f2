/*
 * Each bottom tab opens the race menu with a fixed tab index: career 0, missions 1, free ride 2,
 * multiplayer 3. When closeCurrentWindow is set, the topmost window is hidden first.
 */
using System;
using UnityEngine;

public class RaceMenuBottomTabsWindowModule : WindowModule
{
    public bool closeCurrentWindow;

    public void SelectCareer()
    {
        SelectTab(0);
    }

    public void SelectMissions()
    {
        SelectTab(1);
    }

    public void SelectFreeRide()
    {
        SelectTab(2);
    }

    public void SelectMultiplayer()
    {
        SelectTab(3);
    }

    private void SelectTab(int index)
    {
        if (closeCurrentWindow == true)
        {
            Window lastWindow = Windows.GetLastWindow();
            if (lastWindow != null)
            {
                lastWindow.Hide();
            }
        }

        Windows.Show(Windows.Type.RaceMenu, index);
    }
}
