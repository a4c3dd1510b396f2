/*
 * Drives a car along a chain of road blocks, tracking its distance within the current block, its
 * sideways shift and its height above the road. Awake leaves the component disabled, so one of the
 * two Setup methods or Reset must ready it; Update then calls Tick on each unpaused frame. Tick
 * updates the offroad timer, eases shift toward targetShift and works out speed. It then calls
 * ApplySpeed, which moves distance across block boundaries, applies falling through UpdateHeight
 * and places the transform, before UpdateView tilts the body and view. Steering methods write only
 * targetShift, whose setter clamps it to shiftRange, so Tick is where the car actually moves
 * sideways.
 */
using UnityEngine;

using ME;

public class Car : MonoBehaviourExt
{
    /// <summary>
    /// Base rate, in shift units per second, at which Turn moves targetShift, before air and nitro
    /// multipliers.
    /// </summary>
    public float sens = 10f;		
    public float strength = 1f;
    public Transform bodyRoot;
    public Transform viewRoot;
    /// <summary>
    /// Limits in degrees for the body roll and the view yaw set in UpdateView.
    /// </summary>
    Vector2 bodyClamp = new Vector2(-5, 5);
    float bodyRotationMultiplier = 0.5f;
    Vector2 yawClamp = new Vector2(-5, 5);
    float yawRotationMultiplier = 1f;
    Quaternion initialQuatBody;
    [HideInInspector] public ITrafficCar aiController;
    public bool multiplayerControlledByPlayer;
    [HideInInspector]
    public bool isPlayerCar;
    [HideInInspector] public RoadBlock roadBlock;
    public MECollider collider;
    public VFX nitroVFX;

    public float shiftSpeed = 150f;
    public float shiftLerpSpeed = 6.8f;
    public float acceleration = 1f;
    public float speed = 5f;
    public float normalSpeed = 50f;
    public float nitroSpeed = 80f;
    public float normalSpeedVisual = 1f;
    public float nitroSpeedVisual = 1f;
    /// <summary>
    /// Runs from 0 to 1 through accelerationCurve for player-controlled cars. It also scales their
    /// steering lerp, so steering is weak just after ResetAcceleration.
    /// </summary>
    public float accelerationTimer = 0f;
    public AnimationCurve accelerationCurve;
    public float rotationLerpSpeed = 9f;
    public float brakeSpeed = 1f;
    public float driftTurnSpeed = 0.8f;
    /// <summary>
    /// Speed at the start of accelerationCurve; player-controlled speed is lerped from this value
    /// to targetSpeed.
    /// </summary>
    public float baseSpeed = 0f;
    public float speedVisual = 0f;
    public float speedVisualDelta = 0f;
    public float distance = 0f;

    /// <summary>
    /// Lateral limits for targetShift; Setup replaces the default with CalculateShiftRange, and
    /// LockTurnDirection narrows one side.
    /// </summary>
    private Vector2 shiftRange = new Vector2(-4.6f, 4.6f);
    bool canTurnLeft = true;
    bool canTurnRight = true;
    private float offroadTimer = 0f;
    /// <summary>
    /// Most seconds of offroad driving counted by Tick; Setup(carId) reads it from the car data.
    /// </summary>
    private int offroadTimeMax = 0;
    public float gravity = 9.8f;
    public float movementDirection = 1f;
    public float offroadTime { get; private set; }

    /// <summary>
    /// Fraction of the current block already driven: distance 30 on a 120-long block gives 0.25.
    /// Without a block it is 0.
    /// </summary>
    public float currentRoadBlockPercent
    {
        get
		{
            if (roadBlock != null)
			{
                return distance / roadBlock.length;
			}
            return 0f;
		}
    }
    /// <summary>
    /// Null asks about the car's own block; a block other than the car's gives 0 rather than a
    /// value past or before it.
    /// </summary>
    public float GetRoadBlockPercent(RoadBlock roadBlock)
    {
        if (roadBlock == null)
        {
            return currentRoadBlockPercent;
        }
        if (this.roadBlock == roadBlock)
		{
            return currentRoadBlockPercent;
		}
        else
        {
            return 0f;
        }
    }
    public float realTotalDistance { get; set; }
    public float totalDistance { get; private set; }
    /// <summary>
    /// Remaining length of the current block, or 0 without a block.
    /// </summary>
    public float distanceToEnd { get { return roadBlock != null ? roadBlock.length - distance : 0f; } }
    public float turnRemains { get { return targetShift - shift; } }
    public float turnDelta { get; set; }
    public float accelerationDelta { get; private set; }

