/// <summary>
/// Two text move directions, up as 0 and down as 1.
/// </summary>
public enum MoveTextDirection
{
    Move_Text_Up,
    Move_Text_Down
}
