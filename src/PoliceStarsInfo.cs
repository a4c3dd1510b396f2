/*
 * Stores one number per police star level, with five levels by default on a new asset, and gives
 * bounds-checked access by index.
 */
using UnityEngine;

public class PoliceStarsInfo: ScriptableObject
{
    //---------------------------------------------------------------
    public int[] stars = new int[5];

    //---------------------------------------------------------------
    public int GetLength()
    {
        return stars.Length;
    }

    //---------------------------------------------------------------
    public int GetStarCount(int starIndex)
    {
        // An out-of-range index returns -1 instead of throwing.
        if (starIndex >= stars.Length || starIndex < 0)
        {
            return -1;
        }
        return stars[starIndex];
    }

    //---------------------------------------------------------------
    public int VerifyStarIndex(int starIndex)
    {
        // Clamps into range: with five levels, -2 becomes 0 and 7 becomes 4. With an empty array
        // the result is -1.
        if (starIndex < 0)
        {
            starIndex = 0;
        }
        if (starIndex >= stars.Length)
        {
            starIndex = stars.Length - 1;
        }
        return starIndex;
    }
}
