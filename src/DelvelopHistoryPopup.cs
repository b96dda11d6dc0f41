/*
 * Shows a read-only list of four statistics from the current save: play time, gold on hand,
 * accumulated gold and technical points. Each row pairs a localized title with a formatted value.
 * Rows are appended on every ShowPopup, so ClosePopup clears the list to keep a reopen from
 * doubling them.
 */
using UnityEngine;

public class DelvelopHistoryPopup : SubPopupMenu
{
    public ListView list_view_;

    public override void ShowPopup()
    {
        LoadData();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        // Without this clear, the next ShowPopup would append a second set of four rows.
        list_view_.ClearData();
        gameObject.SetActive(false);
    }

    private void LoadData()
    {
        string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("operate_time");
        double play_time = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_;
        list_view_.AddData(title, Welrevan.ConvertTime(play_time));

        Singleton<CommonValue>.Instance.ClearString();
        title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("have_gold");
        // Both gold values go through Welrevan.ConvertGold, the same formatter the board and
        // module popups use.
        list_view_.AddData(title, Welrevan.ConvertGold(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_));

        Singleton<CommonValue>.Instance.ClearString();
        title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("cumulative_gold");
        list_view_.AddData(title, Welrevan.ConvertGold(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_gold_));

        Singleton<CommonValue>.Instance.ClearString();
        title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("have_tp");
        // Format "#,0" adds group separators, e.g. 12345 gives "12,345", and shows 0 as "0".
        list_view_.AddData(title, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_.ToString("#,0"));
    }
}
