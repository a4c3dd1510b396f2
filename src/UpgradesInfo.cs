/*
 * Lists upgradable parts. Each has a localized title and an ordered array of levels, and each
 * level holds a value and a cost.
 */
using UnityEngine;
using System;

public class UpgradesInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        [Serializable]
        public class Upgrade
        {
            public int value;

            public Cost cost;
        };

        // VARIABLES

        public int id;

        public string _title;
        public string title
        {
            get{ return Localization.Localize(_title); }
        }
        
        public Upgrade[] upgrades;
        
        // PUBLIC METHODS
        
        public Upgrade GetUpgrade(int index)
        {
            // An out-of-range index returns null instead of throwing. For example, index 3 of a
            // three-level array returns null, so callers must check the result.
            if (index < 0 || index >= upgrades.Length)
                return null;
            else
                return upgrades[index];
        }
    };
    
    // VARIABLES
    
    public Item[] items;
};
