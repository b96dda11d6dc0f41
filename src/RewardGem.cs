/// <summary>
/// Two gem reward kinds: first is 0, restore is 1.
/// </summary>
public enum RewardGem
{
    first,
    restore
}
