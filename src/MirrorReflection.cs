using UnityEngine;

// The garage floor mirror: keeps the reflection camera at the mirror image of cam across the mirror plane.
public class MirrorReflection : MonoBehaviour
{
    public Camera cam;
    public Camera reflectionCamera;

    public void LateUpdate()
    {
        if (cam == null || reflectionCamera == null) return;

        var normal = transform.up;
        var point = transform.position;
        var source = cam.transform;

        reflectionCamera.transform.position = Reflect(source.position - point, normal) + point;
        reflectionCamera.transform.rotation = Quaternion.LookRotation(Reflect(source.forward, normal), Reflect(source.up, normal));
        reflectionCamera.fieldOfView = cam.fieldOfView;
    }

    private static Vector3 Reflect(Vector3 vector, Vector3 normal)
    {
        return vector - 2f * Vector3.Dot(vector, normal) * normal;
    }
}
