/*
 * Shows a race's experience points and cash on two labels, and lets the cash label be raised by a
 * delta or reset to zero.
 */
using UnityEngine;

public class FreeRideAward : MonoBehaviourExt {

    public UILabel expreience;
    public UILabel cash;

    public void Init(RaceResult raceResults) {

        this.expreience.costValue = raceResults.points;

        // The cash label may be left unassigned, so Init only sets cash when it exists.
        if (this.cash != null) {
            
            this.cash.costValueRaw = raceResults.cash;

        }

    }
    
    public void AddValue(int delta) {
        
        this.cash.costValue += delta;
        
    }
    
    public void SetToZero() {
        
        this.cash.costValue = 0;
        
    }
    
}
