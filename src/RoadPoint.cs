using System;

// A rewind checkpoint on a road block: distance is the part of the block's length (0..1)
[Serializable]
public class RoadPoint
{
    public RoadBlock roadBlock;
    public float distance;
}
