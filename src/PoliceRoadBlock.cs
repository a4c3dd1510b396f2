/*
 * A police road block that stands still on the road. It can be placed by a
 * PoliceRoadBlockController at one of its road points, or through the IPoliceEntity Setup at the
 * player's position plus an offset. It stays disabled until Setup, so Update only runs while the
 * block is placed. Update releases it as an evade once the player is far enough past it. Finish
 * returns it to whichever controller placed it and unregisters its events.
 */
using UnityEngine;
using com.welretec.ProtectorPursuit;

public class PoliceRoadBlock : MonoBehaviourExt, PoliceController.IPoliceEntity {
    public Car car;

    private GameplayInfo.PoliceProperties policeProperties;
    private PoliceController policeController;
    private PoliceRoadBlockController roadBlockController;

    public bool hard;

    /// <summary>
    /// Update reads policeProperties, which is only assigned in Setup.
    /// </summary>
    void Awake() { enabled = false; }

    private void Update() {
        var playerCar = PlayerCar.GetCar();

        // Uses the same signed distance as PoliceCar, so a large positive value means the player
        // has passed the block.
        if (Car.GetSignedDistance(car, playerCar) > policeProperties.policeRoadBlockReleaseDistance) {
            GlobalEvents.OnPoliceEntityEvade.Call(this);
            Finish();
        }
    }

    public void SetHard() { hard = true; }


    public void SetEasy() { hard = false; }

    /// <summary>
    /// Always false, so PoliceController.CheckCollisions never reports a road block.
    /// </summary>
    public bool IsCollide(ME.MECollider collider) { return false; }

    public Car GetCar() { return car; }

    public void Crash() { }

    public void Setup(PoliceRoadBlockController roadBlockController, RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float shift) {
        // Before the race starts the block stays disabled with no events registered.
        if (!RaceController.IsStarted())
            return;
        this.roadBlockController = roadBlockController;
        policeProperties         = RaceController.GetGameplayInfo().policeProperties;
        car.Setup(roadBlock, lane, distance, shift);

        RegisterEvents();
        enabled = true;
    }

    public void Setup(PoliceController policeController, RoadBlock roadBlock, TrafficLanesInfo.TrafficLane lane, float distance, float shift) {
        this.policeController = policeController;
        policeProperties      = RaceController.GetGameplayInfo().policeProperties;
        // The shift argument is not used; this overload always places the block at shift 0.
        car.Setup(roadBlock, lane, distance + policeProperties.policeRoadBlockSpawnOffset, 0);

        RegisterEvents();
        enabled = true;
    }

    private void RegisterEvents() {
        GlobalEvents.OnReleaseAllCars.Register(this, ResetAll);
        GlobalEvents.OnReset.Register(this, Finish);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnPlayerCarCrash);
    }

    public float GetSpawnInterval() { return policeProperties.policeRoadBlockSpawnInterval; }

    /// <summary>
    /// Any player crash while the block is registered is reported as a catch by this block.
    /// </summary>
    private void OnPlayerCarCrash(Car playerCar) { GlobalEvents.OnPoliceEntityCatchPlayer.Call(this); }

    private void ResetAll(bool playVFX, bool backwardsOnly) { Finish(); }

    private void Finish() {
        // PoliceController is tried before the road block controller.
        if (policeController != null) {
            policeController.ReleaseEntity(this, 0);
        } else if (roadBlockController != null) {
            roadBlockController.ReleaseEntity(this);
        }

        GlobalEvents.OnReleaseAllCars.Unregister(ResetAll);
        GlobalEvents.OnReset.Unregister(Finish);
        GlobalEvents.OnPlayerCarCrash.Unregister(OnPlayerCarCrash);
        enabled = false;
    }
}
