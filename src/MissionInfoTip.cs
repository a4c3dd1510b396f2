/*
 * Shows a random tip for a mission, or hides itself when the mission has no tip.
 */
using UnityEngine;

public class MissionInfoTip : MonoBehaviourExt {

    public UILabel text;

    public void Init(MapItemInfo.Mission.Item item) {

        var tip = item.GetRandomTip();
        if (tip == null) {

            this.gameObject.SetActive(false);
            return;

        }

        this.text.text = tip.GetText();

    }
    
}
