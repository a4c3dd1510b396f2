/*
 * Android bridge that forwards each call to a Java object, created with the current Unity
 * activity, through AndroidJavaObject. The constructor creates that object and registers one
 * runnable per banner event. Each runnable hands the matching Action to RunOnMainThread, so
 * callbacks run on the next Update. Dispose and OnDestroy both go through DestroyApi, which swaps
 * in empty listeners, disposes the Java object and sets api to null.
 */
using System;
using UnityEngine;

public class AdsSdkBridgeAndroid : AdsSdkBridge, IDisposable {
    /// <summary>
    /// Java-side object used by every call; it is null before CreateApi and after DestroyApi.
    /// </summary>
    private AndroidJavaObject api;

    public AdsSdkBridgeAndroid() {
        CreateApi();
    }

    public void Dispose() {
        DestroyApi();
    }
    
    public override void OnDestroy() {
        base.OnDestroy();
        DestroyApi();
    }

    protected void CreateApi() {
        // The early return stops repeated calls from replacing the Java object or registering
        // listeners twice.
        if (api != null) {
            return;
        }

        AndroidJavaObject currentActivity = GetCurrentActivity();
        api = new AndroidJavaObject("com.moneytapp.sdk.android.unity.AdsUnity", currentActivity);
        // Each lambda reads its Action field when the event fires, not now, so callbacks assigned
        // after construction still take effect.
        AssignEvent("setFullscreenBannerViewListener_onBannerLoaded", () => RunOnMainThread(Fullscreen_OnBannerLoaded));
        AssignEvent("setFullscreenBannerViewListener_onBannerLoadError", () => RunOnMainThread(Fullscreen_OnBannerLoadError));
        AssignEvent("setFullscreenBannerViewListener_onBannerNoAd", () => RunOnMainThread(Fullscreen_OnBannerNoAd));
        AssignEvent("setFullscreenBannerViewListener_onBannerClick", () => RunOnMainThread(Fullscreen_OnBannerClick));
        AssignEvent("setFullscreenBannerViewListener_onBannerClose", () => RunOnMainThread(Fullscreen_OnBannerClose));
        AssignEvent("setTopBannerViewListener_onBannerLoaded", () => RunOnMainThread(Top_OnBannerLoaded));
        AssignEvent("setTopBannerViewListener_onBannerLoadError", () => RunOnMainThread(Top_OnBannerLoadError));
        AssignEvent("setTopBannerViewListener_onBannerNoAd", () => RunOnMainThread(Top_OnBannerNoAd));
        AssignEvent("setTopBannerViewListener_onBannerClick", () => RunOnMainThread(Top_OnBannerClick));
        AssignEvent("setBottomBannerViewListener_onBannerLoaded", () => RunOnMainThread(Bottom_OnBannerLoaded));
        AssignEvent("setBottomBannerViewListener_onBannerLoadError", () => RunOnMainThread(Bottom_OnBannerLoadError));
        AssignEvent("setBottomBannerViewListener_onBannerNoAd", () => RunOnMainThread(Bottom_OnBannerNoAd));
        AssignEvent("setBottomBannerViewListener_onBannerClick", () => RunOnMainThread(Bottom_OnBannerClick));
    }

    protected void DestroyApi() {
        // This guard makes a second call, such as Dispose after OnDestroy, do nothing.
        if (api != null) {
            // A null listener becomes a runnable that does nothing, so the Java setters always
            // receive a runnable rather than null.
            AssignEvent("setFullscreenBannerViewListener_onBannerLoaded", null);
            AssignEvent("setFullscreenBannerViewListener_onBannerLoadError", null);
            AssignEvent("setFullscreenBannerViewListener_onBannerNoAd", null);
            AssignEvent("setFullscreenBannerViewListener_onBannerClick", null);
            AssignEvent("setFullscreenBannerViewListener_onBannerClose", null);
            AssignEvent("setTopBannerViewListener_onBannerLoaded", null);
            AssignEvent("setTopBannerViewListener_onBannerLoadError", null);
            AssignEvent("setTopBannerViewListener_onBannerNoAd", null);
            AssignEvent("setTopBannerViewListener_onBannerClick", null);
            AssignEvent("setBottomBannerViewListener_onBannerLoaded", null);
            AssignEvent("setBottomBannerViewListener_onBannerLoadError", null);
            AssignEvent("setBottomBannerViewListener_onBannerNoAd", null);
            AssignEvent("setBottomBannerViewListener_onBannerClick", null);

            // Disposed only after the listeners are replaced; setting api to null lets CreateApi
            // build a new one.
            api.Dispose();
            api = null;
        }
    }

