/// <summary>
/// Three button kinds, numbered 0 to 2 in declared order.
/// </summary>
public enum Button_Type
{
    Button_Type_Login,
    Button_Type_GameStart,
    Button_Type_GameExit
}
