/// <summary>
/// Happy hours, kept together as a bit set (Event_Manager.EndHappyHour clears 1, 2 and 4).
/// </summary>
public enum Happy_Hour_Event
{
    Hour_8 = 1,
    Hour_12 = 2,
    Hour_19 = 4
}
