using System;

// What one race earned: score points, mission stars, cash and experience
[Serializable]
public class RaceResult
{
    public int points;
    public int stars;
    public int cash;
    public int experience;
}
