/*
 * Manages a four-tab race menu: career, missions, free ride and multiplayer at indices 0 to 3.
 * Each tab's content is instantiated from its assigned prefab the first time that tab is selected.
 * The selected tab is saved in PlayerPrefs and restored when showing ends, unless a tab was passed
 * through OnInit. Connection and fuel events reach the multiplayer controller only while tab 3 is
 * selected. The server connection is dropped on every tab switch, and on hide unless a multiplayer
 * race is starting.
 */
using System;

using UnityEngine;

public class RaceMenuWindowEvent : WindowEvent {
	[Serializable]
	public class Tab {
		public GameObject content;

		public GameObject selected;
		public GameObject notSelected;

		/// <summary>
		/// content is null for tabs not yet loaded, hence the check; selected and notSelected are
		/// used without one.
		/// </summary>
		public void SetActive(bool state) {
			if (content != null) {
				content.SetActive(state);
			}

			selected.SetActive(state);
			notSelected.SetActive(!state);
		}
	}

	public UISprite backgroundBlack;
	public DotsGrid dots;

	public Transform root;

	private bool careerLoaded;
	private bool missionsLoaded;
	private bool freeRideLoaded;
	private bool multiplayerLoaded;

	public CareerController career;
	public GridMissionsList missions;
	public FreeRideController freeRide;
	public MultiplayerController multiplayer;

	public Tab[] tabs;

	private int selectedTabIndex;

	private bool multiplayerStarting;

	/// <summary>
	/// -1 means no tab was requested, so the index saved in PlayerPrefs is used instead.
	/// </summary>
	private int defaultSelectedTab = -1;
	private bool showNextMap;

	/// <summary>
	/// Paired with OnDisable, so a disabled menu receives none of these static events.
	/// </summary>
	public void OnEnable() {
		ServerCommon.onConnectionSuccess += OnConnectionSuccess;
		ServerCommon.onConnectionError += OnConnectionError;
		UserData.onFuelChanged += OnFuelChanged;
	}

	public void OnDisable() {
		ServerCommon.onConnectionSuccess -= OnConnectionSuccess;
		ServerCommon.onConnectionError -= OnConnectionError;
		UserData.onFuelChanged -= OnFuelChanged;
	}

	public override void OnHideStart(Window window) {
		if (!multiplayerStarting) {
			ServerCommon.DropConnection();
		}
	}

	private void OnConnectionError() {
		if (selectedTabIndex == 3) {
			multiplayer.OnConnectionError();
		}
	}

	private void OnConnectionSuccess() {
		if (selectedTabIndex == 3) {
			multiplayer.OnConnectionSuccess();
		}
	}

	private void OnFuelChanged(int fuel, int maxFuel) {
		if (selectedTabIndex == 3) {
			multiplayer.OnFuelChanged(fuel, maxFuel);
		}
	}

	public override void OnInit() {
	}

	/// <summary>
	/// Also sets showNextMap, which is passed to the missions list each time tab 1 is selected. The
	/// argument must be a boxed int, or the cast throws.
	/// </summary>
	public override void OnInit(object selectedTab) {
		this.defaultSelectedTab = (int)selectedTab;
		this.showNextMap = true;
	}

	public override void OnShowEnd(Window window) {
		// Example: with no requested tab and no saved value, tab 1 (missions) opens.
		selectedTabIndex = this.defaultSelectedTab >= 0 ? this.defaultSelectedTab : PlayerPrefs.GetInt("RaceMenu.selectedIndex", 1);
		SelectTab(selectedTabIndex);
	}

	public void SelectCareer() {
		SelectTab(0);
	}

	public void SelectMissions() {
		SelectTab(1);
	}

	public void SelectFreeRide() {
		SelectTab(2);
	}

	public void SelectMultiplayer() {
		SelectTab(3);
	}

	/// <summary>
	/// An index outside 0 to 3 matches no case, but the loop below still deselects every tab.
	/// </summary>
	private void SelectTab(int index) {
		ServerCommon.DropConnection();

		PlayerPrefs.SetInt("RaceMenu.selectedIndex", index);
		selectedTabIndex = index;

		switch (index) {
			case 0:
				CheckLoad(index, () => {
					career.Init();
				});
				break;
			case 1:
				CheckLoad(index, () => {
					missions.Init(showNextMap);
				});
				break;
			case 2:
				CheckLoad(index, () => {
					freeRide.Init();
				});
				break;
			case 3:
				CheckLoad(index, () => {
					multiplayer.Init();
				});
				break;
		}
		
		// Runs after CheckLoad so that the newly selected tab's content is set before it is
		// activated.
		for (int i = 0, count = tabs.Length; i < count; i++) {
			tabs[i].SetActive(index == i);
		}
	}

	private void CheckLoad(int tabIndex, Action onLoaded) {
		switch (tabIndex) {
			case 0:
				if (!careerLoaded) {
					// Replaces the prefab reference with the new instance, so later selections
					// reuse it instead of cloning again.
					career = MonoBehaviourExt.Instantiate<CareerController>(career);
					career.dots = dots;
					career.backgroundBlack = backgroundBlack;
					career.SetParent(root);

					tabs[tabIndex].content = career.gameObject;
				}

				// onLoaded runs on every selection, not just the first, so a tab's Init is called
				// again whenever the tab is reselected.
				onLoaded();
				careerLoaded = true;
				break;
			case 1:
				if (!missionsLoaded) {
					missions = MonoBehaviourExt.Instantiate<GridMissionsList>(missions);
					missions.dots = dots;
					missions.backgroundBlack = backgroundBlack;
					missions.SetParent(root);

					tabs[tabIndex].content = missions.gameObject;
				}

				onLoaded();
				missionsLoaded = true;
				break;
			case 2:
				if (!freeRideLoaded) {
					freeRide = MonoBehaviourExt.Instantiate<FreeRideController>(freeRide);
					freeRide.dots = dots;
					freeRide.backgroundBlack = backgroundBlack;
					freeRide.SetParent(root);

					tabs[tabIndex].content = freeRide.gameObject;
				}

				onLoaded();
				freeRideLoaded = true;
				break;
			case 3:
				if (!multiplayerLoaded) {
					multiplayer = MonoBehaviourExt.Instantiate<MultiplayerController>(multiplayer);
					multiplayer.dots = dots;
					multiplayer.backgroundBlack = backgroundBlack;

					// Only the multiplayer controller is given a reference back to this menu.
					multiplayer.raceMenu = this;

					multiplayer.SetParent(root);

					tabs[tabIndex].content = multiplayer.gameObject;
				}

				onLoaded();
				multiplayerLoaded = true;
				break;
		}
	}

	/// <summary>
	/// Setting multiplayerStarting makes OnHideStart keep the server connection open while the race
	/// starts.
	/// </summary>
	public void StartRaceMultiplayer(Action onFailed) {
		Multiplayer.SetMultiplayerState(Multiplayer.MultiplayerState.MeReadyPressed);

		multiplayerStarting = true;
		RaceController.StartRace(RaceController.RaceType.Multiplayer);
	}
}
