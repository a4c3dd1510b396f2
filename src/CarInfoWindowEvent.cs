/*
 * Shows a car's caption, combo list and bonuses for the car id passed in an Info object. It also
 * lets the player swap the content containers for a history text. historyShown records which view
 * is up: ToggleHistory flips it, and ShowHistory and HideHistory switch the two container sets and
 * the history button states. A missing Info or an unknown car id closes the window.
 */
using UnityEngine;

public class CarInfoWindowEvent : WindowEvent
{
	public GameObject[] historyContainers;
	public GameObject[] contentContainers;

	public UILabel carTitle;
	public UILabel comboHeader;
	public ComboListGrid comboList;
	public GridCarBonuses carBonuses;

	public GameObject historyButtonSelected;
	public GameObject historyButtonUnselected;
	public UILabel historyText;

	public WUIDraggablePanel historyPanel;

	/// <summary>
	/// Init payload: the car to show, plus a flag that picks which localized combo header is used.
	/// </summary>
	public class Info
	{
		public int carId;
		public bool isNew;

		public Info(int carId, bool isNew)
		{
			this.carId = carId;
			this.isNew = isNew;
		}
	}

	private bool historyShown = false;

	public override void OnInit(object fromObject)
	{
		// Reset together with the HideHistory call below, so the first ToggleHistory after
		// reopening shows the history.
		historyShown = false;

		var info = fromObject as Info;
		if (info != null)
		{
			int carId = info.carId;
			CarsInfo.Item carItem = Cars.GetCar(carId);
			if (carItem != null)
			{
				carTitle.text = carItem.fullCaption;
				comboList.OnInit(carId);
				carBonuses.Init(carId);

				comboHeader.text = info.isNew ? Localization.Localize("CarInfo.ComboList.Header.IsNewLabel") : Localization.Localize("CarInfo.ComboList.Header.Label");

				HideHistory();
				bool hasHistory = carItem.HasHistory();
				historyButtonSelected.SetActive(false);
				// HideHistory has just turned the unselected button on; this overrides it so the
				// button appears only when the car has history.
				historyButtonUnselected.SetActive(hasHistory);

				if (hasHistory)
				{
					historyText.text = carItem.history;
				}

				return;
			}
		}

		GetWindow().Close();
	}

	public void ToggleHistory()
	{
		historyShown = !historyShown;

		if (historyShown)
		{
			ShowHistory();
		}
		else
		{
			HideHistory();
		}
	}
	
	private void ShowHistory()
	{
		foreach (var go in historyContainers)
		{
			go.SetActive(true);
		}
		
		foreach (var go in contentContainers)
		{
			go.SetActive(false);
		}

		// Resets the history panel's value to zero and calls its OnEnable by hand, right after its
		// containers were activated.
		historyPanel.SetValue(Vector2.zero);
		historyPanel.OnEnable();

		historyButtonSelected.SetActive(true);
		historyButtonUnselected.SetActive(false);
	}
	
	private void HideHistory()
	{
		foreach (var go in historyContainers)
		{
			go.SetActive(false);
		}
		
		foreach (var go in contentContainers)
		{
			go.SetActive(true);
		}

		historyButtonSelected.SetActive(false);
		historyButtonUnselected.SetActive(true);
	}
}
