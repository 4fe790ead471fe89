/*
 * Keeps one AdMob controller alive across scenes. It keeps an interstitial requested, shows it on
 * every third call to showAds, and creates a top banner on request. Awake builds the first
 * interstitial. Each time that ad is closed, the close handler destroys it and requests a new one,
 * so the next show uses a freshly requested ad. The current banner is held in bannerView and
 * replaced on each request.
 */
using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;
using System;

public class AdsControl : MonoBehaviour {

    private static AdsControl _instance;
    InterstitialAd interstitial;
    BannerView bannerView;

    /// <summary>
    /// Static, so the count survives scene loads; it starts at 1 and goes back to 1 after each
    /// interstitial is shown.
    /// </summary>
    public static int interstitialCounter = 1;

    public string AdmobFullID_Android;
    public string AdmobFullID_IOS;
    public string AdmobbannerID_Android;
    public string AdmobbannerID_IOS;

    protected AdsControl() {
    }

    public static AdsControl Instance
    {
        get
        {
            return _instance;
        }
    }

    void start() {
        
    }

    void Awake() {
        // A second copy in a newly loaded scene removes itself before touching _instance, so the
        // first persistent one stays in place.
        if (FindObjectsOfType(typeof(AdsControl)).Length > 1) {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        MakeNewInterstial();

        DontDestroyOnLoad(this.gameObject);
    }

    public void HandleInterstialAdClosed(object sender, EventArgs args)
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        MakeNewInterstial();
    }

    private void MakeNewInterstial() {
        interstitial = new InterstitialAd(AdmobFullID_Android);
        // Closing the ad re-enters HandleInterstialAdClosed, which replaces this ad; that closes
        // the reload cycle.
        interstitial.OnAdClosed += HandleInterstialAdClosed;

        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    public void showAds() {
        Debug.Log("Show ads");
        // Starting from 1, calls one and two only raise the counter (to 2, then 3), and the third
        // call shows the ad and resets it to 1.
        if (interstitialCounter >= 3)
        {
            interstitial.Show();
            interstitialCounter = 1;
        }
        else {
            Debug.Log("show " + interstitialCounter);
            interstitialCounter = interstitialCounter + 1;
        }
    }

    public bool GetRewardAvailable() {
        return false;
    }

    public void HideBannerAds() {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        // Besides the banner, this also discards the current interstitial and requests a new one.
        interstitial.Destroy();
        MakeNewInterstial();
    }

    public void ShowBannerAds()
    {
        RequestBanner();

    }
    private void RequestBanner()
    {
        string adUnitId = AdmobbannerID_Android;
        // The previous banner is destroyed first, so repeated ShowBannerAds calls leave only one
        // banner in place.
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        // Create a 320x50 banner at the top of the screen.
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);

        bannerView.Show();
    }

    private void HandleEventHandler(object sender, EventArgs e)
    {
        bannerView.Hide();
    }
}
