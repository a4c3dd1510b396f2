/*
 * Runs in the editor too. Records world positions spaced at least iterationInterval apart, keeps
 * the latest maxPoints, and plots them into the mesh through GraphPlotter as offsets from the
 * current position. World rotation is held at identity every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Trail : MonoBehaviourExt
{
    public MeshFilter meshFilter;
    public float iterationInterval = 0.5f;
    public int maxPoints = 10;
    public float width = 1.0f;

    private List<Vector3> vertices = new List<Vector3>();
    private GraphPlotter plotter;
    private Vector3 oldPosition;

    void OnEnable()
    {
        plotter = GraphPlotter.Create(meshFilter, maxPoints);
        vertices.Clear();

        oldPosition = transform.position;
    }

    void Update()
    {
        // Squared distances avoid a square root: an interval of 0.5 compares against 0.25.
        float intervalSqrMagnitude = Mathf.Pow(iterationInterval, 2);
        Vector3 newPosition = transform.position;

        if ((newPosition - oldPosition).sqrMagnitude >= intervalSqrMagnitude)
        {
            oldPosition = newPosition;
            vertices.Add(newPosition);
            if (vertices.Count > maxPoints)
            {
                // Dropping the oldest point keeps the count at maxPoints, matching the plotter's
                // capacity.
                vertices.RemoveAt(0);
            }

            plotter.width = width;
            Vector3 pos = transform.position;
            plotter.Plot(vertices, (v) => v - pos);
        }

        // Keeps the mesh's local axes equal to world axes, which the world-space offsets plotted
        // above rely on.
        transform.rotation = Quaternion.identity;
    }
}
