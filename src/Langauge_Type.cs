/// <summary>
/// Saved language; the number indexes LocalizationManager's columns (Korean 0, English 1, Japanese 2).
/// </summary>
public enum Langauge_Type
{
    Korean,
    English,
    Japan
}
