/*
 * Describes one combo as a fixed sequence of task ids with a point reward and a localized title.
 * It checks a player's list of task ids against that sequence. StartWith checks only the first id,
 * and when a car is linked to the combo it also requires that car to be bought. IsValid treats the
 * list as a partial prefix, and IsCompleted checks the whole sequence against the start of the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboInfo : ScriptableObject
{
    //---------------------------------------------------------------
    [SerializeField] private string title;
    [SerializeField] private int points;
    /// <summary>
    /// The ordered sequence that a player's task ids are compared against, position by position.
    /// </summary>
    [SerializeField] private TaskInfo.Id[] ids;
    public ColoredHeader gameHeader;

    //---------------------------------------------------------------
    public int GetPoints()
    {
        return points;
    }

    //---------------------------------------------------------------
    public string GetTitle()
    {
        return Localization.Localize(title);
    }

    //---------------------------------------------------------------
    public bool StartWith(TaskInfo.Id id)
    {
        if (ids.Length == 0)
        {
            return false;
        }
        if (ids[0] == id)
        {
            CarsInfo.Item car = Cars.GetCarByCombo(this);
            if (car != null)
            {
                return Cars.IsBought(car);
            }
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------
    public bool IsValid(List<TaskInfo.Id> ids)
    {
        // A list longer than the sequence can't be a prefix, so sequence [A,B] with list [A,B,C]
        // fails here, while an empty list passes.
        if (ids.Count > this.ids.Length)
        {
            return false;
        }
        for (int i = 0, imax = ids.Count; i < imax; ++i)
        {
            if (i >= this.ids.Length)
            {
                break;
            }
            if (this.ids[i] != ids[i])
            {
                return false;
            }
        }
        return true;
    }

    //---------------------------------------------------------------
    public bool IsCompleted(List<TaskInfo.Id> ids)
    {
        // Unlike IsValid, extra ids after the sequence are allowed: sequence [A,B] with list
        // [A,B,C] counts as completed, and an empty sequence counts as completed for any list.
        int count = this.ids.Length;
        if (count > ids.Count)
        {
            return false;
        }
        for (int i = 0; i < count; ++i)
        {
            if (this.ids[i] != ids[i])
            {
                return false;
            }
        }
        return true;
    }

    //---------------------------------------------------------------
    public int GetLength()
    {
        return ids.Length;
    }

    //---------------------------------------------------------------
    public TaskInfo.Id[] GetItems()
    {
        return ids;
    }
}
