/// <summary>
/// Told how a rewarded video it asked for ended.
/// </summary>
public interface AD_VideoInterface
{
    void AD_VideoResult(RewardedVideoCloseType type);
}
