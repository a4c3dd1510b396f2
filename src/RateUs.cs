/*
 * Shows the rate-us window until SetUsed stores the used state in UserData. After that, TryToShow
 * does nothing.
 */
using UnityEngine;

public class RateUs : MonoBehaviourExt
{
    public static void TryToShow()
    {
        if(IsUsed() == false)
        {
            Windows.Show(Windows.Type.RateUs);
        }
    }

    public static void SetUsed()
    {
        UserData.SetRateUsState(true);
    }

    public static bool IsUsed()
    {
        return UserData.GetRateUsState();
    }
}
