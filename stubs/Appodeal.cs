// Stand-in for Appodeal (AppodealAds.Unity): ads that load a frame after they are asked for, show (shown, then closed
// a few seconds of unscaled time later; a rewarded one finished first) and calling the game's listeners. A test may set
// FakeAds.NoFill: then the networks have no ad to give and every load fails (retried while auto-cache is on).
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;
using UnityEngine.StandIn;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);

        void onInterstitialFailedToLoad();

        void onInterstitialShown();

        void onInterstitialClosed();

        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();

        void onRewardedVideoFailedToLoad();

        void onRewardedVideoShown();

        void onRewardedVideoFinished(int amount, string name);

        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        public enum LogLevel
        {
            None
        }

        // Simulated lengths of an ad, in seconds of unscaled time (the game sets Time.timeScale to 0 while one shows).
        private const float INTERSTITIAL_SECONDS = 2f;
        private const float REWARDED_VIDEO_SECONDS = 3f;
        private const float RETRY_SECONDS = 10f;
        private const int REWARD_AMOUNT = 1;
        private const string REWARD_NAME = "Reward";

        private enum AdState
        {
            None,
            Loading,
            Loaded,
            Showing
        }

        private class Ad
        {
            public string label;
            public AdState state;
            public int loadAskedAt;
            public float shownFor;
            public float retryIn;
            public bool autoCache = true;
        }

        // Made on first use (not in initializers): a fresh engine state starts with no ad loaded or showing.
        private static Ad interstitialAd;
        private static Ad rewardedVideoAd;
        private static IInterstitialAdListener interstitialListener;
        private static IRewardedVideoAdListener rewardedVideoListener;
        private static int initializedTypes;
        private static bool testing;
        private static List<string> disabledNetworks = new List<string>();
        private static bool hooked;

        private static Ad interstitial
        {
            get
            {
                if (interstitialAd == null)
                {
                    interstitialAd = new Ad { label = "interstitial" };
                }
                return interstitialAd;
            }
        }

        private static Ad rewardedVideo
        {
            get
            {
                if (rewardedVideoAd == null)
                {
                    rewardedVideoAd = new Ad { label = "rewarded video" };
                }
                return rewardedVideoAd;
            }
        }

        /// <summary>
        /// In this stub the flag only changes the initialize message, while Appodeal serves test
        /// ads in test mode.
        /// </summary>
        public static void setTesting(bool test)
        {
            testing = test;
        }

        /// <summary>
        /// The level is ignored here, unlike Appodeal, which sets the SDK's log verbosity.
        /// </summary>
        public static void setLogLevel(LogLevel level)
        {
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
            foreach (Ad ad in AdsOf(adTypes))
            {
                ad.autoCache = autoCache;
            }
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideoListener = listener;
        }

        /// <summary>
        /// Disabled networks are only listed in the initialize message in this stub, while in
        /// Appodeal they are no longer used to serve ads.
        /// </summary>
        public static void disableNetwork(string network)
        {
            if (!disabledNetworks.Contains(network))
            {
                disabledNetworks.Add(network);
            }
        }

        public static void initialize(string appKey, int adTypes)
        {
            initializedTypes |= adTypes;
            List<string> labels = new List<string>();
            foreach (Ad ad in AdsOf(adTypes))
            {
                labels.Add(ad.label);
            }
            Engine.Print(string.Format("[Ads] initialized: {0} (app key {1}{2}{3})",
                string.Join(", ", labels), appKey,
                testing ? ", test ads" : string.Empty,
                disabledNetworks.Count > 0 ? ", networks off: " + string.Join(", ", disabledNetworks) : string.Empty));
            foreach (Ad ad in AdsOf(adTypes))
            {
                if (ad.state == AdState.None)
                {
                    Load(ad);
                }
            }
        }

        // Shows a loaded ad of the type; false, and nothing happens, when none is loaded or one is showing.
        public static bool show(int adTypes)
        {
            if (interstitial.state == AdState.Showing || rewardedVideo.state == AdState.Showing)
            {
                Engine.Print("[Ads] not shown: an ad is showing");
                return false;
            }
            foreach (Ad ad in AdsOf(adTypes & initializedTypes))
            {
                if (ad.state != AdState.Loaded)
                {
                    continue;
                }
                ad.state = AdState.Showing;
                ad.shownFor = 0f;
                Engine.Print("[Ads] showing " + ad.label);
                if (ad == interstitial)
                {
                    if (interstitialListener != null)
                    {
                        interstitialListener.onInterstitialShown();
                    }
                }
                else if (rewardedVideoListener != null)
                {
                    rewardedVideoListener.onRewardedVideoShown();
                }
                return true;
            }
            Engine.Print("[Ads] not shown: no ad loaded");
            return false;
        }

        public static void onResume()
        {
            // Nothing is paused in the stand-in: a showing ad keeps running on unscaled time.
        }

        private static IEnumerable<Ad> AdsOf(int adTypes)
        {
            if ((adTypes & INTERSTITIAL) != 0)
            {
                yield return interstitial;
            }
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                yield return rewardedVideo;
            }
        }

        private static void Load(Ad ad)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
            ad.state = AdState.Loading;
            ad.loadAskedAt = Time.frameCount;
        }

        private static void Tick()
        {
            int now = Time.frameCount;
            Step(interstitial, now);
            Step(rewardedVideo, now);
        }

        private static void Step(Ad ad, int now)
        {
            if (ad.state == AdState.None && ad.retryIn > 0f)
            {
                ad.retryIn -= Time.unscaledDeltaTime;
                if (ad.retryIn <= 0f)
                {
                    Load(ad);
                }
            }
            else if (ad.state == AdState.Loading && ad.loadAskedAt < now && FakeAds.NoFill)
            {
                ad.state = AdState.None;
                ad.retryIn = ad.autoCache ? RETRY_SECONDS : 0f;
                Engine.Print("[Ads] " + ad.label + " failed to load: no fill");
                if (ad == interstitial)
                {
                    if (interstitialListener != null)
                    {
                        interstitialListener.onInterstitialFailedToLoad();
                    }
                }
                else if (rewardedVideoListener != null)
                {
                    rewardedVideoListener.onRewardedVideoFailedToLoad();
                }
            }
            else if (ad.state == AdState.Loading && ad.loadAskedAt < now)
            {
                // Loaded in the first frame after the one it was asked for.
                ad.state = AdState.Loaded;
                Engine.Print("[Ads] " + ad.label + " loaded");
                if (ad == interstitial)
                {
                    if (interstitialListener != null)
                    {
                        // isPrecache is always false in this stub, while Appodeal passes true when
                        // the loaded ad is a precache one.
                        interstitialListener.onInterstitialLoaded(false);
                    }
                }
                else if (rewardedVideoListener != null)
                {
                    rewardedVideoListener.onRewardedVideoLoaded();
                }
            }
            else if (ad.state == AdState.Showing)
            {
                ad.shownFor += Time.unscaledDeltaTime;
                float length = ad == interstitial ? INTERSTITIAL_SECONDS : REWARDED_VIDEO_SECONDS;
                if (ad.shownFor < length)
                {
                    return;
                }
                ad.state = AdState.None;
                if (ad.autoCache)
                {
                    Load(ad);
                }
                if (ad == interstitial)
                {
                    Engine.Print("[Ads] interstitial closed");
                    if (interstitialListener != null)
                    {
                        interstitialListener.onInterstitialClosed();
                    }
                }
                else
                {
                    Engine.Print("[Ads] rewarded video finished: " + REWARD_AMOUNT + " " + REWARD_NAME + ", closed");
                    if (rewardedVideoListener != null)
                    {
                        rewardedVideoListener.onRewardedVideoFinished(REWARD_AMOUNT, REWARD_NAME);
                        rewardedVideoListener.onRewardedVideoClosed(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For tests only: with NoFill set the ad networks have no ad to give, so each load of an ad fails
    /// (onInterstitialFailedToLoad / onRewardedVideoFailedToLoad) and, with auto-cache on, is tried again later.
    /// </summary>
    public static class FakeAds
    {
        public static bool NoFill;
    }
}
