/*
 * Header row for a car not yet owned, inserting the car's full caption into the localized
 * template.
 */
using UnityEngine;

public class ComboListCarLockedHeader : GridItem
{
    public UILabel label;

    public void Init(CarsInfo.Item carInfo)
    {
        label.text = string.Format(Localization.Localize("ComboList.List.CarLocked.Header.Label"), carInfo.fullCaption);
    }
}
