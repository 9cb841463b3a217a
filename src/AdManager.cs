/*
 * Chooses one ad network when the scene starts and shows its ads on request. It either loads an
 * AdMob interstitial, loads an AdMob rewarded video or initialises Unity Ads. Start reads
 * IsAdmobShow and IsRewardShow, and ShowReward reads RewardCallback, so callers set them before
 * Start runs, as DieManager does in its Awake. Reward outcomes reach RewardCallback either from
 * the Unity Ads show result or, for AdMob, from a flag set by the rewarded event and reported when
 * the ad closes or leaves the app. Connectivity is sampled once in Start and checked by both show
 * methods.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{

    public string AdUnityAppId = "YOUR_UNITY_ADS_GAME_ID";

    /// <summary>
    /// Passed to MobileAds.Initialize at most once, because GameGlobal.instance.WasAdmobInited
    /// records the first call for every later manager.
    /// </summary>
    public string AdMobAppId = "YOUR_ADMOB_APP_ID";
    public string AdMobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    public string AdMobRewardId = "YOUR_ADMOB_REWARD_UNIT_ID";
    public string TestDeviceUid = "YOUR_TEST_DEVICE_ID";

    private RewardBasedVideoAd _rewardBasedVideoAd;
    private InterstitialAd _interstitialAd;
    /// <summary>
    /// Sampled only in Start, so a connection lost or gained later is not seen; while it is false
    /// nothing is shown and ShowReward reports false.
    /// </summary>
    private bool _hasInternetConnection;

    public bool IsAdmobShow;
    public bool IsRewardShow;

    public Action<bool> RewardCallback;

    /// <summary>
    /// Set by the OnAdRewarded handler and read when the ad closes or the app is left.
    /// </summary>
    private bool _rewardedFromAdmob;

    /// <summary>
    /// Kept so OnDestroy can remove the same delegate instances that InitAdMobReward added.
    /// </summary>
    private EventHandler<EventArgs> _onAdRewarded, _onAdFailedToLoad, _onAdClosed, _onAdLeavingApplication;

    void Start()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _hasInternetConnection = true;
        }

        if (_hasInternetConnection)
        {
            if(GameGlobal.instance.WasAdmobInited == false)
			{
                MobileAds.Initialize(AdMobAppId);
                GameGlobal.instance.WasAdmobInited = true;
			}

            // Unity Ads is used whenever IsAdmobShow is false, whatever IsRewardShow says; with
            // AdMob, IsRewardShow picks the rewarded video over the interstitial.
            if (IsAdmobShow)
            {
                if (IsRewardShow)
                {
                    InitAdMobReward();
                }
                else
                {
                    InitAdMobInterstitial();
                }
            }
            else
            {
                InitUnityAd();
            }
        }        
    }

    public void ShowInterstitial()
    {
        if (IsAdmobShow)
        {
            if (_interstitialAd != null && _interstitialAd.IsLoaded())
            {
                if (_hasInternetConnection)
                {
                    _interstitialAd.Show();
                }
            }
        }
        else
        {
            if (Advertisement.IsReady() && _hasInternetConnection)
            {
                Advertisement.Show();
            }

        }
    }

    public void ShowReward()
    {
        // If AdMob was chosen but only the interstitial was loaded, _rewardBasedVideoAd is null
        // and the Unity Ads branch below is taken.
        if (IsAdmobShow && _rewardBasedVideoAd != null)
        {
            if (_rewardBasedVideoAd.IsLoaded() && _hasInternetConnection)
            {
                _rewardBasedVideoAd.Show();
            }
            else
            {
                // Reported at once, so the caller learns straight away that no ad will play.
                RewardCallback(false);
            }
        }
        else
        {
            if (Advertisement.IsReady() && _hasInternetConnection)
            {
                var options = new ShowOptions { resultCallback = HandleRewardAd };
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                RewardCallback(false);
            }
        }
    }

    /// <summary>
    /// Closing and leaving the app both report here, so one ad can invoke the callback more than
    /// once. A failed load reports nothing: ShowReward then finds no ad and reports false.
    /// </summary>
    private void HandleRewardAd()
    {
        RewardCallback(_rewardedFromAdmob);
    }

    /// <summary>
    /// Only Finished counts as rewarded; Skipped and Failed both report false.
    /// </summary>
    private void HandleRewardAd(ShowResult result)
    {
        RewardCallback(result == ShowResult.Finished);
    }

    private void InitUnityAd()
    {
        // The false argument turns Unity Ads test mode off.
        Advertisement.Initialize(AdUnityAppId, false);
    }

    private void InitAdMobReward()
    {
        _rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        // Each lambda is stored in its field by the same expression that subscribes it.
        _rewardBasedVideoAd.OnAdRewarded += _onAdRewarded = (sender, e) =>
        {
            Debug.Log("AdMob: Video completed");
            _rewardedFromAdmob = true;
        };

        _rewardBasedVideoAd.OnAdFailedToLoad += _onAdFailedToLoad = (sender, e) =>
        {
            Debug.Log("AdMob: Video fail to load");
        };

        _rewardBasedVideoAd.OnAdClosed += _onAdClosed = (sender, e) =>
        {
            Debug.Log("AdMob: Video closed");
            HandleRewardAd();
        };

        _rewardBasedVideoAd.OnAdLeavingApplication += _onAdLeavingApplication = (sender, e) =>
        {
            Debug.Log("AdMob: Video app close");
            HandleRewardAd();
        };

        _rewardBasedVideoAd.LoadAd(CreateAdmobRequest(), AdMobRewardId);
    }

    /// <summary>
    /// The reward ad is shared by every scene, so each manager takes its handlers off it here.
    /// </summary>
    private void OnDestroy()
    {
        if (_rewardBasedVideoAd != null)
        {
            _rewardBasedVideoAd.OnAdRewarded -= _onAdRewarded;
            _rewardBasedVideoAd.OnAdFailedToLoad -= _onAdFailedToLoad;
            _rewardBasedVideoAd.OnAdClosed -= _onAdClosed;
            _rewardBasedVideoAd.OnAdLeavingApplication -= _onAdLeavingApplication;
        }
    }

    private void InitAdMobInterstitial()
    {

        _interstitialAd = new InterstitialAd(AdMobInterstitialId);
        _interstitialAd.LoadAd(CreateAdmobRequest());
    }

    private AdRequest CreateAdmobRequest()
    {
        return new AdRequest.Builder().Build();
    }
}
