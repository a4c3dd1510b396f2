using UnityEngine;

public static class MathX
{
    // The point of index out of count spread over maxAngle degrees of a circle, starting at offsetAngle.
    public static Vector2 ArrangeByCircle(int index, int count, float maxAngle, float radius, float offsetAngle)
    {
        if (count <= 0) return Vector2.zero;

        float angle = (offsetAngle + maxAngle * index / count) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
    }
}
