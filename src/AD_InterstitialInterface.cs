/// <summary>
/// Told whether the interstitial it asked for was shown.
/// </summary>
public interface AD_InterstitialInterface
{
    void AD_InterstitialResult(bool result);
}
