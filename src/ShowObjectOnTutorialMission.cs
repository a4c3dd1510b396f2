/*
 * On each enable, keeps the object active only during a started race whose current mission has
 * tutorial settings.
 */
using UnityEngine;

public class ShowObjectOnTutorialMission : MonoBehaviour
{
    public void OnEnable()
	{
			gameObject.SetActive(RaceController.IsStarted() && Missions.itemInfo != null && Missions.itemInfo.tutorialSettings);
	}
}
