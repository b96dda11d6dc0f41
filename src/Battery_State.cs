/// <summary>
/// Battery state flags, kept together as a bit set.
/// </summary>
public enum Battery_State
{
    Battery_State_Active = 1,
    Battery_State_Discharge = 2,
    Battery_State_Boosting_Capacity = 4,
    Battery_State_Heating = 8,
    Battery_State_Drop_capacity = 16,
    Battery_State_Delay = 32,
    Battery_State_Repair = 64
}
