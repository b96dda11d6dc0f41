/// <summary>
/// None (0) or Coin (1); None is the default value.
/// </summary>
public enum MoveTextEffectType
{
    None,
    Coin
}
