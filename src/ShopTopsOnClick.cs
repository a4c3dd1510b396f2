/*
 * Opens the tops window for the race type and map given to Init; clicks before Init are ignored.
 */
using UnityEngine;

public class ShopTopsOnClick : MonoBehaviourExt {

    private RaceController.RaceType raceType;
    private int mapId;
    private bool inited;

    public void Init(RaceController.RaceType raceType, int mapId) {
        this.raceType = raceType;
        this.mapId = mapId;
        this.inited = true;
    }

    public void OnClick() {
        if (this.inited == true) {
            WindowsExt.ShowTops(this.raceType, this.mapId);
        }
    }

}
