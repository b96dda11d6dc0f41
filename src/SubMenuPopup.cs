/// <summary>
/// Enumerates the sub-menu popups, numbered 0 to 8 in declaration order.
/// </summary>
public enum SubMenuPopup
{
    SubMenuPopup_History,
    SubMenuPopup_Status,
    SubMenuPopup_BoardInfo,
    SubMenuPopup_Develop_History,
    SubMenuPopup_Setting,
    SubMenuPopup_Lang,
    SubMenuPopup_Qulity,
    SubMenuPopup_Etc,
    SubMenuPopup_Help
}
