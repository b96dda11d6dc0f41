/// <summary>
/// Saved language; the number indexes LocalizationManager's columns (Korean 0, English 1, Japanese 2).
/// </summary>
public enum _eLanguageKind
{
    eLanguageKind_Ko,
    eLanguageKind_En,
    eLanguageKind_Jp
}
