using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    // Draws a line of points as a flat ribbon mesh of the given width (a trail), into a MeshFilter
    public class GraphPlotter
    {
        public float width = 1f;

        private readonly MeshFilter meshFilter;
        private readonly Mesh mesh;
        private readonly int maxPoints;

        private GraphPlotter(MeshFilter meshFilter, int maxPoints)
        {
            this.meshFilter = meshFilter;
            this.maxPoints = Mathf.Max(2, maxPoints);

            mesh = new Mesh();
            mesh.name = "GraphPlotter";
            meshFilter.mesh = mesh;
        }

        public static GraphPlotter Create(MeshFilter meshFilter, int maxPoints)
        {
            return new GraphPlotter(meshFilter, maxPoints);
        }

        // transform: from a point to the mesh's space (the caller's local space)
        public void Plot(List<Vector3> points, Func<Vector3, Vector3> transform)
        {
            int count = Mathf.Min(points.Count, maxPoints);
            int first = points.Count - count;

            if (count < 2)
            {
                mesh.vertices = new Vector3[0];
                mesh.uv = new Vector2[0];
                mesh.triangles = new int[0];
                return;
            }

            var vertices = new Vector3[count * 2];
            var uv = new Vector2[count * 2];
            var triangles = new int[(count - 1) * 6];
            float half = width * 0.5f;

            for (int i = 0; i < count; ++i)
            {
                Vector3 point = transform != null ? transform(points[first + i]) : points[first + i];
                Vector3 previous = points[first + Mathf.Max(i - 1, 0)];
                Vector3 next = points[first + Mathf.Min(i + 1, count - 1)];
                if (transform != null)
                {
                    previous = transform(previous);
                    next = transform(next);
                }
                Vector3 direction = next - previous;
                direction.y = 0f;

                Vector3 side = Vector3.Cross(Vector3.up, direction).normalized * half;
                float v = (float)i / (count - 1);

                vertices[i * 2] = point - side;
                vertices[i * 2 + 1] = point + side;
                uv[i * 2] = new Vector2(0f, v);
                uv[i * 2 + 1] = new Vector2(1f, v);

                if (i < count - 1)
                {
                    int t = i * 6;
                    int a = i * 2;
                    triangles[t] = a;
                    triangles[t + 1] = a + 2;
                    triangles[t + 2] = a + 1;
                    triangles[t + 3] = a + 1;
                    triangles[t + 4] = a + 2;
                    triangles[t + 5] = a + 3;
                }
            }

            mesh.triangles = new int[0];
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }
    }
}
