/// <summary>
/// Help tips; each is one bit of Game_Local_Save_Data.help_view_.
/// </summary>
public enum HelpViewType
{
    upgrade = 1,
    change = 2,
    add = 4,
    breakdown = 8,
    booster = 16,
    money = 32,
    tp = 64,
    charge = 128,
    signal_booster = 256,
    moudle_info = 512,
    discharge = 1024,
    chargecomplete = 2048,
    change_board = 4096,
    gem_shop = 8192,
    tutorial_upgrader_1 = 16384,
    tutorial_upgrader_2 = 32768,
    tutorial_upgrader_3 = 65536,
    tutorial_upgrader_4 = 131072
}
