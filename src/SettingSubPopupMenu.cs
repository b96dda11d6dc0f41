/*
 * Shows the sound and notification settings as on/off button pairs and toggles the language
 * submenu. Each toggle flips its value in the local save data and calls UpdateButton. UpdateButton
 * hides all four buttons, then shows one from each pair to match the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingSubPopupMenu : SubPopupMenu
{
    public Button notice_on_button;
    public Button notice_off_button;
    public Button sound_on_button;
    public Button sound_off_button;

    public override void ShowPopup()
    {
        gameObject.SetActive(true);
        UpdateButton();
    }

    public override void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public void UpdateButton()
    {
        notice_on_button.gameObject.SetActive(false);
        notice_off_button.gameObject.SetActive(false);
        sound_on_button.gameObject.SetActive(false);
        sound_off_button.gameObject.SetActive(false);

        // Sound counts as off only at 0; any other value shows the on button.
        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.play_sound_ == 0)
            sound_off_button.gameObject.SetActive(true);
        else
            sound_on_button.gameObject.SetActive(true);

        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.active_notication_)        
            notice_on_button.gameObject.SetActive(true);        
        else
            notice_off_button.gameObject.SetActive(true);
    }   

    public void OnClickLangaue()
    {
        // The same button opens the language submenu or, if it is already open, closes it.
        if (MonoSingleton<MainMenu>.Instance.OpenedSubMenu(SubMenuPopup.SubMenuPopup_Lang))
            MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Lang);
        else
            MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Lang);
    }

    public void OnClickNotication()
    {
        // The flag is flipped in place, and the buttons are redrawn from the new value.
        MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.active_notication_ = !MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.active_notication_;
        UpdateButton();
    }

    public void OnClickSound()
    {
        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.play_sound_ == 0)
        {
            // Turning sound on stores 100 and turning it off stores 0, and SoundManager is
            // switched to match.
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.play_sound_ = 100;
            MonoSingleton<SoundManager>.Instance.Enbale_Sound = true;
        }
        else
        {
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.play_sound_ = 0;
            MonoSingleton<SoundManager>.Instance.Enbale_Sound = false;
        }

        UpdateButton();
    }
}
