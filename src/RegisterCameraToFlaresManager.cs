using UnityEngine;

/// <summary>
/// Points FlaresManager at this object's camera when GlobalEvents reports a player car crash.
/// </summary>
public class RegisterCameraToFlaresManager : MonoBehaviourExt
{
    public void OnEnable()
    {
        GlobalEvents.OnPlayerCarCrash.Register(this, this.OnCrash);
    }

    public void OnDisable()
    {
        GlobalEvents.OnPlayerCarCrash.Unregister(this.OnCrash);
    }

    void OnCrash(Car playerCar)
    {
        // Each crash reassigns the static camera, so the last registered handler to run wins.
        FlaresManager.flaresCamera = this.camera;
    }
}
