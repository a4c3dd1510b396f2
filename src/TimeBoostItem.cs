/*
 * Plays the time boost sound and effect at the player's car when collected.
 */
using UnityEngine;

public class TimeBoostItem : BaseBoostItem
{
    public override void OnCollect()
    {
        SoundsManager.PlayTimeBoost();
        EffectsManager.PlayTimeBoost(playerCar.transform);
    }
}
