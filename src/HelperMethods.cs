using System;
using System.IO;
using UnityEngine;

public static class HelperMethods
{
    public const float IMPULSE_DURATION = 1f;

    // Pushes the object: the per-frame shift and turn fade out over a second (tweens tagged with owner)
    public static void AddImpulse(object owner, Transform transform, Vector3 impulse, Quaternion angularImpulse)
    {
        TweenerGlobal.instance.addTween(transform, IMPULSE_DURATION, 1f, 0f).tag(owner).onUpdate((obj, value) =>
        {
            if (obj == null) return;
            obj.position += impulse * value;
            obj.rotation = Quaternion.Slerp(Quaternion.identity, angularImpulse, value) * obj.rotation;
        });
    }

    // Saves a photo (PNG bytes) into the gallery folder of the app
    public static void SaveToGallery(this byte[] photo, string name, Action onSuccess, Action onFailed)
    {
        try
        {
            var folder = Path.Combine(Application.persistentDataPath, "Gallery");
            Directory.CreateDirectory(folder);
            var file = "RoadSmash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png";
            File.WriteAllBytes(Path.Combine(folder, file), photo);
        }
        catch (Exception e)
        {
            Debug.LogWarning("SaveToGallery: " + e.Message);
            if (onFailed != null) onFailed();
            return;
        }
        if (onSuccess != null) onSuccess();
    }
}
