/*
 * Holds gameplay tuning values as grouped serializable settings and has no logic of its own; other
 * code reads the public fields directly. The initializers are defaults for a new asset, and the
 * values saved in an existing asset replace them when it loads.
 */
using UnityEngine;

public class GameplayInfo: ScriptableObject
{
    /// <summary>
    /// Each group is created in its initializer, so none of these fields is null on a newly created
    /// asset.
    /// </summary>
    public AICarProperties aiCarProperties = new AICarProperties();
    public CollisionProperties collisionProperties = new CollisionProperties();
    public TrafficProperties trafficProperties = new TrafficProperties();
    public RoadProperties roadProperties = new RoadProperties();
    public RoadBlockProperties roadBlockProperties = new RoadBlockProperties();
    public PoliceProperties policeProperties = new PoliceProperties();

    //---------------------------------------------------------------
    [System.Serializable]
    public class AICarProperties
    {
        public float minimumTurnInterval = 5.0f;
        public float turnRandomThreshold = 0.1f;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class CollisionProperties
    {
        /// <summary>
        /// Plain floats with no range checks here; how each threshold or impulse is compared or
        /// applied is up to the code that reads it.
        /// </summary>
        public float reactionImpulseAmount = 5.0f;
        public float weakCollisionThreshold = 100.0f;
        public float deadlyCollisionThreshold = 0.1f;
        public float collisionImpulse = 20;
        public float collisionAngularImpulse = 60;
        public float propsCollisionImpulse = 20;
        public float propsCollisionAngularImpulse = 60;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class TrafficProperties
    {
        public float distanceToSpawnOncomingTraffic = 400.0f;
        public float distanceToReleaseTraffic = 40.0f;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class RoadProperties
    {
        public float offroadThreshold = 15f;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class RoadBlockProperties
    {
        public float blockSpawnThreshold = 500.0f;
        public float blockReleaseThreshold = 40.0f;
    }

    //---------------------------------------------------------------
    [System.Serializable]
    public class PoliceProperties
    {
        public float policeCarDistanceFar = 10f;
        public float policeCarSpawnOffset = 30;
        public float policeCarCatchUpTime = 2.0f;
        public float policeCarShiftCoefficient = 5.0f;
        public float policeCarFarShiftCoefficient = 3.0f;
        public float policeCarReleaseDistance = 60.0f;
        public float policeCarCheckCollisionsDistance = 20.0f;
        public float policeCarSpawnInterval = 20.0f;

        public float policeHelicopterSpawnOffset = 60;
        public float policeHelicopterAttackSpeed = 60.0f;
        public float policeHelicopterReleaseDistance = 20.0f;
        public float policeHelicopterSpawnInterval = 20.0f;

        public float policeRoadBlockSpawnOffset = 60;
        public float policeRoadBlockReleaseDistance = 20.0f;
        public float policeRoadBlockSpawnInterval = 20.0f;
    }
}
