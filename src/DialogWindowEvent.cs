/*
 * Plays a TaskDialog one line at a time, adding each line as a new bubble to a grid. Bubbles
 * switch between the left and right templates whenever the speaker changes. Taps, made directly or
 * through window events subscribed while the window is shown, advance to the next line and hide
 * the window after the last one. A line tied to a car, or to a vinyl, colour, wheel or neon item
 * for an owned car, swaps the tap prompt for a car-shop offer and blocks taps until OnAnswerYes or
 * OnAnswerNo. Distance tricks are stopped at init and resumed on hide.
 */
using UnityEngine;

public class DialogWindowEvent : WindowEvent
{
	public DialogItem leftSource;
	public DialogItem rightSource;
	public Grid grid;
	public GameObject tapToContinueContainer;
	public GameObject carShopContainer;
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	private bool waitForAnswer = false;
	private int currentIndex = 0;
	private TaskDialog.Item[] items;
	/// <summary>
	/// Counts speaker changes; its parity picks the left (even) or right (odd) bubble template.
	/// </summary>
	private int sideIndex = 0;
	private DialogItem prevItem = null;
	
	/// <summary>
	/// Offer targets. -1 means none, and OnAnswerYes forwards only positive values.
	/// </summary>
	private int carId = -1;
	private int vinylId = -1;
	private int wheelId = -1;
	private int neonId = -1;
	private int colorId = -1;
	
	public override void OnInit(object dialogData)
	{
		tapToContinueContainer.SetActive(true);
		carShopContainer.SetActive(false);
		
		TaskDialog data = dialogData as TaskDialog;
		// The init object is cast with "as" and used without a null check, so it must be a
		// TaskDialog.
		items = data.items;

		RaceController.StopDistanceTrick();
		
		if (items != null && items.Length > 0)
		{
			ShowItem(currentIndex);
		}
		else
		{
			GetWindow().Hide();
		}
	}
	
	public override void OnShowStart(Window window)
	{
		GetWindow().OnEvent += OnEvent;
	}
	
	public override void OnHideStart(Window window)
	{
		RaceController.ResumeDistanceTrick();
		
		GetWindow().OnEvent -= OnEvent;
		// Raised without a null check, so the window must define an "OnClose" event.
		GetWindow().GetEvent("OnClose").Raise(0);
	}
	
	private void OnEvent(Window window, GameObject gameObject)
	{
		OnTap();
	}

	//tap in window
	public void OnTap()
	{
		if (waitForAnswer)
		{
			return;
		}
		
		if (!ShowNext())
		{
			GetWindow().Hide();
		}
	}
	
	/// <summary>
	/// Advances before checking. With 3 items, after index 2 currentIndex becomes 3 and this
	/// returns false, so the window hides.
	/// </summary>
	public bool ShowNext()
	{
		currentIndex++;
		
		if (currentIndex >= items.Length)
		{
			return false;
		}
		
		ShowItem(currentIndex);
		
		return true;
	}

	public void OnAnswerYes()
	{
		waitForAnswer = false;
		// Closes every window, this one included, then opens the car shop and raises one event for
		// each target id that is set.
		Windows.CloseAllWindows();

		Window window = Windows.Show(Windows.Type.CarShop);
	
		if (carId > 0)
		{
			var evt = window.GetEvent("ShowCar");
			if (evt != null)
				evt.Raise(carId);
		}
		
		if (vinylId > 0)
		{
			var evt = window.GetEvent("ShowVinyl");
			if (evt != null)
				evt.Raise(vinylId);
		}
		
		if (colorId > 0)
		{
			var evt = window.GetEvent("ShowColor");
			if (evt != null)
				evt.Raise(colorId);
		}
		
		if (wheelId > 0)
		{
			var evt = window.GetEvent("ShowWheel");
			if (evt != null)
				evt.Raise(wheelId);
		}
		
		if (neonId > 0)
		{
			var evt = window.GetEvent("ShowNeon");
			if (evt != null)
				evt.Raise(neonId);
		}
	}

	public void OnAnswerNo()
	{
		waitForAnswer = false;
		tapToContinueContainer.SetActive(true);
		
		OnTap();
	}

	private void ShowHideCarId(int carId)
	{
		// The offer is suppressed while a race is starting or running. Any carId ≤ 0 also restores
		// the plain tap prompt.
		bool isRaceStarted = RaceController.IsStarted() || RaceController.IsStarting ();

		if (carId > 0 && !isRaceStarted)
		{
			carShopContainer.SetActive(true);
			tapToContinueContainer.SetActive(false);
			
			this.carId = carId;
			waitForAnswer = true;
		}
		else
		{
			carShopContainer.SetActive(false);
			tapToContinueContainer.SetActive(true);
			waitForAnswer = false;
		}
	}

	public void ShowItem(int index)
	{
		if(this == null)
			return;
		TaskDialog.Item item = items[index];

		if (prevItem != null)
		{
			// prevItem is the previous bubble instance. For speakers A, A, B, sideIndex goes 0, 0,
			// 1, which gives left, left, right.
			if (item.GetCharacterId() != prevItem.GetId())
			{
				sideIndex++;
			}
		}
		
		int currentSide = sideIndex % 2;
		DialogItem source = null;
		
		if (currentSide == 0)
		{
			source = leftSource;
		}
		else
		{
			source = rightSource;
		}
		
		DialogItem gridItem = DialogItem.Instantiate(source);
		gridItem.SetParent(grid.transform);
		gridItem.name = "Item" + index.ToString("00000");
		gridItem.Init(item.GetCharacterId(), prevItem, item.GetAvatarLarge(), item.GetTitle(), item.GetText());
		gridItem.SetAlpha(1f);
		
		int itemCarId = item.GetCarId();

		// Clears the previous line's targets before ShowHideCarId or the search below may set new
		// ones.
		carId = vinylId = wheelId = neonId = colorId = -1;
		ShowHideCarId(itemCarId);
		
		// With no direct car id, the owned cars are searched in order. The first car with a vinyl
		// item is taken; failing that, a colour, then a wheel, then a neon item. Only that one
		// kind is stored, and the offer opens for that car.
		if (itemCarId <= 0)
		{
			int[] playerCarIds = Cars.GetBoughtItemsIds();

			foreach (int playerCarId in playerCarIds)
			{
				bool found = false;

				int vinylId = item.GetCarVinylItem(playerCarId);

				if (vinylId == -1)
				{
                    int colorId = item.GetCarColorItem(playerCarId);

					if (colorId == -1)
					{
						int wheelId = item.GetCarWheelItem(playerCarId);

						if (wheelId == -1)
						{
							int neonId = item.GetCarNeonItem(playerCarId);

							if (neonId != -1)
							{
								this.neonId = neonId;

								found = true;
							}
						}
						else
						{
							this.wheelId = wheelId;
							found = true;
						}
					}
					else
					{
						this.colorId = colorId;
						found = true;
					}
				}
				else
				{
					this.vinylId = vinylId;
					found = true;
				}

	            if (found)
				{
					ShowHideCarId(playerCarId);
					break;
				}
			}
		}
		
		// A non-free award is shown and added to the user's data each time a line carrying it is
		// displayed.
		Cost cost = item.GetAward();

		if (cost.IsFree() == false)
		{
			WindowsExt.ShowAward(cost);
			
			UserData.AddAward(cost);
		}

		// Stored after Init, so the next bubble receives this one as its previous item and speaker
		// comparison.
		prevItem = gridItem;
		
		grid.AddGridItem(gridItem.transform);
		grid.UpdateGrid();
	}
}
