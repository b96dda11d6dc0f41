/*
 * Shows the graphics quality setting as two toggles, high at index 0 and the other setting at
 * index 1. The toggles are synced from local save data each time the popup opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicInfoPopup : SubPopupMenu
{
    public Toggle[] graphics_;

    void Start()
    {
        
    }

    public override void ShowPopup()
    {
        SetGraphics();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public void SetGraphics()
    {
        // With fewer than two toggles nothing changes, and the quality update is skipped too.
        if (graphics_.Length < 2)
            return;

        foreach(var toggle in graphics_)
        {
            toggle.isOn = false;
        }

        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.qulity_high_)
            graphics_[0].isOn = true;
        else
            graphics_[1].isOn = true;

        // Quality is applied again on every opening, even when the setting is unchanged.
        MonoSingleton<Game_Manager>.Instance.UpdateGameQulity();
    }
}
