/*
 * Expands or collapses a grid of social buttons on click and turns the arrow 180 degrees with a
 * tween. clicked ignores further clicks until that tween completes.
 */
using UnityEngine;

public class ToggleSocialButtons : MonoBehaviourExt
{
	public Grid grid;
	public Transform arrow;
	public ME.Tweener tweener;
	public float speed = 0.3f;

	private bool opened;
	private bool clicked = false;

	/// <summary>
	/// On re-enable the grid is collapsed, and an arrow left open is turned back instantly, so the
	/// arrow and the opened state match.
	/// </summary>
	public void OnEnable()
	{
		grid.HideAllItems();
		if (opened)
		{
			opened = false;
			arrow.localRotation *= Quaternion.Euler(0f, 0f, 180f);
		}
	}

	public void OnClick()
	{
		if (clicked)
		{
			return;
		}
		
		clicked = true;
		opened = !opened;
		
		Quaternion from = arrow.localRotation;
		// Adds 180 degrees to the current z rotation. For example, the arrow goes from 0 to 180 on
		// the first click, then from 180 to 360 (back to 0) on the next.
		Quaternion to = Quaternion.Euler(new Vector3(from.eulerAngles.x, from.eulerAngles.y, from.eulerAngles.z + 180));
		
		if (opened)
		{
			grid.ShowAllItems();
			grid.UpdateGrid();
		}
		else
		{
			grid.HideAllItems();
			grid.UpdateGrid();
		}
		
		tweener.removeTweens(this);
		tweener.addTween(arrow, speed, from, to)
			.tag(this)
			.onComplete(obj =>
		            {
			clicked = false;
		});
	}
}
