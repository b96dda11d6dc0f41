/// <summary>
/// Ad boosters, kept together as a bit set in Event_Manager.
/// </summary>
public enum AD_BOOSTER_EVENT
{
    Ad_Booster_Battery = 1,
    Ad_Booster_Elec = 2,
    Ad_Booster_Gold = 4
}
