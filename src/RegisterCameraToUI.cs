/*
 * Registers this object's camera with NGUITools on Awake and unregisters it on destroy.
 */
using UnityEngine;

public class RegisterCameraToUI : MonoBehaviourExt
{
    public void Awake()
    {
        NGUITools.RegisterCamera(this.camera);
    }

    public override void OnDestroy()
    {
        NGUITools.UnregisterCamera(this.camera);
    }
}
