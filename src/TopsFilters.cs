/*
 * Drives a row of Tops period tabs. Init restores the tab saved for the current Tops key, and
 * every selection shows the chosen tab, hides the previous one and reports the period to the
 * callback. The callback receives the tab index cast to Leaderboard.TopPeriod, so the order of the
 * tabs array must follow that enum.
 */
using UnityEngine;
using System;

public class TopsFilters : MonoBehaviourExt
{
    //==============================================================================
    // Public
    //==============================================================================

    public Tab[] tabs;

    //==============================================================================
    // Private
    //==============================================================================

    Tab lastTab;

    Action<Leaderboard.TopPeriod> onClick;

    //==============================================================================
    // Implementation
    //==============================================================================

    public void Init(Action<Leaderboard.TopPeriod> onClick)
    {
        this.onClick = onClick;
        
        var index = TopsController.GetFilterIndex(TopsWindowEvent.GetCurrentKey());
        
        foreach(var tab in tabs)
        {
            // All tabs are deselected first because lastTab is unknown on the first Init. The
            // following SelectTab also fires the callback with the restored period.
            tab.Deselect();
        }

        SelectTab(index);
    }

    public void SelectAll()
    {
        SelectTab(0);
    }

    public void SelectDay()
    {
        SelectTab(1);
    }

    public void SelectWeek()
    {
        SelectTab(2);
    }

    void SelectTab(int index)
    {
        if(lastTab != null)
        {
            lastTab.Deselect();
        }

        // An index outside the tabs array throws; the three buttons use 0, 1 and 2.
        tabs[index].Select();
        lastTab = tabs[index];

        if(onClick != null)
        {
            onClick((Leaderboard.TopPeriod)index);
        }
    }

    [Serializable]
    public class Tab
    {
        public GameObject selectedContainer;
        public GameObject notSelectedContainer;

        public void Select()
        {
            selectedContainer.SetActive(true);
            notSelectedContainer.SetActive(false);
        }

        public void Deselect()
        {
            selectedContainer.SetActive(false);
            notSelectedContainer.SetActive(true);
        }
    }
}
