// Stand-in for the AdMob ad service (GoogleMobileAds.Api). No network: an ad loads at once (a test
// may leave the reward ad unfilled), a rewarded video plays to the end, and shown interstitials are
// counted for a caller to read.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static int Initializations;

        public static void Initialize(string appId) => Initializations++;

        internal static void Reset()
        {
            Initializations = 0;
            InterstitialAd.Shown = 0;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class RewardBasedVideoAd
    {
        bool loaded;

        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // A test's own call may leave no ad to give; the load then fails.
        public bool NoFill;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (NoFill)
            {
                OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                loaded = true;
            }
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        public static int Shown;
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Shown++;
        }
    }
}
