/*
 * Shows the player's cash on a label: Init writes the stored value through costValueRaw, and later
 * changes go through costValue.
 */
using UnityEngine;

public class CashObserver : MonoBehaviourExt
{
    public UILabel cash;
		
    public void Init()
    {
        OnCashChanged(UserData.GetCash(), true);
    }

    public void OnCashChanged(int value, bool init = false)
    {
        if (init)
        {
            cash.costValueRaw = value;
        }
        else
        {
            cash.costValue = value;
        }
    }
}
