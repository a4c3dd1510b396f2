/*
 * Plays the nitro boost sound and effect at the player's car when collected.
 */
using UnityEngine;

public class NitroBoostItem : BaseBoostItem
{
    public override void OnCollect()
    {
        SoundsManager.PlayNitroBoost();
        EffectsManager.PlayNitroBoost(playerCar.transform);
    }
}
