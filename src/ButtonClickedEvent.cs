/// <summary>
/// A popup button's answer: true for the OK / ad choice, false for the other.
/// </summary>
public delegate void ButtonClickedEvent(bool value);
