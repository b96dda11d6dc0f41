/// <summary>
/// Interstitial kind passed to ADInterstitial.Init; Module is the only value.
/// </summary>
public enum AD_Interstitial_Type
{
    Module
}
