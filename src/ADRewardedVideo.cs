using GoogleMobileAds.Api;

/// <summary>
/// The rewarded video: loads it, shows it to a target and reports how it ended (complete with the
/// reward, close without it, load_fail, or requesting while it still loads).
/// </summary>
public class ADRewardedVideo
{
    const string unit_id_ = "ADMOB_REWARDED_UNIT_ID_1";

    RewardBasedVideoAd video_;
    AD_VideoInterface target_;
    bool requesting_ = false;
    bool rewarded_ = false;

    public void AddAdVideos()
    {
        video_ = RewardBasedVideoAd.Instance;
        video_.OnAdLoaded += ( sender, args ) => requesting_ = false;
        video_.OnAdFailedToLoad += HandleAdFailedToLoad;
        video_.OnAdRewarded += ( sender, reward ) => rewarded_ = true;
        video_.OnAdClosed += HandleAdClosed;
    }

    public void RequestRewardedVideo()
    {
        if( requesting_ || video_.IsLoaded() )
        {
            return;
        }

        requesting_ = true;
        video_.LoadAd( new AdRequest.Builder().Build(), unit_id_ );
    }

    public void Show(AD_VideoInterface target)
    {
        target_ = target;
        if( video_.IsLoaded() )
        {
            rewarded_ = false;
            video_.Show();
            return;
        }

        SendReceiver( requesting_ ? RewardedVideoCloseType.requesting : RewardedVideoCloseType.load_fail );
    }

    /// <summary>
    /// Reports the result once to the target that asked for the video.
    /// </summary>
    public void SendReceiver(RewardedVideoCloseType type)
    {
        AD_VideoInterface target = target_;
        target_ = null;
        if( null != target )
        {
            target.AD_VideoResult( type );
        }
    }

    void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        requesting_ = false;
        MonoSingleton<AdMobManager>.Instance.AgainRequestRewardedVideo();
    }

    void HandleAdClosed(object sender, System.EventArgs args)
    {
        SendReceiver( rewarded_ ? RewardedVideoCloseType.complete : RewardedVideoCloseType.close );
        RequestRewardedVideo();
    }
}