    public float relativeHeight { get; private set; }
    public bool isUsingNitro { get; private set; }
    public bool isUsingOffroad { get; private set; }
    private float _targetSpeed;
    public float targetSpeed
    {
        get { return _targetSpeed; }
        set { _targetSpeed = value; }
    }
    /// <summary>
    /// Holds the unclamped value last assigned to targetShift, so GetForce can report how far
    /// steering pushes past the edge. With a range of ±4.6, assigning 6 stores 4.6 as the target
    /// and 6 here.
    /// </summary>
    private float realTargetShift;
    private float sideVelocity;
    private float _targetShift;
    public float targetShift
    {
        get { return _targetShift; }
        set
        {
            realTargetShift = value;
            _targetShift = value.Clamped(shiftRange.x, shiftRange.y);
        }
    }
    public float shift = 0f;
    public float currentY;
    private float baseY;
    public float verticalSpeed = 0f;
    /// <summary>
    /// Airborne means more than 0.001 above the base height set by SetBaseHeight, measured from the
    /// road surface.
    /// </summary>
    public bool isAired { get { return relativeHeight > baseY + 0.001f; } }
    public Vector2 GetShiftRange()
    {
        return shiftRange;
    }
    public bool isDrifting { get; private set; }

    public TrafficLanesInfo.TrafficLane lane;
    bool tutorialCar = false;

    private float airControlsMultiplier = 0f;

    /// <summary>
    /// Passed by ref to every RoadBlock.CalculateTransformByDistance call, so its value carries
    /// from frame to frame.
    /// </summary>
    private int curvePivotCache = 0;

    /// <summary>
    /// Signed distance from point A to point B along linked blocks, positive when B is ahead; when
    /// the blocks differ both must be non-null, since their lengths are read. The forward walk
    /// starts with what is left of A: A of length 100 at 80, followed by B at 10, gives 20 + 10 =
    /// 30. The backward walk starts at -distanceA and subtracts what is left of B: A at 10 after B
    /// of length 100 at 70 gives -10 - 30 = -40. NaN means B was found in neither direction.
    /// </summary>
    public static float GetSignedDistance(RoadBlock roadBlockA, float distanceA, RoadBlock roadBlockB, float distanceB)
	{
        if (roadBlockA == roadBlockB && roadBlockA != null)
        {
            return distanceB - distanceA;
        }

        float dist = roadBlockA.length - distanceA;
        var roadBlock = roadBlockA.GetNextRoadBlock();
        float result = dist;
        while (roadBlock != null)
		{
            if (roadBlock == roadBlockB)
			{
                return result + distanceB;
			}
            result += roadBlock.length;
            roadBlock = roadBlock.GetNextRoadBlock();
		}

        roadBlock = roadBlockA.GetPreviousRoadBlock();
        result = -distanceA;
        float roadBlockDist = roadBlockB.length - distanceB;
        while (roadBlock != null)
        {
            if (roadBlock == roadBlockB)
            {
                return result - roadBlockDist;
            }
            result -= roadBlock.length;
            roadBlock = roadBlock.GetPreviousRoadBlock();
        }

        return float.NaN;
    }

	public static float GetSignedDistance(Car a, Car b)
	{
        return GetSignedDistance(a.roadBlock, a.distance, b.roadBlock, b.distance);
	}

