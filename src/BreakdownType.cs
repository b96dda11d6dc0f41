/// <summary>
/// Fault kinds; board event rows name theirs by number in sub_type_.
/// </summary>
public enum BreakdownType
{
    None_Type,
    Module_Failure,
    Module_Heating,
    Module_Delay,
    Battery_Heating,
    Battery_Discharge,
    Battery_Delay,
    Board_Flooding,
    Board_Screen_Breakage
}
