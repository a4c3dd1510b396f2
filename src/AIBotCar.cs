/*
 * Steers an AI car by choosing, every frame, the lane with the longest free stretch ahead that it
 * can reach through adjacent lanes. Each lane gets a Sensor whose collider reaches forward from
 * the car; Sensor.Update turns that reach into free intervals (LineInfo) by cutting out the spans
 * taken by same-lane traffic and blocked areas. GetPreferShift links neighbouring lanes' intervals
 * with PathPoints and picks the target shift. As a boss, the car also knocks aside the traffic it
 * touches and switches nitro on and off by its distance to the player. Init must run before Update
 * does anything, and all bots share one static set of blocked areas.
 */
using ME;
using com.welretec.ProtectorPursuit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBotCar : MonoBehaviourExt, ITrafficCar
{
    public TrafficGenerator trafficGenerator { get; set; }

    /// <summary>
    /// A box collider added to the car, offset sideways by `offset`, that reports whether anything
    /// occupies that side of the car.
    /// </summary>
    [Serializable]
    public class SideSensor
    {
        private ME.MECollider collider;
        private Car car;
        private float offset;
        private float width;
        public SideSensor(Car car, float offset, float width)
        {
            this.car = car;
            this.offset = offset;
            this.width = width;
            collider = this.car.gameObject.AddComponent<MECollider>();
            collider.additionalCenterActive = true;
            collider.additionalSizeActive = true;
            SetSize();
        }
        /// <summary>
        /// The box is twice the car's length and sits half a car length forward. For a car 4 long
        /// the center z is 4*2*0.5 - 4*0.5 = 2 and the size is 8, so the box spans z -2 to 6 around
        /// the car's center.
        /// </summary>
        private void SetSize()
        {
            var car_col = car.collider;
            float mul = 2f;
            collider.center = new Vector3(offset, 0f, car_col.size.z * mul * 0.5f - car_col.size.z * 0.5f);
            collider.size = new Vector3(width, width, car_col.size.z * mul);
        }
        /// <summary>
        /// Returns true on the first hit, checking other traffic cars first, then blocked areas
        /// that are neither traffic-only nor traffic, then the player car.
        /// </summary>
        public bool Check()
        {
            foreach (var trafficCar in TrafficGenerator.instance.instances)
            {
                if (trafficCar.GetCar() == car) continue;
                if (!trafficCar.GetCar().collider.Intersects(collider)) continue;
                return true;
            }

            foreach (var area in blockedAreas)
            {
                if (!area.blockTrafficOnly && !area.isTraffic && area.collider.Intersects(collider))
                {
                    return true;
                }
            }
            //Check Player
            if (PlayerCar.GetCar().collider.Intersects(collider))
            {
                return true;
            }

            return false;
        }
    }
    /// <summary>
    /// One lane's forward probe. Its collider spans the lane width and starts at the car's rear
    /// edge. avalibleLines holds the free intervals along the lane as distances ahead of the car's
    /// front, rebuilt by every Update.
    /// </summary>
    [Serializable]
    public class Sensor
    {
        /// <summary>
        /// isEmpty and minSignal are set only through SetSize: a length under minLength gives
        /// minSignal, a length under maxLength gives a plain collision, and a full-length probe
        /// leaves the flags as they were.
        /// </summary>
        public bool isEmpty { get; private set; }
        public bool minSignal { get; private set; }
        public float time { get; private set; }
        private ME.MECollider collider;
        private float minLength;
        private float maxLength;
        private ME.MECollider carCollider;
        private Car car;
        private bool offroad;
        private float laneWidth;
        private float laneShift;
        public float shift
        {
            get { return laneShift; }
        }
        private LineInfo fullLine;
        private List<LineInfo> avalibleLines = new List<LineInfo>();

        /// <summary>
        /// The range is inclusive at both edges. With shift 5 and width 4, positions 3 through 7
        /// count as inside.
        /// </summary>
        public bool IsInside(float pos)
        {
            return laneShift - laneWidth / 2f <= pos && laneShift + laneWidth / 2f >= pos;
        }

        public List<LineInfo> avalibles
        {
            get { return avalibleLines; }
        }
        public Sensor(ME.MECollider carCollider, Car car, float laneWidth, float laneShift, float minLength, float maxLength, bool offroad, int index)
        {
            this.laneWidth = laneWidth;
            this.laneShift = laneShift;
            this.offroad = offroad;
            this.car = car;
            this.carCollider = carCollider;
            this.minLength = minLength;
            this.maxLength = maxLength;
            collider = this.carCollider.gameObject.AddComponent<MECollider>();
            collider.additionalCenterActive = true;
            collider.additionalSizeActive = true;

            fullLine = new LineInfo(0, maxLength, index);
            SetSize(maxLength);
            SetEmptySignal();
        }
        /// <summary>
        /// Removes intervals shorter than 25 in place. The index steps back after each removal so
        /// the element that slides into slot i is still checked.
        /// </summary>
        public void RemoveShortLines()
        {
            var count = avalibleLines.Count;
            for (int i = 0; i < count; i++)
            {
                if (avalibleLines[i].length() < 25f)
                {
                    avalibleLines.RemoveAt(i);
                    count--;
                    i--;
                }
            }
        }
        public void PrintPathPoints()
        {
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                avalibleLines[i].PrintPathPoints();
            }
        }
        public void SortPathPoints()
        {
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                avalibleLines[i].SortPathPoints();
            }
        }
        private void SortLines()
        {
            avalibleLines.Sort(delegate (LineInfo p1, LineInfo p2) { return p1.end.CompareTo(p2.end); });
        }
        /// <summary>
        /// Returns 0 when no interval contains distance 0, meaning the lane is blocked right at the
        /// car's front.
        /// </summary>
        public float GetMaxReachableFromStart()
        {
            var l = GetLineAtPos(0);
            if (l == null) return 0f;
            return l.MaxReachableDistance();
        }
        /// <summary>
        /// Returns the first interval in list order that contains pos, with both ends inclusive.
        /// After SortLines that is the one with the smallest end.
        /// </summary>
        public LineInfo GetLineAtPos(float pos)
        {
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                if (avalibleLines[i].Intersect(pos)) return avalibleLines[i];
            }
            return null;
        }
        public void MakeStartPoint()
        {
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                avalibleLines[i].MakeStartPoint();
            }
        }
        /// <summary>
        /// Adds this lane's links into every free interval of the given neighbour lane. It has to
        /// run after both sensors have had Update this frame.
        /// </summary>
        public void MakePathPoints(Sensor sensor)
        {
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                var my = avalibleLines[i];
                for (int a = 0; a < sensor.avalibles.Count; a++)
                {
                    my.MakePathPoints(sensor.avalibles[a]);
                }
            }
        }

        /// <summary>
        /// Off-road, the reach is capped at offroadTime * speed. The collider's z center is
        /// -extents.z + length/2, so the box runs from the car's rear edge forward by length. With
        /// extents.z 2 and length 60, it spans -2 to 58.
        /// </summary>
        private float SetSize(float length)
        {
            if (offroad) length = Mathf.Min(length, car.offroadTime * car.speed);
            if (length < minLength)
            {
                SetCollisionMinSignal();
            }
            else if (length < maxLength)
            {
                SetCollisionSignal();
            }
            var car_col = carCollider.GetBounds(false);
            collider.size = new Vector3(laneWidth, laneWidth, length);
            collider.center = new Vector3(laneShift - car_col.center.x, 0f, -car_col.extents.z + length * 0.5f);
            return length;
        }
        /// <summary>
        /// Starts from one interval covering the whole probe, then subtracts each obstacle's span
        /// from every current interval. Pieces left over are carried into the next subtraction.
        /// </summary>
        public void Update()
        {
            var car_col = carCollider.GetBounds(false);
            // worldz is the front edge of the car bounds. All interval positions are measured
            // forward from it.
            float worldz = car_col.center.z + car_col.extents.z;
            float stop_line = 0f;

            // The intervals are rebuilt from fresh clones, so path points from the previous frame
            // never carry over.
            avalibleLines.Clear();
            avalibleLines.Add(fullLine.Clone());
            var line = new LineInfo(0f, 0f, 0);
            var result = new List<LineInfo>();

            //Check Car
            float addD = 0;
            if (!offroad)
            {
                var traffic = TrafficGenerator.instance.instances;
                foreach (var c in traffic)
                {
                    // Trampolines are skipped, and so is this car. Only cars whose lane shift
                    // equals this sensor's shift exactly and that touch the collider count.
                    if (c is AITrampoline) continue;
                    var car = c.GetCar();
                    if (car.collider == carCollider) continue;
                    if (car.lane.shift != laneShift) continue;
                    if (!car.collider.Intersects(collider)) continue;
                    var col = car.collider.GetBounds(false);
                    // stop_line is the gap from this car's front to the other car's rear.
                    stop_line = col.center.z - col.extents.z - worldz;

                    // A slower car ahead widens the blocked span by up to 30 in proportion to the
                    // speed gap. At own speed 20 and theirs 15, addD = (5/20)*30 = 7.5.
                    if (car.speed < this.car.speed)
                    {
                        addD =  ((this.car.speed - car.speed) / this.car.speed) * 30;
                    }
                    else
                    {
                        addD = 0;
                    }
                    // The blocked span runs from addD before the other car's rear to its front
                    // edge, since rear plus two extents is the front.
                    line.start = stop_line - addD;
                    line.end = stop_line + col.extents.z * 2;

                    result.Clear();
                    for (int i = 0; i < avalibleLines.Count; i++)
                    {
                        result.AddRange(avalibleLines[i].Substract(line));
                    }
                    avalibleLines.Clear();
                    avalibleLines.AddRange(result);
                }
            }
            
            //Blocked areas
            stop_line = 0;
            foreach (var area in blockedAreas)
            {
                if (area.blockTrafficOnly || area.isTraffic) continue;
                if (!area.collider.Intersects(collider)) continue;
                var col = area.collider.GetBounds(false);
                stop_line = col.center.z - col.extents.z - worldz;

                // Blocked areas always get a fixed 30 margin before their near edge, whatever the
                // speeds.
                line.start = stop_line - 30f;
                line.end = stop_line + col.extents.z * 2;

                result.Clear();
                for (int i = 0; i < avalibleLines.Count; i++)
                {
                    result.AddRange(avalibleLines[i].Substract(line));
                }
                avalibleLines.Clear();
                avalibleLines.AddRange(result);
            }
            // Intervals are ordered by end so GetLineAtPos finds the nearest matching interval
            // first.
            SortLines();
            SetSize(maxLength);
        }
        private void SetCollisionSignal()
        {
            isEmpty = false;
            minSignal = false;
        }
        private void SetCollisionMinSignal()
        {
            isEmpty = false;
            minSignal = true;
        }
        private void SetEmptySignal()
        {
            isEmpty = true;
            minSignal = false;
            SetSize(maxLength);
        }
        public override string ToString()
        {
            var res = string.Empty;
            for (int i = 0; i < avalibleLines.Count; i++)
            {
                res += avalibleLines[i].ToString();
            }
            return res;
        }
    }

    /// <summary>
    /// A link from a lane interval to a neighbour lane: pos is where the move can start, to_index
    /// is the neighbour's sensor index, and end is where the neighbour's free interval ends.
    /// </summary>
    public class PathPoint
    {
        public float pos;
        public int to_index;
        public float end;
        public bool observed;
        public PathPoint(float pos, int to_index, float end)
        {
            this.pos = pos;
            this.to_index = to_index;
            this.end = end;
            this.observed = false;
        }
        public override string ToString()
        {
            return string.Format("[pos={0} to_index={1} end={2}]", pos, to_index, end);
        }
    }
    /// <summary>
    /// A free interval [start, end] along a lane, plus the links it has to neighbouring lanes.
    /// </summary>
    public class LineInfo
    {
        public int index;
        public float start;
        public float end;
        public List<PathPoint> paths;
        public LineInfo(float start, float end, int index)
        {
            this.index = index;
            this.start = start;
            this.end = end;
            this.paths = new List<PathPoint>();
        }

        /// <summary>
        /// Intervals shorter than 40 count as unreachable (0). Otherwise the result is the farthest
        /// end among the interval and its links. For 0..50 with a link ending at 60, the result is
        /// 60.
        /// </summary>
        public float MaxReachableDistance()
        {
            float max = end;
            if (length() < 40f) return 0f;
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].end > max) max = paths[i].end;
            }
            return max;
        }
        /// <summary>
        /// Only links at pos 0 count, meaning a move possible right at the car's front.
        /// </summary>
        public bool IsHaveLinkTo(int to_index)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].pos == 0 && paths[i].to_index == to_index) return true;
            }
            return false;
        }
        public void PrintPathPoints()
        {
            for (int i = 0; i < paths.Count; i++)
            {
                Debug.Log("index:" + index + " " + paths[i].ToString());
            }
        }
        /// <summary>
        /// Skips neighbours shorter than 20 or overlapping by less than 10. For this 0..50 and
        /// other 30..60, the overlap is 20, so links are added at 30 (where other starts) and at 50
        /// (where this ends), each with end 60.
        /// </summary>
        public void MakePathPoints(LineInfo other)
        {
            if (other.length() < 20f) return;
            var inter = GetIntersectInfo(other);
            if (inter == null || inter.length() < 10f) return;

            if (start < other.start && end > other.start)
            {
                paths.Add(new PathPoint(other.start, other.index, other.end));
            }
            if (end > other.start && end < other.end)
            {
                paths.Add(new PathPoint(end, other.index, other.end));
            }
            if (start == other.start)
            {
                paths.Add(new PathPoint(start, other.index, other.end));
            }
        }
        /// <summary>
        /// Returns the first link at or beyond pos, which is the nearest one only after
        /// SortPathPoints.
        /// </summary>
        public PathPoint GetPathPointAtPos(float pos)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].pos >= pos) return paths[i];
            }
            return null;
        }
        /// <summary>
        /// Finds the link by reference identity and returns the one after it, or null if it is last
        /// or absent.
        /// </summary>
        public PathPoint GetNextPathPoint(PathPoint other)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                if (ReferenceEquals(paths[i], other))
                {
                    if (paths.Count > (i + 1)) return paths[i + 1];
                    return null;
                }
            }
            return null;
        }
        public void MakeStartPoint()
        {
        }
        public void SortPathPoints()
        {
            paths.Sort(delegate (PathPoint p1, PathPoint p2) { return p1.pos.CompareTo(p2.pos); });
        }
        public float length() { return end - start; }
        public LineInfo Clone()
        {
            return new LineInfo(start, end, index);
        }

        /// <summary>
        /// Returns what remains of this interval after removing l. For 0..60 minus 20..30 the
        /// result is [0,20] and [30,60]. If l covers the whole interval, the list is empty. If they
        /// do not overlap, the result is an unchanged copy without its links.
        /// </summary>
        public List<LineInfo> Substract(LineInfo l)
        {
            var res = new List<LineInfo>();
            if (start < l.start && end > l.end)
            {
                res.Add(new LineInfo(start, l.start, index));
                res.Add(new LineInfo(l.end, end, index));
            }
            if (start >= l.start && start < l.end && end > l.end)
            {
                res.Add(new LineInfo(l.end, end, index));
            }
            if (start < l.start && end > l.start && end <= l.end)
            {
                res.Add(new LineInfo(start, l.start, index));
            }
            if (start <= l.start && end <= l.start)
            {
                res.Add(new LineInfo(start, end, index));
            }
            if (start >= l.end && end >= l.end)
            {
                res.Add(new LineInfo(start, end, index));
            }
            return res;
        }
        public override string ToString()
        {
            var res = string.Format("[index={2} start={0} end={1}]", start, end, index);
            for (int i = 0; i < paths.Count; i++)
            {
                res += paths[i].ToString();
            }
            return res;
        }
        /// <summary>
        /// Overlap here is strict, so intervals that only touch at an endpoint do not intersect.
        /// The float overload below includes both endpoints.
        /// </summary>
        public bool Intersect(LineInfo other)
        {
            if (end <= other.start) return false;
            if (start >= other.end) return false;
            
            return true;
        }
        public bool Intersect(float pos)
        {
            if (end >= pos && start <= pos) return true;
            return false;
        }
        /// <summary>
        /// Returns the overlapping span, tagged with the other interval's index, or null when the
        /// two do not strictly overlap.
        /// </summary>
        public LineInfo GetIntersectInfo(LineInfo other)
        {
            if (Intersect(other) == false) return null;
            if (start <= other.start && end >= other.end)
            {
                return new LineInfo(other.start, other.end, other.index);
            }
            if (start >= other.start && end > other.end)
            {
                return new LineInfo(start, other.end, other.index);
            }
            if (start < other.start && end <= other.end)
            {
                return new LineInfo(other.start, end, other.index);
            }
            if (start >= other.start && end <= other.end)
            {
                return new LineInfo(start, end, other.index);
            }
            return null;
        }
    }
    /// <summary>
    /// Life count and settings for a bot running as a boss. Its presence is what makes the car a
    /// boss.
    /// </summary>
    [Serializable]
    public class BossInfo
    {
        public Car playerCar;
        public MapItemInfo.BotInfo botInfo;
        public BotType botType;
        public int lifes = 3;
        public int maxLifes = 3;

        public BossInfo(int lifes, Car playerCar, BotType botType, MapItemInfo.BotInfo botInfo)
        {
            // A botInfo that is not enabled is stored as null.
            this.botInfo = botInfo != null && botInfo.enabled ? botInfo : null;
            this.botType = botType;
            this.lifes = lifes;
            this.maxLifes = lifes;
            this.playerCar = playerCar;
        }

        /// <summary>
        /// maxLifes is the life count given at construction, so 2 lives left of 3 gives about
        /// 0.667.
        /// </summary>
        public float GetLifesPercent()
        {
            return (float)lifes / (float)maxLifes;
        }
    }
    private enum BotState
    {
        Wait,
        Run
    }
    public enum BotType
    {
        Default,
        MissionBoss,
        Career
    }
    
    private const float rnd = 0.5f;
    public PresetsPreferences.PresetType.Type type;
    public AICollisionListener collisionListener;
    public MECollider collider;
    public Car car;
    public List<Sensor> sensors = new List<Sensor>();

    /// <summary>
    /// Shared by every AIBotCar and by all sensors, and replaced whole by OnBlockedAreasChange. It
    /// starts as an empty array.
    /// </summary>
    static IEnumerable<BlockedArea> blockedAreas = new BlockedArea[0];
    private float targetShift;
    private bool inited = false;
    private BossInfo bossInfo = null;
    private BotState activeBotState = BotState.Wait;
    private float waitForPlayerTimer = 0f;

    /// <summary>
    /// Default bosses run 10 slower than the player at normal speed, share the player's nitro speed
    /// and start at the player's total distance. Career bosses only reset acceleration and
    /// distance.
    /// </summary>
    public void SetupBoss(BossInfo bossInfo)
    {
        this.bossInfo = bossInfo;

        if (this.bossInfo != null)
        {
            if (this.bossInfo.botType == BotType.Default)
            {
                car.normalSpeed = this.bossInfo.playerCar.normalSpeed - 10f;
                car.nitroSpeed = this.bossInfo.playerCar.nitroSpeed;
                car.targetSpeed = car.speed = car.normalSpeed;
                car.realTotalDistance = this.bossInfo.playerCar.realTotalDistance;
            }
            else if (this.bossInfo.botType == BotType.MissionBoss)
            {
                // MissionBoss reads botInfo, so it needs an enabled botInfo; a null one throws
                // here.
                car.normalSpeed = this.bossInfo.botInfo.normalSpeed;
                car.nitroSpeed = this.bossInfo.botInfo.normalSpeed;
                car.targetSpeed = this.bossInfo.botInfo.normalSpeed;
                car.accelerationTimer = 0f;
                car.realTotalDistance = this.bossInfo.playerCar.realTotalDistance;
            }
            else if (this.bossInfo.botType == BotType.Career)
            {
                car.accelerationTimer = 0f;
                car.realTotalDistance = this.bossInfo.playerCar.realTotalDistance;
            }
        }
    }

    /// <summary>
    /// Builds the sensors once. Update does nothing until this has run.
    /// </summary>
    public void Init()
    {
        if (inited == false) OnStart();
    }

    #region MonoBehaviour
    public void OnEnable()
    {
        GlobalEvents.OnBlockedAreasChange.Register(this, OnBlockedAreasChange);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCrash);
    }
    public void OnDisable()
    {
        GlobalEvents.OnBlockedAreasChange.Unregister(OnBlockedAreasChange);
        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCrash);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        AITrampoline.UnregisterCollider(car);
    }
    #endregion

    public float GetLifesPercent()
    {
        if (IsBoss())
        {
            return bossInfo.GetLifesPercent();
        }
        return 0f;
    }
    public bool IsBoss()
    {
        return bossInfo != null;
    }

    /// <summary>
    /// A car that is not a boss reports true at once. For a boss, a non-fatal hit never takes lifes
    /// below 1, so only a fatal hit releases it. With lifes 2 and damage 3, a non-fatal hit leaves
    /// 1 and returns false, while a fatal one releases the car and returns true.
    /// </summary>
    public bool OnHit(float direction, int damage, bool fatal = false)
    {
        if (bossInfo == null) return true;
        bossInfo.lifes -= damage;
        if (!fatal && bossInfo.lifes < 1) bossInfo.lifes = 1;
        if (bossInfo.lifes <= 0)
        {
            car.OnRelease();
            if (TrafficGenerator.instance != null) TrafficGenerator.instance.ReleaseCar(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// After the player crashes, the bot is placed 150 ahead of the player's distance.
    /// </summary>
    private void OnPlayerCrash(Car car)
    {
        this.car.distance = car.distance + 150f;
    }
    /// <summary>
    /// Creates one sensor per lane from the race's lane info, passing the lane's position in that
    /// array as the index its intervals carry.
    /// </summary>
    private void OnStart()
    {
        if (inited) return;
        inited = true;

        AITrampoline.RegisterCollider(car);
        var lanesInfo = RaceController.GetLanesInfo();
        var full = car.collider.size.z;
        // The probe lengths scale with the car's collider length. For a car 4 long, minLength is
        // 20 and maxLength is 60.
        var min = full * 5f;
        var max = full * 15f;
        for (int i = 0; i < lanesInfo.lanes.Length; i++)
        {
            sensors.Add(new Sensor(collider, car, lanesInfo.lanes[i].width, lanesInfo.lanes[i].shift, min, max, false, i));
        }
        // Sorting by shift puts adjacent lanes next to each other, which the i-1 and i+1 linking
        // and ReachableFromTo step through.
        SortSensors();
    }
    private void SortSensors()
    {
        sensors.Sort(delegate (Sensor p1, Sensor p2) { return p1.shift.CompareTo(p2.shift); });
    }

    private void OnBlockedAreasChange(IEnumerable<BlockedArea> blockedAreas)
    {
        AIBotCar.blockedAreas = blockedAreas;
    }

    /// <summary>
    /// Returns the target lateral shift. GetLineIndex gives -1 when the car's shift is outside
    /// every lane.
    /// </summary>
    private float GetPreferShift()
    {
        float pos = 0f;
        var srcSensorI = GetLineIndex();
        var preferSensor = sensors[srcSensorI];
        pos = preferSensor.shift;

        // Each lane is linked to both of its neighbours before its links are sorted by position.
        for (int i = 0; i < sensors.Count; i++)
        {
            if (i > 0) sensors[i].MakePathPoints(sensors[i - 1]);
            if (i < (sensors.Count - 1)) sensors[i].MakePathPoints(sensors[i + 1]);
            sensors[i].MakeStartPoint();
            sensors[i].SortPathPoints();
        }

        // The score is the farthest reachable distance for the current lane and for each lane
        // reachable through linked neighbours; unreachable lanes score -1.
        var linesLength = new List<float>();
        Sensor sens = null;
        for (int i = 0; i < sensors.Count; i++)
        {
            sens = sensors[i];
            if (i != srcSensorI)
            {
                if (ReachableFromTo(srcSensorI, i))
                {
                    linesLength.Add(sens.GetMaxReachableFromStart());
                }
                else
                {
                    linesLength.Add(-1);
                }
                
            }
            else
            {
                linesLength.Add(preferSensor.GetMaxReachableFromStart());
            }
        }

        // A lane wins only with a strictly higher score than the best so far, so on a tie the
        // current lane or the lower index is kept.
        for (int i = 0; i < sensors.Count; i++)
        {
            sens = sensors[i];
            if (linesLength[i] > linesLength[srcSensorI])
            {
                srcSensorI = i;
                preferSensor = sens;
            }
        }

        // Time.time % 3 runs from 0 to 3 radians, and sin is non-negative there because 3 < π. The
        // added offset therefore stays between 0 and 0.5 and repeats every 3 seconds.
        pos = preferSensor.shift + 0.5f * Mathf.Sin(Time.time % 3f);
        return pos;
    }

    /// <summary>
    /// Walks one lane at a time toward the target. Every lane passed through needs an interval at
    /// distance 0 at least 20 long with a link at pos 0 to the next index. The target lane itself
    /// is not checked, and from == to is always reachable.
    /// </summary>
    private bool ReachableFromTo(int from, int to)
    {
        int dir = 0;
        if (from > to) dir = -1;
        if (from < to) dir = 1;
        Sensor sens = null;
        LineInfo linfo = null;
        while(from != to)
        {
            sens = sensors[from];
            linfo = sens.GetLineAtPos(0);
            if (linfo == null || linfo.length() < 20f) return false;
            if (linfo.IsHaveLinkTo(from + dir) == false) return false;
            from += dir;
        }
        return true;
    }
    /// <summary>
    /// Returns the first sensor, in shift order, whose lane contains the car's current shift.
    /// </summary>
    private int GetLineIndex()
    {
        for (int i = 0; i < sensors.Count; i++)
        {
            if (sensors[i].IsInside(car.shift))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// The order matters: all sensors update before any lane is chosen, because linking reads the
    /// neighbours' fresh intervals.
    /// </summary>
    public void Update()
    {
        if (!RaceController.IsStarted()) return;
        if (RaceController.IsPaused()) return;
        if (inited == false) return;

        foreach (var s in sensors)
        {
            s.Update();
        }

        // A boss crashes every traffic car overlapping it and pushes it sideways, away from the
        // boss by the sign of the x difference.
        if (IsBoss())
        {
            var col_list = TrafficGenerator.instance.instances;
            foreach (var c in col_list)
            {
                if (c == this) continue;
                if (c.GetCar().collider.Intersects(car.collider) == false) continue;
                var dir = c.GetCar().transform.position.x - car.transform.position.x;
                c.GetCar().Crash();
                c.GetCollisionListener().AddImpulse(car, NumbersExtensions.Sign(dir), CollisionZone.Side);
                EffectsManager.PlayBump(c.GetCar().transform);
            }
        }


        targetShift = GetPreferShift();
        car.targetShift = targetShift;

        // Wait switches to Run after 1 second of time accumulated while the bot is no more than
        // one player-car length ahead. In Run, nitro is requested every frame until the lead
        // reaches 50, which turns nitro off and returns to Wait. The timer is not cleared when the
        // bot leaves range.
        if (bossInfo != null && bossInfo.botType == BotType.Default)
        {
            var distance = car.transform.position.z - bossInfo.playerCar.transform.position.z;
            if (distance <= bossInfo.playerCar.collider.GetBounds(false).size.z && activeBotState == BotState.Wait)
            {
                waitForPlayerTimer += Time.deltaTime;
                if (waitForPlayerTimer >= 1f)
                {
                    waitForPlayerTimer = 0f;
                    activeBotState = BotState.Run;
                }
            }
            else if (activeBotState == BotState.Run)
            {
                car.EnableNitro();
                if (distance >= 50f)
                {
                    car.DisableNitro();
                    activeBotState = BotState.Wait;
                }
            }
        }
        else if (bossInfo != null && bossInfo.botType == BotType.Career)
        {
            var distance = car.transform.position.z - bossInfo.playerCar.transform.position.z;
            // The Career threshold grows with the normal-speed gap. With a player length of 4, bot
            // speed 32 and player speed 30, the threshold is 4 + 10*2 = 24, and Run begins after
            // 0.3 seconds within it and lasts until a lead of 150.
            if (distance <= bossInfo.playerCar.collider.GetBounds(false).size.z + 10f * (car.normalSpeed - bossInfo.playerCar.normalSpeed) && activeBotState == BotState.Wait)
            {
                waitForPlayerTimer += Time.deltaTime;
                if (waitForPlayerTimer >= 0.3f)
                {
                    waitForPlayerTimer = 0f;
                    activeBotState = BotState.Run;
                }
            }
            else if (activeBotState == BotState.Run)
            {
                car.EnableNitro();
                if (distance >= 150f)
                {
                    car.DisableNitro();
                    activeBotState = BotState.Wait;
                }
            }
        }
    }
    public Car GetCar()
    {
        return car;
    }
    public AICollisionListener GetCollisionListener()
    {
        return collisionListener;
    }
    public PresetsPreferences.PresetType.Type GetPresetType()
    {
        return type;
    }
}
