/// <summary>
/// Bonus switch buffs; Buff_Data.type_ holds the number.
/// </summary>
public enum Buff_Type
{
    add_gold,
    signal_output,
    break_down,
    booster_gold,
    booster_signal,
    booster_battery,
    booster_random
}
