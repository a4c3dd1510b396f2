using UnityEngine;

public static class RSFormulas
{
    /// <summary>
    /// Divides points by 20 and rounds down; for example, 59 points give 2.
    /// </summary>
    public static int GetCashFromPoints(int points)
    {
        return Mathf.FloorToInt(points / 20f);
    }
}
