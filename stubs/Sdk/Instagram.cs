// Stands in for the native Instagram plugin (MEInstagramService): Instagram is not installed, so posts and avatars fail.
using System;
using UnityEngine;

public static class MEInstagramService
{
    public static void Init()
    {
    }

    public static void PostImage(byte[] image, string caption, Action onSuccess, Action onFailed)
    {
        onFailed?.Invoke();
    }

    public static void GetAvatar(Action<Texture2D> onSuccess, Action onFailed)
    {
        onFailed?.Invoke();
    }
}
