// Stands in for the MoneyTapp ads SDK (AdsSdk component and its native bridge): a blank video is always ready and is watched
// to the end; there is no banner to show.
using System;
using UnityEngine;

public enum AdsBannerSize
{
    Size320x50,
    Size468x60,
    Size728x90
}

public enum AdsHorizontalGravity
{
    Left,
    Center,
    Right
}

public class AdsSdk : MonoBehaviour
{
    public Bridge sdk = new Bridge();

    // The native bridge: a video loads and plays to its end; every banner request is answered "no ad".
    public class Bridge
    {
        bool videoLoaded;

        public Action Video_OnBannerLoaded;
        public Action Video_OnBannerLoadError;
        public Action Video_OnBannerOpen;
        public Action Video_OnBannerClose;
        public Action Video_OnVideoStarted;
        public Action Video_OnVideoCompleted;

        public Action Fullscreen_OnBannerLoaded;
        public Action Fullscreen_OnBannerLoadError;
        public Action Fullscreen_OnBannerNoAd;
        public Action Fullscreen_OnBannerClick;
        public Action Fullscreen_OnBannerClose;

        public Action Top_OnBannerLoaded;
        public Action Top_OnBannerLoadError;
        public Action Top_OnBannerNoAd;
        public Action Top_OnBannerClick;

        public Action Bottom_OnBannerLoaded;
        public Action Bottom_OnBannerLoadError;
        public Action Bottom_OnBannerNoAd;
        public Action Bottom_OnBannerClick;

        public void Init(string server, bool debug)
        {
        }

        public void LoadVideo()
        {
            SdkDispatcher.Post(() => {
                videoLoaded = true;
                Video_OnBannerLoaded?.Invoke();
            });
        }

        public bool VideoIsReady()
        {
            return videoLoaded;
        }

        public void ShowVideo()
        {
            videoLoaded = false;
            SdkDispatcher.Post(() => {
                Video_OnVideoStarted?.Invoke();
                Video_OnVideoCompleted?.Invoke();
            });
        }

        public void LoadFullscreen()
        {
            SdkDispatcher.Post(() => Fullscreen_OnBannerNoAd?.Invoke());
        }

        public bool FullscreenIsReady()
        {
            return false;
        }

        public void ShowFullscreen()
        {
        }

        public void ShowTopBanner(AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update)
        {
            SdkDispatcher.Post(() => Top_OnBannerNoAd?.Invoke());
        }

        public void HideTopBanner()
        {
        }

        public void ShowBottomBanner(AdsBannerSize bannerSize, AdsHorizontalGravity horizontalGravity, bool update)
        {
            SdkDispatcher.Post(() => Bottom_OnBannerNoAd?.Invoke());
        }

        public void HideBottomBanner()
        {
        }
    }
}
