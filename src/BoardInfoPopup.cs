/*
 * Fills a board summary popup for the current game. It finds the board record from the current
 * save's board key, writes the localized generation title and supported-slot count, and picks the
 * generation image. It then adds one list row per saved module, with its icon path, a description
 * and its reward gold. All strings are built in the shared CommonValue string builder, so each use
 * clears it first. ShowPopup loads before activating, and ClosePopup clears the list, because
 * LoadData only appends rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardInfoPopup : SubPopupMenu
{
    public Text name_text_;
    public Text sub_text_;

    public GenerationImage generation_img_;
    public ListView list_view_;

    public override void ShowPopup()
    {
        LoadData();
        gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        list_view_.ClearData();
        gameObject.SetActive(false);
    }

    private void LoadData()
    {
        Board_Info board_info = null;
        // If the key has no board record, the method logs and stops. The header texts then keep
        // whatever an earlier opening wrote, and the list stays empty.
        if (MonoSingleton<Board_Manager>.Instance.GetBoardInfo(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_, out board_info) == false)
        {
            Debug.LogError("BoardInfoPopup find fail current board");
            return;
        }
        Singleton<CommonValue>.Instance.ClearString();
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("generation_board"), board_info.generation_);
        name_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        Singleton<CommonValue>.Instance.ClearString();
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_board_support_modules"), board_info.slot_count_);
        sub_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

        // Generations start at 1 and image indices at 0, so generation 2 draws image 1.
        generation_img_.DrawImage(board_info.generation_ - 1);

        string gold_text = string.Empty;
        string texture_path = string.Empty;

        long extra_gold = 0;

        foreach (Save_Module_Data module_data in MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.Values)
        {
            Module_Info module_info = null;
            // A saved module whose key has no module record gets no row.
            if (MonoSingleton<Module_Manager>.Instance.GetModuleInfo(module_data.module_key_, out module_info) == false)
                continue;           

            gold_text = Welrevan.ConvertGold(MonoSingleton<Module_Manager>.Instance.GetRewardGold(module_data.module_key_, module_data.current_level_, out extra_gold));

            Singleton<CommonValue>.Instance.ClearString();
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("Texture/Modules/{0}", module_info.texture_name_);
            texture_path = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();

            Singleton<CommonValue>.Instance.ClearString();
            // A module in active slot 0 is listed as disabled: only its name is formatted, and a
            // grey dash replaces its reward gold.
            if(module_data.active_module_slot_ == 0)
            {
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_disable_module_info"), module_info.name_);
                gold_text = "<color=grey>$  -</color>";
            }
            else
            {
                // An active module shows its name, its generation and the combined level reported
                // by Module_Manager.TotalLevel.
                int total_level = MonoSingleton<Module_Manager>.Instance.TotalLevel(module_data.module_key_, module_data.current_level_);
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_module_info"), module_info.name_, module_info.generation_.ToString(), total_level.ToString());
            }

            // The builder still holds the text from whichever branch ran, so the row takes that
            // description.
            list_view_.AddData(texture_path, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), gold_text);
        }
    }
}
