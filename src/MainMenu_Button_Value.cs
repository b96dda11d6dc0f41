/// <summary>
/// Main menu section that SceneSetup.MenuType stores on MenuButtonType.menu_value_.
/// </summary>
public enum MainMenu_Button_Value
{
    History,
    Status,
    Setting,
    Etc
}
