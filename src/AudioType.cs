/// <summary>
/// Sounds; each name is its clip under Sound/.
/// </summary>
public enum AudioType
{
    battery_booster_on,
    battery_empty,
    battery_fastcharge,
    battery_touch,
    bonus_switch,
    bonus_switch_appear,
    break_batteryheat,
    break_delay,
    break_down,
    break_glass,
    break_orverheat,
    break_rust,
    break_water,
    cartoon_bgm,
    module_change,
    module_charge,
    module_gold,
    module_upgrade
}
