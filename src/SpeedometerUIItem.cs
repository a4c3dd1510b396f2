/*
 * Writes one integer into its label as plain text.
 */
using UnityEngine;

public class SpeedometerUIItem : MonoBehaviourExt {

	public UILabel value;

	public void Init(int value)
	{
		this.value.text = value.ToString();
	}
}
