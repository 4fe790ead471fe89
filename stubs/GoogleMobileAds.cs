// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), not the ad service: no network and
// no ads. Loading marks an ad loaded, showing an interstitial closes it at once as a user would, and
// each step is reported through Debug.Log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("Ads: interstitial " + adUnitId + " loaded");
        }

        /// <summary>Shows a loaded ad once; the user closes it straight away.</summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Ads: interstitial " + adUnitId + " shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            Debug.Log("Ads: interstitial " + adUnitId + " destroyed");
        }
    }

    public class BannerView
    {
        readonly string adUnitId;

        /// <summary>What was last done to the banner: loaded, shown, hidden or destroyed.</summary>
        public string State { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => Set("loaded");
        public void Show() => Set("shown");
        public void Hide() => Set("hidden");
        public void Destroy() => Set("destroyed");

        void Set(string state)
        {
            State = state;
            Debug.Log("Ads: banner " + adUnitId + " " + state);
        }
    }
}
