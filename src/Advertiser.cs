/*
 * Wraps Google Mobile Ads for one banner, one interstitial and one rewarded video, each held in a
 * field of a single singleton component. Start initializes the SDK once and requests a bottom
 * banner. A failed banner or interstitial load schedules one retry three seconds later, and a flag
 * for each format stops overlapping failures from starting more than one coroutine. The banner
 * shows itself when its load event fires, while the interstitial and rewarded video wait for
 * callers to invoke their Show methods, which act only once the ad reports it is loaded.
 * Rewarded-video load and reward outcomes reach the rest of the game as CommandGameEvent
 * broadcasts.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds.Api;

public class Advertiser : NormalSingleton<Advertiser>
{
    #region Field
    /// <summary>
    /// Current banner; each RequestBanner replaces it and StopBannerView sets it to null.
    /// </summary>
    private BannerView bannerView;
    private InterstitialAd interstitial;
    /// <summary>
    /// Set to RewardBasedVideoAd.Instance by RequestRewardBasedVideo and null before that, so
    /// ShowRewardBasedVideo does nothing until a request has been made.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Keeps Start from initializing the SDK and requesting a banner a second time.
    /// </summary>
    private bool isInitialized = false;

    /// <summary>
    /// True while a banner retry coroutine is waiting, so further load failures in that window add
    /// no extra retries.
    /// </summary>
    private bool bannerRequesting = false;
    /// <summary>
    /// The same retry guard, for the interstitial.
    /// </summary>
    private bool interstitialRequesting = false;
    #endregion

    #region Load Functions
    public void Load()
    {
    }
    #endregion

    #region Mono Functions
    private void OnEnable()
    {
        NormalSingleton<GameEventManager>.Instance.AddListener<CommandGameEvent>(OnGameEvent);
    }

    private void OnDisable()
    {
        if (NormalSingleton<GameEventManager>.Instance != null)
        {
            // Undoes the subscription made in OnEnable; the null check skips the call when the
            // manager instance is gone.
            NormalSingleton<GameEventManager>.Instance.RemoveListener<CommandGameEvent>(OnGameEvent);
        }
    }

    public void Start()
    {
        if (!isInitialized)
        {
            MobileAds.Initialize("ca-app-pub-0000000000000000~0000000000");
            isInitialized = true;
            NormalSingleton<Advertiser>.Instance.RequestBanner();
        }
    }
    #endregion

    #region Banner
    public void RequestBanner()
    {
        // Destroys any existing banner first, so only one native banner view is held at a time.
        StopBannerView();

        string bannerId = "ca-app-pub-0000000000000000/0000000000";

        bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

        if (bannerView != null)
        {
            bannerView.LoadAd(request);

            // Removing before adding keeps each handler attached at most once to this view.
            bannerView.OnAdLoaded -= OnAdLoaded;
            bannerView.OnAdLoaded += OnAdLoaded;

            bannerView.OnAdFailedToLoad -= OnAdFailedToLoad;
            bannerView.OnAdFailedToLoad += OnAdFailedToLoad;
        }
    }

    IEnumerator CoRequestBanner()
    {
        // After three seconds a fresh banner is built; the flag clears only after the new request
        // is issued, so any failure reported during the wait is ignored.
        yield return new WaitForSeconds(3f);
        RequestBanner();
        bannerRequesting = false;
    }

    private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        if (!bannerRequesting)
        {
            bannerRequesting = true;
            StartCoroutine(CoRequestBanner());
        }
    }

    private void OnAdLoaded(object sender, EventArgs e)
    {
        if (bannerView != null)
        {
            // Showing on load makes the banner appear as soon as its request succeeds.
            bannerView.Show();
        }
    }
    #endregion

    #region Interstitial
    public void RequestInterstitial()
    {
        string interstitialId = "ca-app-pub-0000000000000000/1111111111";

        // Every call destroys the interstitial held before and builds a new one.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(interstitialId);
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

        if (interstitial != null)
        {
            interstitial.LoadAd(request);

            interstitial.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
            interstitial.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
        }
    }

    IEnumerator CoRequestInterstitial()
    {
        yield return new WaitForSeconds(3f);
        RequestInterstitial();
        interstitialRequesting = false;
    }

    private void OnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        if (!interstitialRequesting)
        {
            interstitialRequesting = true;
            StartCoroutine(CoRequestInterstitial());
        }
    }

    public void ShowInterstitial()
    {
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                // Shows only when the play count is a multiple of three: counts 0, 3, 6 and 9 show
                // the ad, while 4 or 5 leave it loaded for a later call.
                if (NormalSingleton<UserManager>.Instance.GetPlayCount() % 3 == 0)
                    interstitial.Show();
            }
        }
    }
    #endregion

    #region RewardBasedVideo
    public void RequestRewardBasedVideo()
    {
        string rewardVideoId = "ca-app-pub-3940256099942544/5224354917";

        // The rewarded video object is a shared instance, so handlers are detached before being
        // attached to avoid duplicate callbacks on repeated requests.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;

            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

            AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
            // The load starts after the handlers are attached, so the loaded event for this
            // request is caught.
            rewardBasedVideo.LoadAd(request, rewardVideoId);
        }
    }

    public void ShowRewardBasedVideo()
    {
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        // Tells listeners through the game event manager that a rewarded video is ready to show.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnRewardVideoLoaded", -1, ""));
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward details in args are not passed on; listeners receive only the event name.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnRewardVideoRewarded", -1, ""));
    }
    #endregion

    #region Common Functions

    public void StopBannerView()
    {
        if (bannerView != null)
        {
            // Destroy releases the native banner, and clearing the field lets OnAdLoaded and the
            // next RequestBanner see that no view exists.
            bannerView.Destroy();
            bannerView = null;
        }
    }
    #endregion

    #region GameEvent
    /// <summary>
    /// Receives CommandGameEvent broadcasts while the component is enabled; it takes no action on
    /// them.
    /// </summary>
    private void OnGameEvent(CommandGameEvent gameEvent)
    {
    }
    #endregion
}
