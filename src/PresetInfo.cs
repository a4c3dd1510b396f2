/*
 * Describes a traffic preset as items placed at positions on lanes, together with a lane layout
 * reference and a length value. GetItems orders the items by position, and GetItemsOnLane filters
 * them by lane index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresetInfo : ScriptableObject
{
    public TrafficLanesInfo lanesInfo;

    [HideInInspector] public float presetLength = 0.0f;
    public Item[] items;

    //---------------------------------------------------------------
    public IEnumerable<Item> GetItems()
    {
        // Sorts the stored array in place with the largest position first, so positions 10, 30, 20
        // become 30, 20, 10; the swapped parameter names are what give the descending order.
        System.Array.Sort(items, (Item b, Item a) => {
            return 
                a.position == b.position ?
                0 :
                (int) NumbersExtensions.Sign(a.position - b.position);
        });
        return items;
    }

    //---------------------------------------------------------------
    public IEnumerable<Item> GetItemsOnLane(int index)
    {
        if (items == null)
        {
            items = new Item[0];
        }
        // The filter is deferred, so the array is read only when the result is enumerated. Items
        // left at the default lane index -1 match only a request for lane -1.
        return items.Where(item => item.laneIndex == index);
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class Item
    {
        public int laneIndex = -1;
        public float speed = 0.0f;
        public bool overrideLaneSpeed = false;
        public PresetsPreferences.PresetType presetType;
        public float position = 0.0f;

        //---------------------------------------------------------------
        public float GetLength()
        {
            return presetType.length;
        }

        //---------------------------------------------------------------
        public PresetsPreferences.PresetType.Type GetPresetType()
        {
            return presetType.type;
        }
    }
}
