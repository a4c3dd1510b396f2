public static class NumbersExtensions
{
    public static float Abs(this float value)
    {
        return value < 0f ? -value : value;
    }

    // -1, 0 or 1
    public static float Sign(this float value)
    {
        return value > 0f ? 1f : value < 0f ? -1f : 0f;
    }

    public static float Clamped(this float value, float min, float max)
    {
        return value < min ? min : value > max ? max : value;
    }

    public static int Clamped(this int value, int min, int max)
    {
        return value < min ? min : value > max ? max : value;
    }

    // A random value from 0 to max
    public static float Random(this float max)
    {
        return UnityEngine.Random.Range(0f, max);
    }
}
