/*
 * Shows the saved language as three toggles, Korean at index 0, English at 1 and Japanese at 2.
 * The toggles are refreshed before the popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSubPopup : SubPopupMenu
{
    public Toggle[] languages;
	
	public override void ShowPopup()
    {
        SetLanguage();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public void SetLanguage()
    {
        // With fewer than three toggles nothing changes.
        if (languages.Length < 3)
            return;

        foreach (var toggle in languages)
            toggle.isOn = false;

        // A saved language outside these three leaves every toggle off.
        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ == (int)_eLanguageKind.eLanguageKind_Ko)
            languages[0].isOn = true;
        else if(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ == (int)_eLanguageKind.eLanguageKind_En)
            languages[1].isOn = true;
        else if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ == (int)_eLanguageKind.eLanguageKind_Jp)
            languages[2].isOn = true;
    }
}
