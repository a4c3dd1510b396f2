/*
 * Opens the game pause window first, then the settings window.
 */
using UnityEngine;

public class ShowSettingsAndPauseGameOnClick : MonoBehaviourExt
{
	public void OnClick()
	{
		Windows.Show(Windows.Type.GamePause);
		Windows.Show(Windows.Type.Settings);
	}
}
