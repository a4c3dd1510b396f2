/*
 * Sets up a tabbed window for inviting and viewing friends. Initialization runs once per instance.
 * It sets up the invite grid, deselects every tab, and then either opens the friends view through
 * WindowsExt or selects the first tab. It then refreshes the invite award. The parameterless init
 * passes the stored flag back in, so after the first run it returns immediately.
 */
using UnityEngine;
using System;

public class InviteFriendsWindowEvent : WindowEvent {

    public InviteFriendsGrid grid;
    public FriendsGrid friendsGrid;
    public Tab[] tabs;
    [NonSerialized]
    Tab lastTab;

    bool selectFriendsTab;

    bool initialized;

    public override void OnInit(object fromObject) {
        // Once initialized, later calls keep the current tab, even if a different flag is passed.
        if(initialized) return;
        grid.OnInit();
        foreach(Tab tab in tabs) {
            tab.Deselect();
        }

        selectFriendsTab = (bool)fromObject;
        if(selectFriendsTab) {
            SelectFriendsTab();
        } else {
            SelectInviteTab();
        }

        InviteFriends.UpdateAward();

        initialized = true;
    }

    public override void OnInit() {
        OnInit(selectFriendsTab);
    }

    public void InviteFriend() {
    }

    public void SelectInviteTab() {
        SelectTab(0);
    }

    public void SelectFriendsTab() {
        WindowsExt.ShowFriends();
    }

    /// <summary>
    /// Index 0 is the invite tab. An index outside tabs throws.
    /// </summary>
    void SelectTab(int index) {
        if(lastTab != null) {
            lastTab.Deselect();
        }
        lastTab = tabs[index];
        lastTab.Select();
    }

    [Serializable]
    public class Tab {
        public GameObject selectedContainer;
        public GameObject notSelectedContainer;
        public GameObject content;
        
        public void Select() {
            selectedContainer.SetActive(true);
            notSelectedContainer.SetActive(false);
            content.SetActive(true);
        }

        public void Deselect() {
            selectedContainer.SetActive(false);
            notSelectedContainer.SetActive(true);
            content.SetActive(false);
        }
    }
}
