/*
 * Drives three Google Mobile Ads interstitials. A regular full-screen ad is gated by a per-second
 * delay countdown, a purchase ad reports its load and close through events, and a gift video
 * becomes available after a longer countdown and must be watched several times. SDK callbacks only
 * set flags, and Update checks those flags each frame while online to do the follow-up work:
 * requesting replacement ads, restarting timers, updating the gift button and raising listeners.
 * Both countdowns live on Game.Instance.Player as AdDelayTimer and GiftDelayTimer and are ticked
 * once per second by InvokeRepeating. Initialize issues the first requests and starts both
 * countdowns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zalvitor;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between regular full-screen ads, because AdDelayTimer ticks once per second; the
    /// countdown resets to this value when it expires.
    /// </summary>
    public const int AD_DELAY_DURATION = 180;
    /// <summary>
    /// Seconds (30 minutes) the gift countdown waits after a gift video fails to load or after the
    /// last required gift video has been watched.
    /// </summary>
    public const int GIFT_DELAY_DURATION = 1800;

    /// <summary>
    /// While this is false, a loaded gift video does not show the gift button; the loaded flag
    /// stays set until this becomes true.
    /// </summary>
    public bool GiftAdsAllowed;

    /// <summary>
    /// giftVideoEnabled records that the gift video actually opened, and giftVideoClosed is
    /// honoured only after that, so a close without an open gives no reward.
    /// </summary>
    private bool giftVideoEnabled;
    private bool giftVideoClosed;
    private bool giftAdLoaded;
    private InterstitialAd interstitial;   
    private InterstitialAd giftInterstitial;

    public InterstitialAd purchaseAd;

    /// <summary>
    /// timerExpired grants permission for exactly one full-screen ad; timerEnabled stops a second
    /// InvokeRepeating of AdDelayTimer from stacking on the first.
    /// </summary>
    private bool timerExpired;
    private bool timerEnabled;

    public bool purchaseAdLoaded;
    private bool purchaseAdEnabled;
    private bool purchaseAdClosed;

    /// <summary>
    /// Set from SDK callbacks and consumed, then cleared, in Update.
    /// </summary>
    bool handleInterstitialClosed = false;
    bool handleInterstitialFailedToLoad = false;
    bool handleGiftVideoFailedToLoad = false;

    private String INTERSTITIAL_AD = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    private String VIDEO_AD = "YOUR_VIDEO_AD_UNIT_ID";

    public event System.EventHandler purchaseAdClosedListener;
    public event System.EventHandler purchaseAdLoadedListener;

    void Start()
    {
    }

    public void Initialize()
    {
        RequestInterstitial();
        RequestPurchaseAd();
        StartAdDelayTimer();

        StartGiftDelayTimer();
    }

    /// <summary>
    /// Does nothing while offline. Each call creates a new InterstitialAd with its own handlers and
    /// replaces the previous reference.
    /// </summary>
    private void RequestGiftAd() 
    {
        if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        Debug.Log("RequestGiftAd");

        giftInterstitial = new InterstitialAd(VIDEO_AD);
        giftInterstitial.OnAdLoaded += HandleGiftVideoLoaded;
        giftInterstitial.OnAdFailedToLoad += HandleGiftVideoFailedToLoad;
        giftInterstitial.OnAdOpening += HandleGiftVideoOpened;
        giftInterstitial.OnAdClosed += HandleGiftVideoClosed;
        giftInterstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        giftInterstitial.LoadAd(createAdRequest());
    }

    public void RequestPurchaseAd()
    {
        // The loaded flag is cleared before the offline check, so it stays false while offline.
        purchaseAdLoaded = false;
        if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        purchaseAd = new InterstitialAd(VIDEO_AD);

        purchaseAd.OnAdLoaded += HandlePurchaseAdLoaded;
        purchaseAd.OnAdFailedToLoad += HandlePurchaseAdFailedToLoad;
        purchaseAd.OnAdOpening += HandlePurchaseAdOpened;
        purchaseAd.OnAdClosed += HandlePurchaseAdClosed;
        purchaseAd.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        purchaseAd.LoadAd(createAdRequest());
    }

    private void RequestInterstitial()
    {
        if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        Debug.Log("RequestInterstitial");
        interstitial = new InterstitialAd(INTERSTITIAL_AD);

        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        interstitial.LoadAd(createAdRequest());
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("Ad closed");
        handleInterstitialClosed = true;
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialLoaded");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleInterstitialFailedToLoad: " + args.Message);
        Util.NewAnalyticsEvent("FullscreenAdFailedToLoad");
        handleInterstitialFailedToLoad = true;
    }

    void StopAdDelayTimer()
    {
        Debug.Log("Stopping duration timer");
        CancelInvoke("AdDelayTimer");
        timerExpired = false;
        timerEnabled = false;
        Game.Instance.Player.AdDelayTimer = 0;
    }

    public bool PurchaseAdAvailability()
    {
        // Checks the SDK's IsLoaded state directly, because Update clears purchaseAdLoaded once it
        // has raised the loaded event.
        return purchaseAd != null && purchaseAd.IsLoaded() 
            && Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOnline;
    }

    /// <summary>
    /// Expects a purchase ad to exist, which PurchaseAdAvailability checks. The regular ad
    /// countdown is stopped and zeroed before the ad is shown.
    /// </summary>
    public void ShowPurchaseAd()
    {
        Util.NewAnalyticsEvent("PurchaseAdShown");

        StopAdDelayTimer();
        
        Debug.Log("showing purchase ad");
        purchaseAdClosed = false;

        purchaseAd.Show();
    }

    public void HandlePurchaseAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandlePurchaseAdOpened");
        purchaseAdEnabled = true;
    }

    public void HandlePurchaseAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandlePurchaseAdClosed");

        // A close counts only if the ad opened first.
        if (purchaseAdEnabled) purchaseAdClosed = true;
    }

    public void HandlePurchaseAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandlePurchaseAdLoaded");
        purchaseAdLoaded = true;
    }

    public void HandlePurchaseAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Util.NewAnalyticsEvent("PurchaseAdFailedToLoad");
        purchaseAdLoaded = false;
    }

    /// <summary>
    /// When no gift ad has been requested, nothing is shown, but the countdown is stopped either
    /// way.
    /// </summary>
    public void ShowGiftVideo()
    {
        Util.NewAnalyticsEvent("GiftVideoShown");

        StopAdDelayTimer();

        Debug.Log("showing gift video");
        giftVideoClosed = false;

        if (giftInterstitial != null)
            giftInterstitial.Show();
    }

    public void HandleGiftVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleGiftVideoOpened");
        giftVideoEnabled = true;
    }

    public void HandleGiftVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleGiftVideoClosed");
        if (giftVideoEnabled) giftVideoClosed = true;
    }

    public void HandleGiftVideoLoaded(object sender, EventArgs args)
    {
        giftAdLoaded = true;
        Debug.Log("HandleGiftVideoLoaded");
    }

    public void HandleGiftVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleGiftVideoFailedToLoad: " + args.Message);
        Util.NewAnalyticsEvent("GiftVideoFailedToLoad");
        handleGiftVideoFailedToLoad = true;
    }

    /// <summary>
    /// While offline, or before the cloud service exists, all flag handling is skipped; the flags
    /// stay set and are handled once the game is back online.
    /// </summary>
    public void Update()
    {
        if (Game.Instance.CloudService == null || Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        // A failed gift load restarts the full 1800-second gift countdown.
        if (handleGiftVideoFailedToLoad)
        {
            handleGiftVideoFailedToLoad = false;
            Game.Instance.Player.GiftDelayTimer = GIFT_DELAY_DURATION;
            StartGiftDelayTimer();
        }

        // Both interstitial branches return early, so purchase and gift flags wait until the next
        // frame.
        if (handleInterstitialFailedToLoad)
        {
            handleInterstitialFailedToLoad = false;
            // The failed ad is dropped, so RequestFullScreenAd requests a new one.
            interstitial = null;

            StartAdDelayTimer();
            return;
        }
        else if (handleInterstitialClosed)
        {
            handleInterstitialClosed = false;
            RequestInterstitial();
            StartAdDelayTimer();
            return;
        }

        // Clearing the flag first makes the loaded listener fire once per load.
        if (purchaseAdLoaded) {
            purchaseAdLoaded = false;

            if (purchaseAdLoadedListener != null) {
                purchaseAdLoadedListener(null, new EventArgs());
            }
        }

        // A purchase close takes priority, so a gift close seen in the same frame is handled on
        // the next one.
        if (purchaseAdEnabled && purchaseAdClosed) {
            purchaseAdEnabled = false;
            purchaseAdClosed = false;

            RequestPurchaseAd();

            if (purchaseAdClosedListener != null) {
                purchaseAdClosedListener(null, new EventArgs());
            }
        } 
        else if (giftVideoEnabled && giftVideoClosed)
        {
            giftVideoEnabled = false;
            giftVideoClosed = false;

            // Each watched gift video lowers the remaining count shown on the gift button;
            // HandlePostGiftAwardActions decides whether to wait or to load the next video.
            Game.Instance.Player.VideosToWatch -= 1;
            UpdateGiftUI();
            GameMode.SetGiftButtonEnabled(false);

            Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EGiftAwardedPopup, true);
        }

        if (giftAdLoaded && GiftAdsAllowed)
        {
            giftAdLoaded = false;
            GameMode.ShowGiftButton();
        }
    }

    /// <summary>
    /// When no videos remain, the 1800-second wait starts again; otherwise the next gift video is
    /// requested at once. Game data is saved, and the regular ad countdown resumes ticking.
    /// </summary>
    public void HandlePostGiftAwardActions()
    {
        if (Game.Instance.Player.VideosToWatch == 0)
        {
            Game.Instance.Player.GiftDelayTimer = GIFT_DELAY_DURATION;
            StartGiftDelayTimer();
        } else
            RequestGiftAd();

        Game.Instance.SaveGameData();
        InvokeRepeating("AdDelayTimer", 0.001f, 1);
    }

    /// <summary>
    /// Every request carries the games and sports keywords.
    /// </summary>
    private AdRequest createAdRequest() 
    {
        AdRequest.Builder builder = new AdRequest.Builder();
        builder.AddKeyword("games");
        builder.AddKeyword("sports");
        return builder.Build();
    }

    /// <summary>
    /// If time remains, DelayTimerForGifts ticks the countdown every second. At zero the gift is
    /// offered straight away: the button is shown if an ad is already loaded, and otherwise a new
    /// ad is requested.
    /// </summary>
    public void StartGiftDelayTimer()
    {
        if (Game.Instance.Player.GiftDelayTimer > 0)
        {
            Debug.Log("Starting gift delay timer: " + Game.Instance.Player.GiftDelayTimer);
            InvokeRepeating("DelayTimerForGifts", 0.001f, 1);
        } else
        {
            UpdateGiftUI();

            if (giftInterstitial != null && giftInterstitial.IsLoaded()) GameMode.ShowGiftButton();
            else RequestGiftAd();
        }
    }

    /// <summary>
    /// Example: starting at 3, the ticks give 2, 1 and 0. At 0 the player is given 2 to 4 videos to
    /// watch, because integer Random.Range excludes the upper bound 5, and the repeat is cancelled.
    /// Game data is saved on every tick.
    /// </summary>
    private void DelayTimerForGifts()
    {
        Game.Instance.Player.GiftDelayTimer--;

        if (Game.Instance.Player.GiftDelayTimer == 0)
        {
            Game.Instance.Player.VideosToWatch = UnityEngine.Random.RandomRange(2, 5);
            UpdateGiftUI();

            if (giftInterstitial != null && giftInterstitial.IsLoaded()) GameMode.ShowGiftButton();
            else RequestGiftAd();

            CancelInvoke("DelayTimerForGifts");
        }

        Game.Instance.SaveGameData();
    }

    public void UpdateGiftUI()
    {
        if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        GameMode.UpdateGiftButton(Game.Instance.Player.VideosToWatch);
    }

    /// <summary>
    /// The timerEnabled guard means repeated calls never start two countdowns.
    /// </summary>
    void StartAdDelayTimer()
    {
        if (timerEnabled)
        {
            return;
        }
        InvokeRepeating("AdDelayTimer", 0.001f, 1);
        timerEnabled = true;
    }

    /// <summary>
    /// Counts AdDelayTimer down once per second. At zero or below it grants one ad, resets the
    /// counter to 180 and stops repeating.
    /// </summary>
    void AdDelayTimer()
    {
        Game.Instance.Player.AdDelayTimer--;

        if (Game.Instance.Player.AdDelayTimer <= 0)
        {
            timerExpired = true;
            Game.Instance.Player.AdDelayTimer = AdManager.AD_DELAY_DURATION;
            CancelInvoke("AdDelayTimer");
            timerEnabled = false;
        }
    }

    //# Always check the delay timer so that the player does not see too many ads,
    // # only run the RequestInterstitial code when the Video ad object is ready, 
    // # show the ad when possible
    public void RequestFullScreenAd()
    {
        // Nothing happens for players with ads disabled or while offline.
        if (Game.Instance.CloudService == null || Game.Instance.Player.AdsDisabled ||
            Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOffline) return;

        // The expiry is used up even when the ad has not finished loading. Because the timer is
        // already disabled by then, the next call falls through and restarts the countdown.
        if (timerExpired && interstitial != null)
        {
            timerExpired = false;

            
            if (interstitial.IsLoaded())
            {
                Util.NewAnalyticsEvent("FullScreenAdShown");
                interstitial.Show();
            } else {
                Debug.Log("interstitial not loaded");
            }
        }
        else
        {
            // A dropped or never-created interstitial is requested here but can only be shown by a
            // later call.
            if (interstitial == null) RequestInterstitial();

            Debug.Log("No permission to show ad, timer has not expired or not started");

            if (!timerEnabled)
            {
                Debug.Log("Timer enabled is false, starting duration timer");
                StartAdDelayTimer();
            }
        }
    }

}
