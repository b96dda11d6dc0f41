/// <summary>
/// The overlay BoardImages.SetColor tints (1 board, 2 line, 3 booster).
/// </summary>
public enum BOARD_ANI_TYPE
{
    BOARD = 1,
    BOARD_LINE = 2,
    BOOSTER = 3
}
