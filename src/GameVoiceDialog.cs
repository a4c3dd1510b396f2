/*
 * Groups localized voice lines under an id, decides whether the dialog may play, and records the
 * play for dialogs meant to be shown once.
 */
using UnityEngine;

public class GameVoiceDialog: ScriptableObject
{
    //---------------------------------------------------------------
    public int id;
    public TaskDialog.ShowType showType;
    public Item[] items;

    //---------------------------------------------------------------
    public bool IsValid()
    {
        // A show-once dialog is blocked only when the dialog setting is off and user data says it
        // was already shown; with the setting on, it always plays again.
        if (showType == TaskDialog.ShowType.Once && !Settings.IsShowDialogs())
        {
            bool shown = UserData.IsGameVoiceShown(id);
            if (shown)
            {
                return false;
            }
        }
        return true;
    }
    
    //---------------------------------------------------------------
    public void RegisterShown()
    {
        // Other show types are never recorded, so IsValid never blocks them.
        if (showType == TaskDialog.ShowType.Once)
        {
            UserData.SetGameVoiceShown(id);
        }
    }

    public Item[] GetItems()
    {
        return items;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class Item
    {
        public string text;

        public string GetText()
        {
            return Localization.Localize(text);
        }
    }

}
