/// <summary>
/// Module state flags, kept together as a bit set.
/// </summary>
public enum ModuleStateValue
{
    Active = 1,
    Upgrade = 2,
    Demisemi_Reward = 4,
    BreakDown = 8,
    Delay = 16,
    Heating = 32,
    Repair = 64
}
