/*
 * Holds conditional dialogs and offers each one to the player. The outer TryToShow reads level,
 * gold and cash once and passes them to every item. An item shows its dialog only if it has one,
 * the level reaches minLevelRequired, cash and gold each reach their minimum, and at least one
 * listed car is bought.
 */
using UnityEngine;
using System;

public class DialogsInfo : ScriptableObject
{
    // INNER TYPES
    
    [Serializable]
    public class Item
    {
        // VARIABLES
        
        public Cost minRequiredResources;
        
        public int[] oneOfCarsRequired;
        
        public int minLevelRequired;
        
        public TaskDialog dialog;
        
        // PUBLIC METHODS
        
        public bool TryToShow(int level, int gold, int cash)
        {
            if (dialog == null)
                return false;
            if (level < minLevelRequired)
                return false;
            if (cash < minRequiredResources.cashValue)
                return false;
            if (gold < minRequiredResources.goldValue)
                return false;
            if (!Cars.IsBoughtOneOf(oneOfCarsRequired))
                return false;
            // Nothing here records that the dialog was shown, so the same call with the same state
            // shows it again.
            WindowsExt.ShowDialog(dialog, false, null);
            return true;
        }
    };
    
    // VARIABLES

    public Item[] items;
    
    // PUBLIC METHODS
    
    public void TryToShow()
    {
        int level = UserData.GetLevel();
        int gold = UserData.GetGold();
        int cash = UserData.GetCash();
        // Results are ignored and the loop never breaks, so several dialogs can be shown in one
        // call.
        foreach (var item in items)
            item.TryToShow(level, gold, cash);
    }
};
