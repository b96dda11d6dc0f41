/// <summary>
/// Game flow states; GameStateIngame ticks only from InGame_Login to InGame_End, so those stay in order.
/// </summary>
public enum Game_State
{
    None,
    Intro_Company,
    Intro_Game,
    Intro_Prolog,
    Intro_End,
    InGame_Login,
    InGame_Loading,
    InGame_Game,
    InGame_Board_Upgrade,
    InGame_End
}
