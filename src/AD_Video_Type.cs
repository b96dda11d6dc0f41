/// <summary>
/// Five rewarded-video kinds, numbered 0 to 4 in declared order.
/// </summary>
public enum AD_Video_Type
{
    Battery_Charge,
    Boost_Battery,
    Boost_Elec,
    Boost_Gold,
    Reward_Gold
}
