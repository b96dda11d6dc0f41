/*
 * Loads board slot, board and battery tables from JSON resources at Start into three dictionaries,
 * then answers lookups and reward queries from them. Slot entries are keyed by a string of slot
 * name and generation, built in the shared CommonValue string builder. Boards and batteries are
 * keyed by their int key_. Each physics tick it queues an upgrade tutorial tip for the main
 * board's generation and, when auto play is on, drives module and battery auto play. Repair
 * rewards combine a table entry with figures taken from the saved module map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Board_Manager : MonoSingleton<Board_Manager>
{
    /// <summary>
    /// Keyed as name_generation, e.g. slot name A at generation 2 becomes "A_2"; GetBoardSlotInfo
    /// must build the same format for lookups to hit.
    /// </summary>
    private Dictionary<string, Board_Slot> slot_map_ = new Dictionary<string, Board_Slot>();
    private Dictionary<int, Board_Info> board_map_ = new Dictionary<int, Board_Info>();
    private Dictionary<int, Battery_Info> battery_map_ = new Dictionary<int, Battery_Info>();

    // node info
    public MainBoard main_board_;

    void Start()
    {
        // Lookups made before these loads run find empty maps and return false or 0.
        LoadBoardSlotData();
        LoadBoardData();
        LoadBatteryData();
    }

    void FixedUpdate()
    {
        // main_board_ is assigned from outside; until it is set, no per-tick work runs.
        if (null == main_board_)
            return;

        if (MonoSingleton<GameState>.Instance.CurrentState != Game_State.InGame_Game)
            return;

        // 게임 활성화 튜토리얼 체크
        if (false != main_board_.IsActiveUpgradeBtn() &&
            false != main_board_.IsUpgradeable())
        {
            // Zero means no tip; generations outside 1 to 4 leave it at zero.
            int help_key_state = 0;
            switch (main_board_.Current_Generation)
            {
                case 1: help_key_state = (int)HelpViewType.tutorial_upgrader_1; break;
                case 2: help_key_state = (int)HelpViewType.tutorial_upgrader_2; break;
                case 3: help_key_state = (int)HelpViewType.tutorial_upgrader_3; break;
                case 4: help_key_state = (int)HelpViewType.tutorial_upgrader_4; break;
            }

            // This return ends the whole tick, so auto play below is also skipped for an unmapped
            // generation while the upgrade condition holds.
            if (0 == help_key_state)
                return;

            if (false == Welrevan.IsState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, help_key_state))
            {
                string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_title_09");
                string text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_text_09");

                MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData(title, text, (HelpViewType)help_key_state);
                // help_view_ is updated right after queuing because the IsState check above reads
                // it on later ticks to decide whether to queue again.
                MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, help_key_state);                
            }
        }

        // 오토 플레이
        if (Singleton<CommonValue>.Instance.auto_play)
        {
            // Stops at the first module whose AutoPlay returns true, so at most one module acts
            // per tick; the battery call below runs either way.
            foreach (var iter in main_board_.active_module_data_map_)
            {
                if (iter.Value.AutoPlay())
                    break;
            }

            if (null != main_board_.battery_)
                main_board_.battery_.AutoPlay();
        }
    }

    bool LoadBoardSlotData()
    {
        TextAsset local_data = Resources.Load("Data/BoardSlotData") as TextAsset;
        if (null == local_data)
            return false;

        Slots convert_data = JsonUtility.FromJson<Slots>(local_data.text);
        if (null == convert_data || null == convert_data.board_slots_)
        {
            Debug.LogError("LoadBoardSlotData load error");
            return false;
        }

        for (int iter = 0; iter < convert_data.board_slots_.Length; ++iter)
        {
            // The builder is shared, so it is emptied before each key and read with ToString
            // before its next use.
            Singleton<CommonValue>.Instance.ClearString();
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("{0}_{1}",
                convert_data.board_slots_[iter].module_slot_name_,
                convert_data.board_slots_[iter].generation_.ToString());

            // Dictionary.Add throws on a repeated name and generation pair, which aborts the rest
            // of this load.
            slot_map_.Add(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), convert_data.board_slots_[iter]);
        }

        return true;
    }

    bool LoadBoardData() 
    {
        TextAsset local_data = Resources.Load("Data/BoardData") as TextAsset;
        if (null == local_data)
            return false;

        Boards convert_data = JsonUtility.FromJson<Boards>(local_data.text);
        if (null == convert_data || null == convert_data.board_infos_)
        {
            Debug.LogError("LoadBoardData load error");
            return false;
        }

        for (int iter = 0; iter < convert_data.board_infos_.Length; ++iter)
        {
            board_map_.Add(convert_data.board_infos_[iter].key_, convert_data.board_infos_[iter]);
        }

        return true;
    }

    bool LoadBatteryData()
    {
        TextAsset local_data = Resources.Load("Data/BatteryData") as TextAsset;
        if (null == local_data)
            return false;

        Batterys convert_data = JsonUtility.FromJson<Batterys>(local_data.text);
        if (null == convert_data || null == convert_data.battery_infos_)
        {
            Debug.LogError("LoadBatteryData load error");
            return false;
        }

        for (int iter = 0; iter < convert_data.battery_infos_.Length; ++iter)
        {
            battery_map_.Add(convert_data.battery_infos_[iter].key_, convert_data.battery_infos_[iter]);
        }

        return true;
    }

    public bool GetBoardSlotInfo(int generation, string key, out Board_Slot value)
    {
        Singleton<CommonValue>.Instance.ClearString();
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("{0}_{1}", key, generation.ToString());

        if (slot_map_.TryGetValue(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), out value))
            return true;
                
        return false;
    }

    public bool GetBoardSlots(int generation, out Board_Slot[] slots)
    {
        int count = 0;
        // Grown one element per match with Array.Resize; if nothing matches, slots becomes null
        // and the method returns false.
        slots = new Board_Slot[0];

        foreach (var item in slot_map_)
        {
            if (item.Value.generation_ != generation)
                continue;

            Array.Resize(ref slots, count + 1);
            slots[count] = item.Value;
            ++count;
        }

        if (0 == count)
        {
            slots = null;
            return false;
        }
        
        return true;
    }    

    public bool GetBoardInfo(int key, out Board_Info value)
    {
        if (board_map_.TryGetValue(key, out value))
            return true;
        
        return false;
    }

    public bool GetBatteryInfo(int key, out Battery_Info value)
    {
        if (battery_map_.TryGetValue(key, out value))
            return true;

        return false;
    }

    public long GetBatteryRepairReward(int battery_key, float property)
    {
        Battery_Info battery_info = null;
        if (!battery_map_.TryGetValue(battery_key, out battery_info))
            return 0;

        float count = 0;
        // count is the number of saved modules with a nonzero active_module_slot_, not the sum of
        // their levels.
        foreach (var iter in MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_)
        {
            if (0 == iter.Value.active_module_slot_)
                continue;

            count++;
        }

        // Example: generation 2, grade 1, three active modules, property 1 gives 3^2 * (3 * 3^4) =
        // 9 * 243 = 2187; the cast to long drops any fraction.
        return (long)((Math.Pow(3, battery_info.generation_) * (count * Math.Pow(battery_info.generation_ + battery_info.grade_, 4))) * property);
    }

    public long GetBoardRepairReward(int key, float property)
    {
        Board_Info board_info = null;
        if (!board_map_.TryGetValue(key, out board_info))
            return 0;

        int count = 0;
        foreach (var iter in MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_)
        {
            if (0 == iter.Value.active_module_slot_)
                continue;
            
            // Sums current_level_ over active modules, unlike the battery reward, which only
            // counts them.
            count += iter.Value.current_level_;
        }

        // Example: levels summing to 5, generation 2, property 1.5 gives (5 * 2)^2 * 2 * 1.5 =
        // 300.
        return (long)((Math.Pow(count * board_info.generation_, 2) * 2) * property);
    }
}
