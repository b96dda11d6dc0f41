/*
 * Holds one interstitial ad and one rewarded video and exposes show, close and re-request calls
 * for them. LoadAd must be called first: it builds the interstitial with two unit ids and the
 * Module type, requests it, and sets up and requests the videos. ShowInterstitial returns false
 * until LoadAd has run or while an ad is on screen, so callers can fall through. The two retry
 * methods reload after a 2 second delay.
 */
using System.Collections.Generic;
using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class AdMobManager : MonoSingleton<AdMobManager>
{
    ADInterstitial ad_interstitial_;
    Dictionary<AD_Interstitial_Type, ADInterstitial> ad_interstitials_ = new Dictionary<AD_Interstitial_Type, ADInterstitial>();
    ADRewardedVideo ad_video_ = new ADRewardedVideo();

    public void Start()
    {
    }

    public void LoadAd()
    {
        ad_interstitials_.Clear();
        AddAdInterstitials();
        ad_video_.AddAdVideos();
        RequestVideo();
    }

    void AddAdInterstitials()
    {
        ad_interstitial_ = new ADInterstitial();
        ad_interstitial_.Init("ADMOB_INTERSTITIAL_UNIT_ID_1", "ADMOB_INTERSTITIAL_UNIT_ID_2", AD_Interstitial_Type.Module);
        RequestInterstitialAd();
    }

    public void RequestVideo()
    {
        ad_video_.RequestRewardedVideo();
    }

    public bool ShowADVideo(AD_Video_Type type, AD_VideoInterface target)
    {
        ad_video_.Show(target);
        return true;
    }

    public bool CloseADVideo(AD_Video_Type type)
    {
        ad_video_.SendReceiver(RewardedVideoCloseType.close);
        return true;
    }
    /// <summary>
    /// The type argument is not read; the single interstitial serves every type.
    /// </summary>
    public bool ShowInterstitial(AD_Interstitial_Type type, AD_InterstitialInterface target)
    {

        // A second interstitial, or one before LoadAd, is refused; the return value tells the
        // caller it was not shown.
        if (ad_interstitial_ == null || ad_interstitial_.IsAdWatching())
        {
            return false;
        }

        ad_interstitial_.Show(target);
        return true;
    }

    public void RequestInterstitialAd()
    {
        if (ad_interstitial_ == null)
        {
            return;
        }

        ad_interstitial_.RequestInterstitialAd();
    }

    /// <summary>
    /// Invoke looks the method up by its name string, so renaming RequestVideo or
    /// RequestInterstitialAd leaves these retries calling nothing.
    /// </summary>
    public void AgainRequestRewardedVideo()
    {
        Invoke("RequestVideo", 2.0f);
    }

    public void AgainRequestInterstitialAd()
    {
        Invoke("RequestInterstitialAd", 2.0f);
    }
}