    /// <summary>
    /// The component stays disabled until Setup, Reset or Revive enables it, so Update does not run
    /// before the car is placed; the body's rest rotation is kept for UpdateView.
    /// </summary>
    void Awake()
    {
        GlobalEvents.OnDriftBegin.Register(this, OnDriftBegin);
        GlobalEvents.OnDriftEnd.Register(this, OnDriftEnd);
        enabled = false;
        if (bodyRoot)
        {
            initialQuatBody = bodyRoot.localRotation;
        }
    }

    private void OnDriftEnd(Car car)
    {
        if (car == this)
        {
            isDrifting = false;
        }
    }

    private void OnDriftBegin(Car car)
    {
        if (car == this)
        {
            isDrifting = true;
        }
    }

    /// <summary>
    /// Half the total lane width plus the offroad width on each side; lanes 8 wide with offroad 1
    /// give -5 to 5. Without lane info the range is zero, which clamps targetShift to 0.
    /// </summary>
    private Vector2 CalculateShiftRange()
    {
        var trafficLanesInfo = RaceController.GetLanesInfo();
        if (trafficLanesInfo == null)
        {
            return Vector2.zero;
        }
        var shiftValue = trafficLanesInfo.GetTotalLength() * 0.5f + trafficLanesInfo.GetOffRoadWidth();
        return new Vector2(-shiftValue, shiftValue);
    }

    /// <summary>
    /// Prepares a car from stats looked up by carId, and does nothing before the race starts.
    /// Tweens on the game-time tweener are dropped so a running lane switch cannot overwrite the
    /// new targets.
    /// </summary>
    public void Setup(int carId, RoadBlock roadBlock, float distance, float startShift)
    {
        if (!RaceController.IsStarted())
        {
            return;
        }
        TweenerGlobal.gameTimeInstance.removeTweens(this);

        var car = Cars.GetCar(carId);
        offroadTimeMax = car.offroad;

        speed = 0f;
        acceleration = car.acceleration;
        normalSpeed = car.speed;
        // Nitro is 30% above normal, so speed 50 gives 65.
        nitroSpeed = normalSpeed * 1.3f;
        normalSpeedVisual = car.speedVisual;
        nitroSpeedVisual = normalSpeedVisual * 1.3f;
        // shiftRange must be computed before targetShift is assigned below, since the setter
        // clamps to it.
        shiftRange = CalculateShiftRange();
        airControlsMultiplier = car.airControlsMultiplier;
        targetSpeed = normalSpeed;
        this.distance = distance;
        this.roadBlock = roadBlock;
        shift = startShift;
        targetShift = startShift;
        roadBlock.CalculateTransformByDistance(distance, transform);
        ResetAcceleration();
        enabled = true;

        // Runs one update at once so position, speed and view are set in the same frame.
        Update();
    }

    /// <summary>
    /// Unsubscribes itself so it runs once per window, then restores the normal target speed and
    /// restarts acceleration.
    /// </summary>
    void OnDialogHide(Window window)
    {
        window.OnHideEnd -= OnDialogHide;
        targetSpeed = normalSpeed;
        accelerationTimer = 0;
    }

    /// <summary>
    /// Prepares a traffic car from a lane, and a non-zero startShift overrides the lane's shift. A
    /// reverse lane sets movementDirection to -1, which runs distance backwards in ApplySpeed and
    /// turns the car 180 degrees in UpdateTransform.
    /// </summary>
    public void Setup(RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float startShift = 0f, bool tutorialCar = false)
    {
        if (!RaceController.IsStarted())
        {
            return;
        }

        TweenerGlobal.gameTimeInstance.removeTweens(this);

        this.lane = lane;
        speed = lane.speed;
        targetSpeed = speed;
        shiftRange = CalculateShiftRange();
        shift = startShift.Abs() > 0 ? startShift : lane.shift;
        targetShift = shift;
        this.tutorialCar = tutorialCar;

        this.distance = distance;
        this.roadBlock = roadBlock;
        movementDirection = lane.reverse ? -1f : 1f;
        // Clearing this makes Tick check again whether the car may start moving.
        nextBlockSpawned = false;

        Vector3 currentPosition;
        Quaternion currentRotation;
        roadBlock.CalculateTransformByDistance(distance, out currentPosition, out currentRotation, ref curvePivotCache);
        enabled = true;
        // Passing 1 / rotationLerpSpeed as deltaTime makes the slerp factor exactly 1, so the car
        // starts with the road's rotation instead of easing into it.
        UpdateTransform(currentPosition, currentRotation, 1f / rotationLerpSpeed);
    }

