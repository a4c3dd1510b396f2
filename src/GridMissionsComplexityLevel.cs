/*
 * Controls the easy, normal and hard tabs for a mission map and tells the mission grid which level
 * to show. SetMapInfo stores the map and forces Init, which unlocks the first tab and selects
 * easy. Each selection writes the tab index to PlayerPrefs under a per-map key and sets
 * Missions.complexityLevel before showing the missions.
 */
using UnityEngine;

public class GridMissionsComplexityLevel : MonoBehaviourExt {

    /// <summary>
    /// A tab keeps its locked flag next to the lock visual, so the Set methods can refuse a locked
    /// level.
    /// </summary>
    [System.Serializable]
    public class Tab {

        public GameObject selectedContainer;
        public GameObject lockContainer;

        public bool locked = false;
        
        public void SetActive(bool state) {

            this.selectedContainer.SetActive(state);
        }

        public void SetLock(bool state) {

            this.locked = state;
            this.lockContainer.SetActive(state);
        }

    }

    public GridMapsMissionItems missionsItems;
    public Tab[] tabs;

    private MapItemInfo mapInfo;
    private bool inited = false;
    
    public void Init(bool forced = false, bool showNextLeague = false) {

        // Init runs only once unless it is forced, and does nothing before a map is set.
        if (this.inited == true && forced == false) return;
        if (this.mapInfo == null) return;

        this.tabs[0].SetLock(false);

        var selectedComplexityLevel = PlayerPrefs.GetInt(string.Format("Missions.selectedIndex.{0}.complexityLevel", this.mapInfo.id), 0);
        if (selectedComplexityLevel < 2 && showNextLeague == true && this.mapInfo.IsAllMissionsCompleted(selectedComplexityLevel) == true) {
            selectedComplexityLevel += 1;
        }
        this.SetEasy();
        this.inited = true;
    }

    public void SetMapInfo(MapItemInfo mapInfo) {

        this.mapInfo = mapInfo;
        this.Init(true);

    }

    private void SetEasy() {

        this.SelectTab(0);
        // Missions.complexityLevel is set first because Show receives it as the level to display.
        Missions.complexityLevel = 0;
        this.missionsItems.Show(Missions.complexityLevel, this.mapInfo);

    }

    private void SetNormal() {

        // A locked level shows a timed warning and keeps the current tab selected.
        if (this.tabs[1].locked == true) {

            WindowsExt.ShowTimedMessage(Localization.Localize("Missions.Locked.Complexity.Normal.Warning.Text"));
            return;

        }

        this.SelectTab(1);
        Missions.complexityLevel = 1;
        this.missionsItems.Show(Missions.complexityLevel, this.mapInfo);

    }

    private void SetHard() {

        if (this.tabs[2].locked == true) {

            WindowsExt.ShowTimedMessage(Localization.Localize("Missions.Locked.Complexity.Hard.Warning.Text"));
            return;

        }

        this.SelectTab(2);
        Missions.complexityLevel = 2;
        this.missionsItems.Show(Missions.complexityLevel, this.mapInfo);

    }

    private void SelectTab(int index) {

        // The choice is saved per map id, then only the matching tab is highlighted.
        PlayerPrefs.SetInt(string.Format("Missions.selectedIndex.{0}.complexityLevel", this.mapInfo.id), index);
        for (int i = 0, cnt = this.tabs.Length; i < cnt; ++i) {
            this.tabs[i].SetActive(index == i);
        }

    }

}
