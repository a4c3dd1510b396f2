/*
 * Lists career stages as serialized data: opponent character, award, bot settings, points target
 * and step time. GetItems returns the array itself, not a copy.
 */
using UnityEngine;
using System;

public class CareerInfo : ScriptableObject
{
    // INNER TYPES
    
    [Serializable]
    public class Item
    {
        public CharacterInfo character;

        public Cost award;

        public MapItemInfo.BotInfo botInfo;

        public int pointsValue = 100;

        public float pointsStepTime = 10f;
    };
    
    // VARIABLES
    
    public Item[] items;

    // PUBLIC METHODS
    
    public Item[] GetItems()
    {
        return items;
    }
};