    /// <summary>
    /// Picks the lane whose centre shift is nearest the car's shift; on a tie the earlier lane
    /// wins, and the lane list must hold at least one entry.
    /// </summary>
    public TrafficLanesInfo.TrafficLane GetClosestTrafficLane()
    {
        var trafficLanesInfo = RaceController.GetLanesInfo();
        var lanes = trafficLanesInfo.lanes;
        var closest = lanes[0];
        foreach (var item in lanes)
        {
            if ((item.shift - shift).Abs() < (closest.shift - shift).Abs())
            {
                closest = item;
            }
        }
        return closest;
    }

    /// <summary>
    /// Positive direction caps the right side, negative the left, at atDistance less half the
    /// collider width; atDistance 3 with extents.x 0.8 caps shift at 2.2. The current target is
    /// clamped at once, and ResetTurnLocks restores the full range.
    /// </summary>
    public void LockTurnDirection(float direction, float atDistance)
    {
        if (direction > 0f)
        {
            shiftRange.y = atDistance - collider.GetBounds(false).extents.x;
        }
        if (direction < 0)
        {
            shiftRange.x = atDistance + collider.GetBounds(false).extents.x;
        }
        targetShift = targetShift.Clamped(shiftRange.x, shiftRange.y);
    }
    public void ResetTurnLocks()
    {
        shiftRange = CalculateShiftRange();
    }

    /// <summary>
    /// Restarts the offroad timer so each offroad stretch is counted from zero.
    /// </summary>
    public void EnableOffroad()
    {
        offroadTimer = 0f;
        isUsingOffroad = true;
    }

    public void DisableOffroad()
    {
        isUsingOffroad = false;
    }

    public void EnableNitro()
    {
        nitroVFX.Play();
        targetSpeed = nitroSpeed;
        isUsingNitro = true;
    }

    public void DisableNitro()
    {
        nitroVFX.Stop(false);
        targetSpeed = normalSpeed;
        isUsingNitro = false;
    }


    public void SetBaseHeight(float newBaseHeight)
    {
        baseY = newBaseHeight;
    }

    /// <summary>
    /// Input is read as 0 to 1 with 0.5 as neutral: the target moves by sensitivity * (direction -
    /// 0.5) per second. With sens 10, on the ground and without nitro, direction 1 over a 0.02
    /// frame adds 0.1, and direction 0 takes 0.1 away. In the air the rate is scaled by
    /// airControlsMultiplier, and nitro halves it.
    /// </summary>
    public void Turn(float direction)
    {
        if (!enabled)
        {
            return;
        }
        if (direction > 0 && !canTurnRight)
        {
            return;
        }
        if (direction < 0 && !canTurnLeft)
        {
            return;
        }
        float airMultiplier = isAired ? airControlsMultiplier : 1f;
        if (isUsingNitro)
        {
            airMultiplier *= 0.5f;
        }
        float sensitivity = sens * airMultiplier;
        var roundedDirection = 0.5f - direction;
        targetShift += sensitivity * -roundedDirection * Time.deltaTime;
    }

