/*
 * Shows fuel as localized current/max text and a fill bar; Init pulls the current and maximum
 * values.
 */
using UnityEngine;

public class FuelObserver : MonoBehaviourExt
{
    public UILabel fuel;
    public UISprite fillSprite;

    public void Init()
    {
        OnFuelChanged(UserData.GetFuel(), Fuel.GetFuelMax());
    }

    public void OnFuelChanged(int currentLevel, int maxLevel)
    {
        fuel.text = string.Format(Localization.Localize("Fuel.FromTo.Label"), currentLevel, maxLevel);

        // For example, 3 of 10 gives a fill of 0.3; a maximum of 0 shows an empty bar rather than
        // a NaN or infinite ratio.
        if (maxLevel > 0)
        {
            fillSprite.fillAmount = (float)currentLevel / (float)maxLevel;
        }
        else
        {
            fillSprite.fillAmount = 0;
        }
    }
}
