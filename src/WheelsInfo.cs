/*
 * Lists wheel options as serialized data: id, share flag, the wheel model object, cost and an icon
 * exposed through GetIcon.
 */
using UnityEngine;
using System;

public class WheelsInfo : ScriptableObject
{
    // INNER TYPES

    [Serializable]
    public class Item
    {
        // VARIABLES
                
        public int id;

        public bool canShare;

        public GameObject model;

        public Cost cost;
        
        [SerializeField] Texture2D icon;
        
        // PUBLIC METHODS
        
        public Texture2D GetIcon()
        {
            return icon;
        }
    };
    
    // VARIABLES

    public Item[] items;
};
