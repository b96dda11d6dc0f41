/// <summary>
/// How a rewarded video ended, as reported to AD_VideoInterface.AD_VideoResult.
/// </summary>
public enum RewardedVideoCloseType
{
    complete,
    close,
    load_fail,
    requesting
}
