/*
 * Fills the main task labels with a localized distance and a localized time limit, both formatted
 * from the given numbers.
 */
using UnityEngine;
using ME;

public class MissionInfoMainTask : MonoBehaviourExt {

    public UILabel distance;
    public UILabel time;
    
    public void Init(int distance, int time) {

        this.distance.text = string.Format(Localization.Localize("Missions.MainTask.Distance.Label"), Strings.FormatCost(distance, false));

        this.time.text = string.Format(Localization.Localize("Missions.MainTask.Time.Label"), Strings.SecondsToTime(time));

    }

}
