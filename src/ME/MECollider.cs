using UnityEngine;
using Bounds = ME.MEMath.Bounds;

namespace ME
{
    // Box collider without a physics engine: a box (center, size) on the object, tested as a world-axis box
    public class MECollider : MonoBehaviour
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Sensors added at run time: the center is an offset along the world axes and the size is taken as it is,
        // not turned or scaled with the object
        public bool additionalCenterActive;
        public bool additionalSizeActive;

        private Bounds bounds;
        private Vector3 boundsPosition;
        private Quaternion boundsRotation;

        // update: recalculate even when the object has not moved since the last call (center or size were changed)
        public Bounds GetBounds(bool update = true)
        {
            Transform t = transform;
            if (bounds == null || update || t.position != boundsPosition || t.rotation != boundsRotation)
            {
                Recalculate(t);
            }
            return bounds;
        }

        public bool Intersects(MECollider other, bool update = true)
        {
            Bounds.HitInfo hitInfo;
            return Intersects(other, out hitInfo, update);
        }

        public bool Intersects(MECollider other, out Bounds.HitInfo hitInfo, bool update = true)
        {
            if (other == null || other == this || !isActiveAndEnabled || !other.isActiveAndEnabled)
            {
                hitInfo = new Bounds.HitInfo();
                return false;
            }
            return GetBounds(update).Intersects(other.GetBounds(update), out hitInfo);
        }

        private void Recalculate(Transform t)
        {
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));

            if (bounds == null)
            {
                bounds = new Bounds();
            }

            bounds.center = additionalCenterActive ? position + center : position + rotation * Vector3.Scale(center, scale);

            if (additionalSizeActive)
            {
                bounds.extents = size * 0.5f;
            }
            else
            {
                Vector3 half = Vector3.Scale(size, scale) * 0.5f;
                Vector3 x = rotation * new Vector3(half.x, 0f, 0f);
                Vector3 y = rotation * new Vector3(0f, half.y, 0f);
                Vector3 z = rotation * new Vector3(0f, 0f, half.z);
                bounds.extents = new Vector3(
                    Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                    Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                    Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            }

            boundsPosition = position;
            boundsRotation = rotation;
        }
    }
}