    /// <summary>
    /// Positive direction means the right lane. The lane field changes at once, while targetShift
    /// and targetSpeed are tweened from their current values to the new lane's over shiftLerpSpeed
    /// with an in-out sine ease. An earlier switch tween is removed first so the two do not fight.
    /// Returns false for zero direction or no neighbouring lane.
    /// </summary>
    public bool SwitchLane(float direction)
    {
        if (direction == 0f)
        {
            return false;
        }
        var theLane = direction > 0f ? lane.rightLane : lane.leftLane;
        if (theLane == null)
		{
            return false;
		}
        float fromSpeed = speed;
        float toSpeed = theLane.speed;
        float fromShift = targetShift;
        float toShift = theLane.shift;
        lane = theLane;
        var target = this;
        TweenerGlobal.gameTimeInstance.removeTweens(target);

        TweenerGlobal.gameTimeInstance.addTween(this, shiftLerpSpeed, 0f, 1f).onUpdate((self, value) =>
        {
			self.targetShift = Mathf.Lerp(fromShift, toShift, value);
			self.targetSpeed = Mathf.Lerp(fromSpeed, toSpeed, value);
		}).ease(Ease.InOutSine).tag(target);
        return true;
    }

    /// <summary>
    /// Disabling the component stops Tick, freezing the car where it crashed until Revive.
    /// </summary>
    public void Crash()
    {
        if (isUsingNitro)
        {
            isUsingNitro = false;
            ResetEffects();
        }
        enabled = false;
    }

    public void Revive()
    {
        enabled = true;
    }

    public void ResetHeightData()
    {
        currentY = 0f;
        baseY = 0f;
        // Without a block the car is only dropped to height 0 where it stands.
        transform.position = roadBlock != null ? roadBlock.CalculatePointByDistance(distance) : transform.position - Vector3.up * transform.position.y;
    }
    public void ResetRotation()
    {
        transform.rotation = roadBlock != null ? roadBlock.CalculateRotationByDistance(distance) : Quaternion.identity;
    }

    public void ResetRoadData(float toShift = 0f)
    {
        shift = toShift;
        targetShift = toShift;
        ResetHeightData();
    }

    public void ResetAcceleration()
    {
        accelerationTimer = 0f;
    }

    /// <summary>
    /// Clears the block, so Tick returns early even though the component is re-enabled, until a
    /// Setup call gives a new block.
    /// </summary>
    public void Reset()
    {
        roadBlock = null;
        ResetRoadData(0f);
        distance = 0f;
        totalDistance = 0f;
        verticalSpeed = 0f;
        enabled = true;

        isUsingNitro = false;
        isDrifting = false;
        ResetEffects();

        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }
    /// <summary>
    /// Works like Reset but keeps shift, height, effects and transform as they are.
    /// </summary>
    public void OnRelease()
    {
        roadBlock = null;
        distance = 0f;
        totalDistance = 0f;
        verticalSpeed = 0f;
        enabled = true;
    }

    void ResetEffects()
    {
        if (nitroVFX != null)
        {
            nitroVFX.Stop(false);
        }
    }

    private void Update()
    {
        if (RaceController.IsPaused())
        {
            return;
        }

        Tick(Time.deltaTime);
    }

    public float GetForce()
    {
        return shift - realTargetShift;
    }

    public float GetSideVelocity()
    {
        return sideVelocity;
    }

    /// <summary>
    /// Does nothing without a block, so a car cleared by Reset or OnRelease stays put.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (roadBlock == null)
        {
            return;
        }

        // The offroad timer grows while offroad, up to offroadTimeMax, and drains otherwise down
        // to 0. offroadTime is what remains: a max of 3 after 1.2 seconds offroad leaves 1.8.
        if (isUsingOffroad)
        {
            offroadTimer += deltaTime;
            if (offroadTimer > offroadTimeMax)
            {
                offroadTimer = offroadTimeMax;
            }
        }
        else
        {
            offroadTimer -= deltaTime;
            if (offroadTimer <= 0)
            {
                offroadTimer = 0f;
            }
        }
        offroadTime = offroadTimeMax - offroadTimer;

        float airMultiplier = isAired ? airControlsMultiplier : 1f;
        if (isUsingNitro)
        {
            airMultiplier *= 0.5f;
        }

