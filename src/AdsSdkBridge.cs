/*
 * Base class for platform ad bridges that holds the fullscreen, top and bottom banner callbacks
 * and the default ids and settings. Its virtual methods do nothing by default, and
 * FullscreenIsReady returns false. The convenience overloads fill in the default placement ids and
 * center gravity, then call the virtual methods. Subclasses pass event callbacks to
 * RunOnMainThread, and Update later runs them on whichever thread calls it. The class is not a
 * MonoBehaviour, so Update and the lifecycle methods run only when other code calls them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdsSdkBridge
{
	/// <summary>
	/// Fullscreen event callbacks; a null one is still queued by subclasses but skipped when Update
	/// runs it.
	/// </summary>
	public Action Fullscreen_OnBannerLoaded;
	public Action Fullscreen_OnBannerLoadError;
	public Action Fullscreen_OnBannerNoAd;
	public Action Fullscreen_OnBannerClick;
	public Action Fullscreen_OnBannerClose;

	/// <summary>
	/// Top and bottom banners have no close callback, unlike fullscreen.
	/// </summary>
	public Action Top_OnBannerLoaded;
	public Action Top_OnBannerLoadError;
	public Action Top_OnBannerNoAd;
	public Action Top_OnBannerClick;
    
	public Action Bottom_OnBannerLoaded;
	public Action Bottom_OnBannerLoadError;
	public Action Bottom_OnBannerNoAd;
	public Action Bottom_OnBannerClick;


    /// <summary>
    /// Used by the parameterless overloads; for example, Init() passes defaultServer and
    /// defaultDebug.
    /// </summary>
    public string defaultFullscreenPlaceId;
    public string defaultTopPlaceId;
    public string defaultBottomPlaceId;
    public string defaultServer;
    public bool defaultDebug;

    public GameObject gameObject;
    /// <summary>
    /// Callbacks waiting for Update; every access locks on this list, so RunOnMainThread may be
    /// called from another thread.
    /// </summary>
    protected List<Action> actionsForMainThread = new List<Action>();

	virtual public void Init(string server, bool debug) {
	}

    public void Init() {
        Init(defaultServer, defaultDebug);
    }

	virtual public void LoadFullscreen(string placeId) {
	}

    public void LoadFullscreen() {
        LoadFullscreen(defaultFullscreenPlaceId);
    }

	virtual public void ShowFullscreen() {
	}

	/// <summary>
	/// Returns false so callers see no ready ad unless a platform subclass overrides it.
	/// </summary>
	virtual public bool FullscreenIsReady() {
		return false;
	}


    // TOP
	virtual public void ShowTopBanner(string placeId, AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
	}

    public void ShowTopBanner(AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
        ShowTopBanner(defaultTopPlaceId, bannerSize, horizontalGravity, update);
    }

    public void ShowTopBannerWithSize(string placeId, AdsBannerSize bannerSize, bool update) {
        ShowTopBanner(placeId, bannerSize, AdsHorizontalGravity.Center, update);
    }

    /// <summary>
    /// Example: ShowTopBannerWithSize(Size320x50, true) becomes ShowTopBanner(defaultTopPlaceId,
    /// Size320x50, Center, true).
    /// </summary>
    public void ShowTopBannerWithSize(AdsBannerSize bannerSize, bool update) {
        ShowTopBannerWithSize(defaultTopPlaceId, bannerSize, update);
    }


    virtual public void HideTopBanner() {
	}


    // BOTTOM
	virtual public void ShowBottomBanner(string placeId, AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
	}

    public void ShowBottomBanner(AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update) {
        ShowBottomBanner(defaultBottomPlaceId, bannerSize, horizontalGravity, update);
    }

    public void ShowBottomBannerWithSize(string placeId, AdsBannerSize bannerSize, bool update) {
        ShowBottomBanner(placeId, bannerSize, AdsHorizontalGravity.Center, update);
    }

    public void ShowBottomBannerWithSize(AdsBannerSize bannerSize, bool update) {
        ShowBottomBannerWithSize(defaultBottomPlaceId, bannerSize, update);
    }


    virtual public void HideBottomBanner() {
    }


	virtual public void OnApplicationFocus(bool focus) {
	}

	virtual public void OnApplicationPause(bool pause) {
	}

	virtual public void OnApplicationQuit() {
	}


    virtual public void OnDestroy() {
    }


    /// <summary>
    /// Only queues the action; it runs at the next Update call, in the order it was added.
    /// </summary>
    protected void RunOnMainThread(Action action) {
        lock (actionsForMainThread) {
            actionsForMainThread.Add(action);
        }
    }

    /// <summary>
    /// Takes a snapshot and clears the queue under the lock, then runs the actions outside it so
    /// other threads are not blocked while callbacks run; actions queued during this loop wait for
    /// the next Update.
    /// </summary>
    public void Update() {
        List<Action> actions = null;
        lock (actionsForMainThread) {
            actions = new List<Action>(actionsForMainThread);
            actionsForMainThread.Clear();
        }
        if (actions != null) {
            foreach (Action action in actions) {
                if (action != null) {
                    action();
                }
            }
        }
    }
    
    
    // receive message from bridge
    virtual public void OnMessage(string message) {
    }
}
