/// <summary>
/// Happy hours, kept together as a bit set.
/// </summary>
public enum Happy_Hour_Event
{
    Hour_8 = 1,
    Hour_12 = 2,
    Hour_19 = 4
}
