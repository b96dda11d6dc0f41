/*
 * Builds the help list. LoadData appends ten rows, each pairing a localized tutorial help text,
 * numbered 01 to 10, with an icon index that GetIcon picks from a HelpViewType. Rows are only ever
 * appended, so ClosePopup clears the list before hiding, and each ShowPopup fills it fresh.
 */
using UnityEngine;

public class HelpSubPopup : SubPopupMenu
{
    public ListView list_view_;
	
    public override void ShowPopup()
    {
        LoadData();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        // Clearing here keeps the next LoadData from leaving two copies of every row.
        list_view_.ClearData();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps each help topic to an icon index in the list view, booster 0 through gem_shop 9, in the
    /// same order the rows are added.
    /// </summary>
    private int GetIcon(HelpViewType type)
    {
        switch(type)
        {
            case HelpViewType.booster:
                return 0; 

            case HelpViewType.add:
                return 1; 

            case HelpViewType.upgrade:
                return 2; 

            case HelpViewType.change:
                return 3; 

            case HelpViewType.breakdown:
                return 4; 

            case HelpViewType.money:
                return 5; 

            case HelpViewType.tp:
                return 6; 

            case HelpViewType.charge:
                return 7; 

            case HelpViewType.signal_booster:
                return 8; 

			case HelpViewType.gem_shop:
				return 9;

            // Any other HelpViewType falls back to index 8, the same icon as signal_booster.
            default:
                return 8;              
        }
    }

    private void LoadData()
    {
        // Text keys and topics are paired in this order; for example, tutorial_help_text_05 goes
        // with breakdown and icon 4.
        string text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_01");
        list_view_.AddData(GetIcon(HelpViewType.booster), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_02");
        list_view_.AddData(GetIcon(HelpViewType.add), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_03");
        list_view_.AddData(GetIcon(HelpViewType.upgrade), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_04");
        list_view_.AddData(GetIcon(HelpViewType.change), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_05");
        list_view_.AddData(GetIcon(HelpViewType.breakdown), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_06");
        list_view_.AddData(GetIcon(HelpViewType.money), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_07");
        list_view_.AddData(GetIcon(HelpViewType.tp), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_08");
        list_view_.AddData(GetIcon(HelpViewType.charge), text);

        text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_09");
        list_view_.AddData(GetIcon(HelpViewType.signal_booster), text);

		text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_help_text_10");
		list_view_.AddData(GetIcon(HelpViewType.gem_shop), text);
	}
}
