using GoogleMobileAds.Api;

/// <summary>
/// One interstitial slot: loads an ad, shows it to a target and tells the target whether it was
/// shown; after a close or a failed load the next ad is requested.
/// </summary>
public class ADInterstitial
{
    string unit_id_;
    InterstitialAd interstitial_;
    AD_InterstitialInterface target_;
    bool watching_ = false;

    /// <summary>
    /// The first id is the Android unit, the second the iOS one; the player stands in for Android.
    /// </summary>
    public void Init(string android_unit_id, string ios_unit_id, AD_Interstitial_Type type)
    {
        unit_id_ = android_unit_id;
    }

    public void RequestInterstitialAd()
    {
        if( null != interstitial_ )
        {
            interstitial_.Destroy();
        }

        interstitial_ = new InterstitialAd( unit_id_ );
        interstitial_.OnAdFailedToLoad += ( sender, args ) => MonoSingleton<AdMobManager>.Instance.AgainRequestInterstitialAd();
        interstitial_.OnAdClosed += HandleAdClosed;
        interstitial_.LoadAd( new AdRequest.Builder().Build() );
    }

    public bool IsAdWatching()
    {
        return watching_;
    }

    public void Show(AD_InterstitialInterface target)
    {
        if( !interstitial_.IsLoaded() )
        {
            target.AD_InterstitialResult( false );
            return;
        }

        target_ = target;
        watching_ = true;
        interstitial_.Show();
    }

    void HandleAdClosed(object sender, System.EventArgs args)
    {
        watching_ = false;
        AD_InterstitialInterface target = target_;
        target_ = null;
        if( null != target )
        {
            target.AD_InterstitialResult( true );
        }

        RequestInterstitialAd();
    }
}
