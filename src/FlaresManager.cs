using UnityEngine;

// The camera the lens flares are drawn for: the garage, photo, race or crash camera.
public static class FlaresManager
{
    public static Camera flaresCamera;
}
