/*
 * Lists neon options as serialized data: id, share flag, cost, light color and an
 * inspector-assigned icon returned by GetIcon.
 */
using UnityEngine;
using System;

public class NeonsInfo : ScriptableObject
{
    // INNER TYPES
    
    [Serializable]
    public class Item
    {
        // VARIABLES

        public int id;

        public bool canShare;

        public Cost cost;

        public Color color;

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
