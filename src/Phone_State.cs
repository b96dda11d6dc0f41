/// <summary>
/// Board state flags, kept together as a bit set.
/// </summary>
public enum Phone_State
{
    Phone_Upgradable_State = 1,
    Phone_Loan_State = 2,
    Phone_Repair_State = 4,
    Phone_Flooding_State = 8,
    Phone_Screen_Breakage_State = 16
}
