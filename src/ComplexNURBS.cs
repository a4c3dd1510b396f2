using UnityEngine;

// Road spline: a clamped NURBS curve over control points given in the object's space, walked by distance along it.
// Distances before the start or past the end go on along the end tangents.
public class ComplexNURBS : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];
    public float[] weights = new float[0];
    public int degree = 3;
    public int samplesPerPoint = 16;

    private Vector3[] preparedPoints;
    private float[] knots;
    private float[] sampleParameters;
    private float[] sampleDistances;
    private float totalLength;

    private float[] bufferX, bufferY, bufferZ, bufferW;

    public float length
    {
        get
        {
            Prepare();
            return totalLength;
        }
    }

    public Vector3 CalculatePointByDistance(float distance)
    {
        int pivot = 0;
        return transform.TransformPoint(LocalPointByDistance(distance, ref pivot));
    }

    public Quaternion CalculateRotationByDistance(float distance)
    {
        int pivot = 0;
        return transform.rotation * LookRotation(LocalTangentByDistance(distance, ref pivot));
    }

    public void CalculateTransformByDistance(float distance, Transform target)
    {
        Vector3 position;
        Quaternion rotation;
        int pivot = 0;
        CalculateTransformByDistance(distance, out position, out rotation, ref pivot);

        target.position = position;
        target.rotation = rotation;
    }

    // pivot: the sample span found last time, where the search starts (callers keep one per walker)
    public void CalculateTransformByDistance(float distance, out Vector3 position, out Quaternion rotation, ref int pivot)
    {
        position = transform.TransformPoint(LocalPointByDistance(distance, ref pivot));
        rotation = transform.rotation * LookRotation(LocalTangentByDistance(distance, ref pivot));
    }

    private static Quaternion LookRotation(Vector3 tangent)
    {
        if (tangent.sqrMagnitude < 1e-8f)
        {
            return Quaternion.identity;
        }
        return Quaternion.LookRotation(tangent, Vector3.up);
    }

    private Vector3 LocalPointByDistance(float distance, ref int pivot)
    {
        Prepare();

        if (points.Length == 0)
        {
            return Vector3.zero;
        }
        if (distance < 0f)
        {
            return Evaluate(0f) + EndTangent(false) * distance;
        }
        if (distance > totalLength)
        {
            return Evaluate(1f) + EndTangent(true) * (distance - totalLength);
        }
        return Evaluate(ParameterByDistance(distance, ref pivot));
    }

    private Vector3 LocalTangentByDistance(float distance, ref int pivot)
    {
        Prepare();

        if (points.Length < 2)
        {
            return Vector3.forward;
        }
        if (distance <= 0f)
        {
            return EndTangent(false);
        }
        if (distance >= totalLength)
        {
            return EndTangent(true);
        }

        float step = Mathf.Min(0.5f, totalLength * 0.001f);
        float from = Mathf.Max(0f, distance - step);
        float to = Mathf.Min(totalLength, distance + step);
        Vector3 tangent = Evaluate(ParameterByDistance(to, ref pivot)) - Evaluate(ParameterByDistance(from, ref pivot));
        return tangent.normalized;
    }

    private Vector3 EndTangent(bool end)
    {
        if (points.Length < 2)
        {
            return Vector3.forward;
        }
        // a clamped curve leaves its first point towards the second and reaches its last from the one before
        int last = points.Length - 1;
        Vector3 tangent = end ? points[last] - points[last - 1] : points[1] - points[0];
        if (tangent.sqrMagnitude < 1e-8f)
        {
            int count = sampleParameters.Length;
            tangent = end
                ? Evaluate(1f) - Evaluate(sampleParameters[count - 2])
                : Evaluate(sampleParameters[1]) - Evaluate(0f);
        }
        return tangent.normalized;
    }

    private float ParameterByDistance(float distance, ref int pivot)
    {
        int last = sampleDistances.Length - 2;
        int i = Mathf.Clamp(pivot, 0, last);

        while (i < last && sampleDistances[i + 1] < distance)
        {
            i++;
        }
        while (i > 0 && sampleDistances[i] > distance)
        {
            i--;
        }
        pivot = i;

        float span = sampleDistances[i + 1] - sampleDistances[i];
        float t = span > 0f ? (distance - sampleDistances[i]) / span : 0f;
        return Mathf.Lerp(sampleParameters[i], sampleParameters[i + 1], t);
    }

    // Knots and the table of distances along the curve, made once for the points
    private void Prepare()
    {
        if (points == null)
        {
            points = new Vector3[0];
        }
        if (preparedPoints == points && knots != null)
        {
            return;
        }
        preparedPoints = points;

        int n = points.Length - 1;
        int p = Mathf.Clamp(degree, 1, Mathf.Max(1, n));
        knots = new float[n + p + 2];
        for (int i = 0; i < knots.Length; ++i)
        {
            if (i <= p)
            {
                knots[i] = 0f;
            }
            else if (i >= n + 1)
            {
                knots[i] = 1f;
            }
            else
            {
                knots[i] = (float)(i - p) / (n - p + 1);
            }
        }

        bufferX = new float[p + 1];
        bufferY = new float[p + 1];
        bufferZ = new float[p + 1];
        bufferW = new float[p + 1];

        int samples = Mathf.Max(2, Mathf.Max(1, samplesPerPoint) * Mathf.Max(1, n)) + 1;
        sampleParameters = new float[samples];
        sampleDistances = new float[samples];
        totalLength = 0f;

        if (n < 1)
        {
            for (int i = 0; i < samples; ++i)
            {
                sampleParameters[i] = (float)i / (samples - 1);
            }
            return;
        }

        Vector3 previous = Evaluate(0f);
        for (int i = 1; i < samples; ++i)
        {
            float t = (float)i / (samples - 1);
            Vector3 point = Evaluate(t);
            totalLength += (point - previous).magnitude;
            sampleParameters[i] = t;
            sampleDistances[i] = totalLength;
            previous = point;
        }
    }

    // de Boor's algorithm in homogeneous coordinates
    private Vector3 Evaluate(float t)
    {
        int n = points.Length - 1;
        if (n < 0)
        {
            return Vector3.zero;
        }
        if (n == 0)
        {
            return points[0];
        }

        int p = bufferX.Length - 1;
        t = Mathf.Clamp01(t);

        int k = n;
        if (t < 1f)
        {
            k = p;
            while (k < n && knots[k + 1] <= t)
            {
                k++;
            }
        }

        for (int j = 0; j <= p; ++j)
        {
            int index = j + k - p;
            float w = index < weights.Length && weights[index] > 0f ? weights[index] : 1f;
            Vector3 point = points[index];
            bufferX[j] = point.x * w;
            bufferY[j] = point.y * w;
            bufferZ[j] = point.z * w;
            bufferW[j] = w;
        }

        for (int r = 1; r <= p; ++r)
        {
            for (int j = p; j >= r; --j)
            {
                int i = j + k - p;
                float denominator = knots[i + p - r + 1] - knots[i];
                float alpha = denominator > 0f ? (t - knots[i]) / denominator : 0f;
                bufferX[j] = Mathf.Lerp(bufferX[j - 1], bufferX[j], alpha);
                bufferY[j] = Mathf.Lerp(bufferY[j - 1], bufferY[j], alpha);
                bufferZ[j] = Mathf.Lerp(bufferZ[j - 1], bufferZ[j], alpha);
                bufferW[j] = Mathf.Lerp(bufferW[j - 1], bufferW[j], alpha);
            }
        }

        return new Vector3(bufferX[p], bufferY[p], bufferZ[p]) / bufferW[p];
    }
}
