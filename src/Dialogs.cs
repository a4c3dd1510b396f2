/*
 * Re-checks whether the dialog info should appear whenever the user's cash, gold or level changes.
 * Its handlers are attached to UserData events only while the component is enabled.
 */
using UnityEngine;

public class Dialogs : MonoBehaviourExt
{
    public DialogsInfo info;

    public void OnEnable()
    {
        UserData.onCashChanged += OnCashChanged;
        UserData.onGoldChanged += OnGoldChanged;
        UserData.onLevelChanged += OnLevelChanged;
    }

    public void OnDisable()
    {
        UserData.onCashChanged -= OnCashChanged;
        UserData.onGoldChanged -= OnGoldChanged;
        UserData.onLevelChanged -= OnLevelChanged;
    }

    /// <summary>
    /// Level, experience and cap are ignored; any change triggers the same show attempt.
    /// </summary>
    public void OnLevelChanged(int level, int exp, int maxExp)
    {
        info.TryToShow();
    }

    public void OnCashChanged(int cash)
    {
        info.TryToShow();
    }

    public void OnGoldChanged(int gold)
    {
        info.TryToShow();
    }
}
