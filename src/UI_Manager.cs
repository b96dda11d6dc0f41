using UnityEngine;

/// <summary>
/// Holds the shared popups and shows or hides the in-game UI with the game state.
/// </summary>
public class UI_Manager : MonoSingleton<UI_Manager>
{
    public NormalPopup popup_normal;
    public RewardPopup popup_reward_;
    public NoticeAutoHidePopup popup_notice_;
    public BoardPopup popup_board;
    public LevelUpPopup popup_levelup_;
    public ModuleInfoPopup popup_module_info;
    public BatteryInfoPopup popup_battery_;
    public WarningPopup popup_warning;
    public ListViewHelpBoard help_board_;
    public TutorialWindow tutorial_;

    public GameObject[] ingame_ui_;

    // The scene has no lobby screen of its own; sign-in shows no UI here.
    public void DisableLobbyUI()
    {
    }

    public void ActiveIngameUI()
    {
        foreach( GameObject go in ingame_ui_ )
            go.SetActive( true );
    }

    public void DisableIngameUI()
    {
        foreach( GameObject go in ingame_ui_ )
            go.SetActive( false );
    }

    /// <summary>
    /// Closes the top open popup, else the main menu's open sub-popup or panel; false when nothing
    /// was open. A popup counts as open while its back panel is shown, so one already fading out
    /// is not closed twice.
    /// </summary>
    public bool ClosePopup()
    {
        if( popup_normal.popup_back_.gameObject.activeSelf )
        {
            popup_normal.OnClickNormal();
            return true;
        }

        if( popup_reward_.popup_back_.gameObject.activeSelf )
        {
            popup_reward_.OnClickNormalReward();
            return true;
        }

        if( popup_warning.popup_back_.activeSelf )
        {
            popup_warning.HidePopup();
            return true;
        }

        if( popup_board.popup_back_.gameObject.activeSelf )
        {
            popup_board.HidePopup();
            return true;
        }

        if( popup_battery_.popup_back_.gameObject.activeSelf )
        {
            popup_battery_.HidePopup();
            return true;
        }

        if( popup_module_info.popup_back_.gameObject.activeSelf )
        {
            popup_module_info.HidePopup();
            return true;
        }

        // Found only while the menu is shown, so the singleton never creates a menu of its own.
        MainMenu menu = FindObjectOfType( typeof( MainMenu ) ) as MainMenu;
        return menu && menu.CloseTopPopup();
    }
}