    protected AndroidJavaObject GetCurrentActivity() {
        // Reads UnityPlayer's static currentActivity and then disposes only the class wrapper; the
        // returned activity object goes to the caller.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        unityPlayer.Dispose();
        return currentActivity;
    }

    /// <summary>
    /// Wraps the listener in an AndroidJavaRunnable and passes it to the named Java setter, so api
    /// must already exist.
    /// </summary>
    protected void AssignEvent(string setter, Action listener) {
        AndroidJavaRunnable listenerRunnable = new AndroidJavaRunnable(() =>
        {
            // The null check happens when the runnable runs, not when it is assigned.
            if (listener != null) {
                listener();
            }
        });
        api.Call(setter, listenerRunnable);
    }


    // INITIALIZATION
    override public void Init(string server, bool debug) {
        // Construction only creates the Java object and listeners; initialization happens here
        // when a caller invokes Init.
        api.Call("init", server, debug);
    }
    override public void LoadFullscreen(string placeId) {
        api.Call("loadFullscreenBanner", placeId);
    }

    override public void ShowFullscreen() {
        api.Call("showFullscreenBanner");
    }

    override public bool FullscreenIsReady() {
        // The Java method's boolean result is returned directly.
        return api.Call<Boolean>("fullscreenIsReady");
    }


    // BANNERS
    protected string BannerSizeAsString(AdsBannerSize bannerSize) {
        // Maps each size to its width as a string, for example Size468x60 to "468"; any other
        // value gives null, which is passed on unchanged.
        switch (bannerSize)
        {
        case AdsBannerSize.Size320x50:
            return "320";
        case AdsBannerSize.Size468x60:
            return "468";
        case AdsBannerSize.Size728x90:
            return "728";
        }
        return null;
    }
    protected string HorizontalGravityAsString(AdsHorizontalGravity gravity) {
        // Maps gravity to a lowercase name; any other value gives null.
        switch (gravity)
        {
        case AdsHorizontalGravity.Left:
            return "left";
        case AdsHorizontalGravity.Right:
            return "right";
        case AdsHorizontalGravity.Center:
            return "center";
        }
        return null;
    }

    // TOP
    override public void ShowTopBanner(string placeId, AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
        // Java receives the place id, width string, gravity string and update flag;
        // ShowTopBannerWithSize(Size728x90, false) sends (defaultTopPlaceId, "728", "center",
        // false).
        api.Call("showTopBannerWithSize", placeId, BannerSizeAsString(bannerSize), HorizontalGravityAsString(horizontalGravity), update);
    }

    override public void HideTopBanner () {
        api.Call("hideTopBanner");
    }

    // BOTTOM
    override public void ShowBottomBanner(string placeId, AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
        api.Call("showBottomBannerWithSize", placeId, BannerSizeAsString(bannerSize), HorizontalGravityAsString(horizontalGravity), update);
    }

    override public void HideBottomBanner () {
        api.Call("hideBottomBanner");
    }


    // LIFE CYCLE 
    override public void OnApplicationFocus(bool focus) {
        // Logs the focus state, then forwards it to the Java side.
        Debug.Log("AdsSdkBridgeAndroid.OnApplicationFocus " + focus);
        api.Call("onUnityApplicationFocus", focus);
    }

    override public void OnApplicationPause(bool pause) {
        Debug.Log("AdsSdkBridgeAndroid.OnApplicationPause " + pause);
        // Forwards the pause state so the Java side can track it.
        api.Call("onUnityApplicationPause", pause);
    }

    override public void OnApplicationQuit() {
        Debug.Log("AdsSdkBridgeAndroid.OnApplicationQuit");
        // Logs and notifies the Java side of quit without disposing api; that happens only in
        // DestroyApi.
        api.Call("onUnityApplicationQuit");
    }
}
