// Stands in for Everyplay gameplay recording and sharing: recording is not supported, nothing is recorded.
using UnityEngine;

public static class EveryplayController
{
    public static bool IsSupported()
    {
        return false;
    }

    public static void StartRecording()
    {
    }

    public static void PauseRecording()
    {
    }

    public static void ResumeRecording()
    {
    }

    public static void EndRecording()
    {
    }

    public static void Show()
    {
    }
}
