using UnityEngine;

namespace ME.MEMath
{
    // A world-axis box: the shape MECollider tests
    public class Bounds
    {
        // Which axes the two boxes overlap on; all three means they intersect
        public class HitInfo
        {
            public bool xIntersection;
            public bool yIntersection;
            public bool zIntersection;
        }

        public Vector3 center;
        public Vector3 extents;

        public Bounds()
        {
        }

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extents * 2f; }
        }

        public bool Intersects(Bounds other, out HitInfo hitInfo)
        {
            hitInfo = new HitInfo();
            hitInfo.xIntersection = Mathf.Abs(center.x - other.center.x) < extents.x + other.extents.x;
            hitInfo.yIntersection = Mathf.Abs(center.y - other.center.y) < extents.y + other.extents.y;
            hitInfo.zIntersection = Mathf.Abs(center.z - other.center.z) < extents.z + other.extents.z;

            return hitInfo.xIntersection && hitInfo.yIntersection && hitInfo.zIntersection;
        }
    }
}
