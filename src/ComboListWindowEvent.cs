/*
 * Initialises the combo designations grid and the combo list, passing 0 as the list's id.
 */
using UnityEngine;

public class ComboListWindowEvent : WindowEvent
{
	public ComboDesignationGrid designationsGrid;
	public ComboListGrid comboListGrid;

	public override void OnInit()
	{
		designationsGrid.OnInit();
		comboListGrid.OnInit(0);
	}
}
