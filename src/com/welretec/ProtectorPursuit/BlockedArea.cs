/*
 * Marks an area by its collider and announces each enable and disable, so BlockedAreasManager can
 * track the active areas. When despawnTrafficOnEnable is set, enabling it also releases every
 * traffic car overlapping that collider.
 */
using UnityEngine;
using System.Linq;

namespace com.welretec.ProtectorPursuit
{
    [RequireComponent(typeof(ME.MECollider))]
    public class BlockedArea : MonoBehaviour
    {
        public ME.MECollider collider;
        public bool          blockSides;
        public bool          blockFront;
        public bool          isTraffic;
        public bool          blockTrafficOnly;
        public bool          despawnTrafficOnEnable;

        void Reset() { collider = GetComponent<ME.MECollider>(); }

        public void OnEnable()
        {
            GlobalEvents.OnFrontalBlockedAreaEnable.Call(this);

            if (despawnTrafficOnEnable) DespawnTraffic();
        }

        public void OnDisable() { GlobalEvents.OnFrontalBlockedAreaDisable.Call(this); }

        private void DespawnTraffic()
        {
            // The loop runs over an array copy, not the live collection, while cars are released.
            var trafficCars = TrafficGenerator.instance.instances.ToArray();
            foreach (ITrafficCar t in trafficCars)
            {
                if (collider.Intersects(t.GetCar().collider))
                    (t.GetCar().aiController as AICar).Release();
            }
        }
    }
}
