using System;
using System.Collections.Generic;
using com.welretec.ProtectorPursuit;

// Typed event channels that join the game-scene parts
public static class GlobalEvents
{
    // Handlers whose owner (a Unity object) has been destroyed are dropped
    public abstract class Channel<THandler> where THandler : Delegate
    {
        private readonly List<KeyValuePair<object, THandler>> handlers = new List<KeyValuePair<object, THandler>>();

        public void Register(object owner, THandler handler)
        {
            if (handler == null) return;
            for (int i = 0; i < handlers.Count; ++i)
            {
                if (handlers[i].Value.Equals(handler)) return;
            }
            handlers.Add(new KeyValuePair<object, THandler>(owner, handler));
        }

        public void Unregister(THandler handler)
        {
            handlers.RemoveAll(h => h.Value.Equals(handler));
        }

        protected THandler[] GetHandlers()
        {
            handlers.RemoveAll(h => h.Key is UnityEngine.Object && (UnityEngine.Object)h.Key == null);
            var result = new THandler[handlers.Count];
            for (int i = 0; i < result.Length; ++i) result[i] = handlers[i].Value;
            return result;
        }
    }

    public class Event : Channel<Action>
    {
        public void Call()
        {
            foreach (var handler in GetHandlers()) handler();
        }
    }

    public class Event<T> : Channel<Action<T>>
    {
        public void Call(T arg)
        {
            foreach (var handler in GetHandlers()) handler(arg);
        }
    }

    public class Event<T1, T2> : Channel<Action<T1, T2>>
    {
        public void Call(T1 arg1, T2 arg2)
        {
            foreach (var handler in GetHandlers()) handler(arg1, arg2);
        }
    }

    // Game flow (raised by GameStarter)
    public static readonly Event OnGameShow = new Event();
    public static readonly Event OnGameStart = new Event();
    public static readonly Event OnGameRestart = new Event();
    public static readonly Event OnReset = new Event();
    public static readonly Event OnFinalize = new Event();
    public static readonly Event OnPlaySuccess = new Event();

    // Pools
    public static readonly Event<ObjectPool.PoolType, ObjectPoolFill.FillType> OnFillPoolRequired = new Event<ObjectPool.PoolType, ObjectPoolFill.FillType>();
    public static readonly Event OnClearPoolRequired = new Event();

    // Road
    public static readonly Event<RoadBlock> OnRoadBlockSpawn = new Event<RoadBlock>();
    public static readonly Event<RoadBlock> OnRoadBlockRelease = new Event<RoadBlock>();
    public static readonly Event<RoadBlock> OnRequireNextRoadBlock = new Event<RoadBlock>();
    public static readonly Event<RoadBlock> OnRequirePreviousRoadBlock = new Event<RoadBlock>();
    public static readonly Event<RoadBlock> OnExpireRoadBlock = new Event<RoadBlock>();
    public static readonly Event OnBlocksDistanceChanged = new Event();
    public static readonly Event<IEnumerable<BlockedArea>> OnBlockedAreasChange = new Event<IEnumerable<BlockedArea>>();
    public static readonly Event<BlockedArea> OnFrontalBlockedAreaEnable = new Event<BlockedArea>();
    public static readonly Event<BlockedArea> OnFrontalBlockedAreaDisable = new Event<BlockedArea>();
    public static readonly Event<Rail> OnRailBegin = new Event<Rail>();
    public static readonly Event<Rail> OnRailEnd = new Event<Rail>();

    // Cars
    public static readonly Event<Car> OnPlayerCarSpawn = new Event<Car>();
    public static readonly Event<Car> OnPlayerCarCrash = new Event<Car>();
    public static readonly Event<Car> OnCarHit = new Event<Car>();
    public static readonly Event<Car> OnBump = new Event<Car>();
    public static readonly Event<Car> OnDoubleBump = new Event<Car>();
    public static readonly Event<Car, bool> OnMirrorHit = new Event<Car, bool>();
    public static readonly Event<Car> OnCarStartFly = new Event<Car>();
    public static readonly Event<Car> OnCarLand = new Event<Car>();
    public static readonly Event<Car> OnTrampolineJumpFinish = new Event<Car>();
    public static readonly Event<bool, bool> OnReleaseAllCars = new Event<bool, bool>();
    public static readonly Event<bool> OnSetCollisionsActive = new Event<bool>();

    // Tricks
    public static readonly Event<Car> OnDriftBegin = new Event<Car>();
    public static readonly Event<Car> OnDriftEnd = new Event<Car>();
    public static readonly Event<Car> OnNearMiss = new Event<Car>();
    public static readonly Event<Car> OnInverseLaneBegin = new Event<Car>();
    public static readonly Event<Car> OnInverseLaneEnd = new Event<Car>();
    public static readonly Event<Car> OnOffRoadBegin = new Event<Car>();
    public static readonly Event<Car> OnOffRoadEnd = new Event<Car>();

    // Police
    public static readonly Event<PoliceController.IPoliceEntity> OnPoliceEntitySpawn = new Event<PoliceController.IPoliceEntity>();
    public static readonly Event<PoliceController.IPoliceEntity> OnPoliceEntityEvade = new Event<PoliceController.IPoliceEntity>();
    public static readonly Event<PoliceController.IPoliceEntity> OnPoliceEntityCatchPlayer = new Event<PoliceController.IPoliceEntity>();
    public static readonly Event<ITrafficCar> OnPoliceHelicopterHitTraffic = new Event<ITrafficCar>();
    public static readonly Event<PoliceRoadBlockController> OnPoliceRoadBlockControllerReady = new Event<PoliceRoadBlockController>();
    public static readonly Event<PoliceRoadBlockController> OnPoliceRoadBlockControllerFinish = new Event<PoliceRoadBlockController>();
}
