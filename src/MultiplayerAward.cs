/*
 * Shows race experience and cash, and animates the cash label toward each new value it is given.
 */
using UnityEngine;
using ME;

public class MultiplayerAward : MonoBehaviourExt {

    public UILabel expreience;
    public UILabel cash;

    private int currentValue;

    public void Init(RaceResult raceResults) {

        this.currentValue = raceResults.cash;
        this.expreience.text = Strings.FormatCost(raceResults.points, false);
        this.cash.text = Strings.FormatCost(this.currentValue, false);

    }
    
    public void SetValue(int newValue) {
        
        TweenerGlobal.instance.removeTweens(this);
        // Counts from the last target to the new one over half a second, rounding each step.
        // currentValue jumps to the target at once, so a call made mid-animation starts from that
        // target.
        TweenerGlobal.instance.addTween(this.cash, 0.5f, this.currentValue, newValue).tag(this).onUpdate((obj, value) => {
        
            if (obj != null) {

                obj.text = Strings.FormatCost(Mathf.RoundToInt(value), false);

            }

        });
        this.currentValue = newValue;
        
    }
    
}