        float newShift = shift;
        float strengthT = 0f;
        if (isPlayerCar)
        {
            float sensitivity = Settings.GetSensitivity();

            float minStrength = 10f;
            float maxStrength = 40f;
            // Maps the sensitivity setting onto 10 to 40 and then scales by 2/10; a setting of 0.5
            // gives (10 + 15) * 2 / 10 = 5, which is then multiplied by strength.
            strengthT = (minStrength + sensitivity * (maxStrength - minStrength)) * 2f / minStrength;

            strengthT *= strength;

            // With strengthT 5, a 0.02 frame, shiftLerpSpeed 6.8 and full accelerationTimer, the
            // shift covers 68% of the gap this frame; the player path ignores the air and nitro
            // multiplier.
            newShift = Mathf.Lerp(shift, targetShift, strengthT * deltaTime * shiftLerpSpeed * accelerationTimer);
            // Only the player path sets sideVelocity, which UpdateView and GetSideVelocity read.
            sideVelocity = shift - targetShift;
        }
        else if (multiplayerControlledByPlayer)
        {
            // Uses a fixed rate of 6.8 instead of shiftLerpSpeed, scaled by the air and nitro
            // multiplier and by accelerationTimer.
            newShift = Mathf.Lerp(shift, targetShift, airMultiplier * deltaTime * 6.8f * accelerationTimer);
        }
        else
        {
            newShift = Mathf.Lerp(shift, targetShift, airMultiplier * shiftLerpSpeed * deltaTime);
        }

        turnDelta = newShift - shift;

        shift = newShift;

        float nitroMultiplier = isUsingNitro ? 2f : 1f;
        if (isPlayerCar || multiplayerControlledByPlayer)
        {
            // acceleration is the number of seconds needed to run the curve from 0 to 1, and nitro
            // halves it: acceleration 2 takes 2 seconds normally and 1 with nitro.
            accelerationTimer += deltaTime / acceleration * nitroMultiplier;
            accelerationTimer = accelerationTimer.Clamped(0f, 1f);
            speed = Mathf.Lerp(baseSpeed, targetSpeed, accelerationCurve.Evaluate(accelerationTimer));
        }
        else
        {
            // Traffic cars wait at speed 0 unless the block has a next block or, for non-tutorial
            // cars, they are in its first half. Once they start moving, nextBlockSpawned stays
            // set, so they keep moving until Setup clears it.
            if (nextBlockSpawned || (roadBlock != null && roadBlock.GetNextRoadBlock() != null) || (!tutorialCar && distance <= roadBlock.length * 0.5f))
            {
                speed = Mathf.Lerp(speed, targetSpeed, shiftLerpSpeed * nitroMultiplier * deltaTime);
                nextBlockSpawned = true;
            }
            else
            {
                speed = 0f;
            }
        }

        speedVisualDelta = Mathf.Lerp(speedVisualDelta, 0f, deltaTime * 2f);
        // With speed 50, nitroSpeed 65 and nitroSpeedVisual 1.3, the visual speed is 1.0 plus the
        // decaying speedVisualDelta.
        speedVisual = nitroSpeedVisual * (speed / nitroSpeed) + speedVisualDelta;

        accelerationDelta = targetSpeed - speed;
        ApplySpeed(deltaTime);

        UpdateView(strengthT);

