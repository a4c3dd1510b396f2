/*
 * Fills an award popup from a Cost passed as the init object, showing the cash row and the gold
 * row only for the currencies that cost carries. A null or free cost hides the window instead.
 */
using UnityEngine;

public class AwardInfoWindowEvent : WindowEvent
{
	public GameObject cashContainer;
	public GameObject goldContainer;
	public Grid grid;
	public UILabel cashValue;
	public UILabel goldValue;

	public override void OnInit(object fromObject)
	{
		Cost cost = fromObject as Cost;

		if (cost != null && !cost.IsFree())
		{
			if (cost.IsCash())
			{
				cashContainer.SetActive(true);
				cashValue.text = Strings.FormatCost(cost.cashValue, false);
			}
			else
			{
				cashContainer.SetActive(false);
			}

			if (cost.IsGold())
			{
				goldContainer.SetActive(true);
				goldValue.text = Strings.FormatCost(cost.goldValue, false);
			}
			else
			{
				goldContainer.SetActive(false);
			}
		
			// Runs after both containers are toggled, so the layout sees the final set of active
			// rows.
			grid.UpdateGrid();
		}
		else
		{
			GetWindow().Hide();
		}
	}
}
