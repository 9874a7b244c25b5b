// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api). No ad network: a load reports loaded at once,
// Show reports opening and then closed (no screen to show on), Hide/Destroy take the banner down. `events`
// records what was raised, for the host to read.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }

    public class AdSize
    {
        public int Width, Height;
        public AdSize(int w, int h) { Width = w; Height = h; }
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);
    }
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Test device ids and keywords are dropped here; the real builder puts them on the
            /// request.
            /// </summary>
            public Builder AddTestDevice(string id) => this;
            public Builder AddKeyword(string k) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class AdEvents
    {
        /// "banner loaded", "banner shown", "interstitial opened", ... in the order raised.
        public static readonly List<string> events = new List<string>();
        public static bool bannerVisible;
        internal static void Add(string e) { lock (events) events.Add(e); }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        /// <summary>
        /// Loaded is raised at once and failure never; the SDK answers later, from the network.
        /// </summary>
        public void LoadAd(AdRequest r)
        {
            AdEvents.Add("banner loaded");
            AdEvents.bannerVisible = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }
        public void Show() { AdEvents.bannerVisible = true; AdEvents.Add("banner shown"); }
        public void Hide() { AdEvents.bannerVisible = false; AdEvents.Add("banner hidden"); }
        public void Destroy() { AdEvents.bannerVisible = false; AdEvents.Add("banner destroyed"); }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest r)
        {
            loaded = true;
            AdEvents.Add("interstitial loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdEvents.Add("interstitial opened");
            // Closed follows at once, where the SDK raises it only when the user dismisses the ad.
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            AdEvents.Add("interstitial closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
        public void Destroy() { loaded = false; AdEvents.Add("interstitial destroyed"); }
    }
}