        if (isPlayerCar)
        {
            if (roadBlock != null && roadBlock.heightCurve != null)
            {
                GameStarter.SetCameraHeight(distance, roadBlock);
            }
            else
            {
                GameStarter.ResetCameraHeight();
            }
        }
    }
    bool nextBlockSpawned = false;
    void UpdateView(float viewStrength)
    {
        if (viewRoot)
        {
            // viewStrength is strengthT from Tick, so yaw is -sideVelocity * viewStrength / 3,
            // clamped to ±5 degrees. Non-player cars pass 0, 3 / 0 is infinity, and the yaw comes
            // out 0.
            var yawRotation = Mathf.Clamp(-sideVelocity * yawRotationMultiplier / (3f / viewStrength), yawClamp.x, yawClamp.y);
            viewRoot.localRotation = Quaternion.AngleAxis(yawRotation, Vector3.up);
        }

        if (bodyRoot)
        {
            float m = accelerationDelta;
            // A gap of 10 at target 50 gives 10 * -1 / 50 * 5 = -1 degree of pitch; with no target
            // speed there is no pitch.
            float accRot = targetSpeed > 0 ? m * -m.Sign() / targetSpeed * 5f : 0f;
            // Resetting to the rest rotation first keeps the pitch and roll from adding up over
            // frames.
            bodyRoot.localRotation = initialQuatBody;
            bodyRoot.Rotate(accRot, 0f, Mathf.Clamp(-sideVelocity * bodyRotationMultiplier / (3f / viewStrength) * accelerationTimer, bodyClamp.x, bodyClamp.y));
        }
    }

    public void ApplySpeed(float deltaTime)
    {
        // Update distance
        distance += (speed + relativeHeight) * movementDirection * deltaTime;

        // Height above the road is added to forward progress. Past the end, the overflow carries
        // into the next block, so 103 on a 100-long block becomes 3; with no next block, distance
        // keeps growing on the current one. At most one boundary is crossed per call.
        if (distance >= roadBlock.length)
        {
            var next = roadBlock.GetNextRoadBlock();
            if (next != null)
            {
                distance -= roadBlock.length;
                roadBlock = next;
            }
        }

        // Going below 0 moves into the previous block from its far end: -2 with a previous block
        // of length 100 gives 98.
        if (distance < 0)
        {
            var prev = roadBlock.GetPreviousRoadBlock();
            if (prev != null)
            {
                distance += prev.length;
                roadBlock = prev;
            }
        }

        // totalDistance follows the visual speed scaled by the mission coefficient, while
        // realTotalDistance adds the actual signed movement.
        totalDistance += speedVisual * deltaTime * Missions.GetDistanceCoefficient();
        realTotalDistance += (speed + relativeHeight) * movementDirection * deltaTime;

        // Update transform
        Vector3 currentPosition;
        Quaternion currentRotation;
        roadBlock.CalculateTransformByDistance(distance, out currentPosition, out currentRotation, ref curvePivotCache);

        // Height is applied before placement so the transform gets the falling y.
        UpdateHeight(ref currentPosition, deltaTime);
        UpdateTransform(currentPosition, currentRotation, deltaTime);
    }

    public void StartTrampolineDown(Quaternion lastRotation)
    {
    }

    public void UpdateTransform(Vector3 targetPosition, Quaternion targetRotation, float deltaTime)
    {
        // The target rotation is the road's, turned 180 degrees for reverse lanes.
        Quaternion newRotation = Quaternion.Slerp(transform.rotation, targetRotation * (movementDirection < 0f ? Quaternion.AngleAxis(180f, Vector3.up) : Quaternion.identity), rotationLerpSpeed * deltaTime);

        // Shift is added along the world X axis, not the road's own right.
        transform.position = targetPosition + Vector3.right * shift;
        // In the air the rotation is left as it is, so a rotation set during a flight stays until
        // the car lands.
        if (!isAired)
        {
            transform.rotation = newRotation;
        }
    }

    public void UpdateHeight(ref Vector3 targetPosition, float deltaTime)
    {
        bool aired = isAired;
        // Each frame the height falls by gravity * deltaTime but never below the road plus baseY;
        // at currentY 5, road 0, gravity 9.8 and a 0.1 frame it becomes 4.02.
        var height = Mathf.Max(currentY - gravity * deltaTime, targetPosition.y + baseY);
        verticalSpeed = height - currentY;
        currentY = height;
        relativeHeight = currentY - targetPosition.y;
        targetPosition.y = currentY;

        // aired was read before this step, so the landing event fires only on the frame the car
        // goes from aired to grounded.
        if (aired != isAired && aired)
        {
            GlobalEvents.OnCarLand.Call(this);
        }
    }
}
