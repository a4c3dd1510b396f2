using System;

// Rewarded video over the ads SDK, with the per-key daily counters UserData keeps
public static class VideoService
{
    public enum Type
    {
        None,
        Rewarded
    }

    // The video whose reward is not yet given (UserData.AddAward clears it)
    public static Type lastVideoType = Type.None;

    public static bool CanShowVideo()
    {
        return Services.AdsSdkController.CanShowVideo();
    }

    public static bool CanShowVideoToday(string counterKey)
    {
        return !UserData.WasVideoToday(counterKey);
    }

    public static void ShowVideo(Action onSuccess, Action onFailed = null, string counterKey = null)
    {
        if (!CanShowVideo())
        {
            if (onFailed != null) onFailed();
            return;
        }

        Services.AdsSdkController.ShowVideo(() => {
            lastVideoType = Type.Rewarded;
            UserData.SetVideoToday(counterKey);
            if (onSuccess != null) onSuccess();
        }, onFailed);
    }
}
