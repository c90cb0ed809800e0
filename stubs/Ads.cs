// Plain stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service that is not rebuilt here:
// a load succeeds one frame later (or fails, when a test asks), and showing an ad prints what it shows.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        private static bool loadsFail;

        /// <summary>
        /// Does nothing in this stub, unlike the Google Mobile Ads SDK, which initializes itself
        /// here.
        /// </summary>
        public static void Initialize(string appId)
        {
        }

        /// <summary>Stand-in only: makes every later LoadAd fail (true) or succeed (false).</summary>
        public static void SetLoadsFail(bool fail)
        {
            loadsFail = fail;
        }

        /// <summary>One frame later calls loaded or, when loads fail, failed.</summary>
        internal static void Answer(Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            bool fail = loadsFail;
            Engine.Later(() =>
            {
                if (fail)
                {
                    // Failures come only from SetLoadsFail, always with this message; the real SDK
                    // fails on network or fill errors.
                    failed(new AdFailedToLoadEventArgs { Message = "No fill" });
                }
                else
                {
                    loaded();
                }
            });
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            /// <summary>
            /// The device id is ignored in this stub, unlike the real builder, which registers it
            /// to receive test ads.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// The unit id, size and position are ignored in this stub; the real banner is created at
        /// that position for that ad unit.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Answer(
                () =>
                {
                    if (!destroyed)
                    {
                        OnAdLoaded?.Invoke(this, EventArgs.Empty);
                    }
                },
                e =>
                {
                    if (!destroyed)
                    {
                        OnAdFailedToLoad?.Invoke(this, e);
                    }
                });
        }

        public void Show()
        {
            if (!destroyed)
            {
                Debug.Log("Ad: banner shown");
            }
        }

        public void Destroy()
        {
            destroyed = true;
        }
    }

    public class InterstitialAd
    {
        private bool loaded;
        private bool destroyed;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Answer(() => loaded = !destroyed, e =>
            {
                if (!destroyed)
                {
                    OnAdFailedToLoad?.Invoke(this, e);
                }
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Debug.Log("Ad: interstitial shown");
            }
        }
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // A failed load leaves the video unloaded and raises nothing.
            MobileAds.Answer(
                () =>
                {
                    loaded = true;
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                },
                e => { });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>The reward is paid on the next frame.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("Ad: rewarded video shown");
            Engine.Later(() => OnAdRewarded?.Invoke(this, new Reward()));
        }
    }
}
