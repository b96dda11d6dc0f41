/*
 * Plain serializable records for event rows, buffs, per-module save state and the overall game
 * save. Event_Datas and Buff_Datas each wrap an array of their row type. Save_Module_Data can be
 * built from a Module_Info, starting at level 1 with that module's durability and zero gauge, slot
 * and failure type. Game_Data gathers the save fields plus a string-keyed map of module states,
 * and Reset returns it to the values its field initializers give.
 */
using System.Collections.Generic;

[System.Serializable]
public class Event_Data
{
    public int key_;
    public string type_ = string.Empty;
    public byte sub_type_;
    public short gne_1_;
    public short gne_2_;
    public short gne_3_;
    public short gne_4_;
    public short gne_5_;

    public Event_Data() { }
}
[System.Serializable]
public class Event_Datas
{
    public Event_Data[] event_infos_;
    public Event_Datas() { }
}

[System.Serializable]
public class Buff_Data
{
    public int key_;
    public int type_;
    public int value_;

    public Buff_Data() { }
}

[System.Serializable]
public class Buff_Datas
{
    public Buff_Data[] buffs_;

    public Buff_Datas() { }
}

[System.Serializable]
public class Save_Module_Data
{
    public int module_key_;
    public byte current_supply_gauge_;
    public byte current_level_;
    public int current_durability_;
    public byte active_module_slot_;
    public int failure_type_;
    public Save_Module_Data() { }
    /// <summary>
    /// Takes the Module_Info by ref but only reads module_key_ and durability_ from it.
    /// </summary>
    public Save_Module_Data(ref Module_Info init_module)
    {
        module_key_ = init_module.module_key_;
        current_supply_gauge_ = 0;
        current_level_ = 1;
        current_durability_ = init_module.durability_;
        active_module_slot_ = 0;
        failure_type_ = 0;
    }
}


[System.Serializable]
public class Game_Data
{
    public bool vailde_data = false;
    /// <summary>
    /// Gold, accumulated gold, technical points, board, battery values and gems start at -1 rather
    /// than 0, and Reset restores -1, so readers must tell -1 apart from a real zero.
    /// </summary>
    public long gold_ = -1;
    public long accumulate_gold_ = -1;
    public long loan_gold_;
    public int exp_;
    public int have_technical_point_  = -1;
    public long accumulate_techinical_point;
    public int board_key_ = -1;
    public int remain_battery_ = -1;
    public int battery_key_ = -1;
    public double last_connect_time_ = -1.0f;
    public long play_time_;
    public bool battery_discharge_state_;
    public long active_booster_count_;
    public long active_repair_count_;
    public long active_booster_signal_ = 0;
    public long gem_ = -1;
    public bool reward_first_gem_;
    
    public Dictionary<string, Save_Module_Data> save_module_map_ = new Dictionary<string, Save_Module_Data>();

    public void Reset()
    {
        vailde_data = false;
        gold_ = -1;
        accumulate_gold_ = -1;
        loan_gold_ = 0;
        exp_ = 0;
        have_technical_point_ = -1;
        accumulate_techinical_point = 0;
        board_key_ = -1;
        remain_battery_ = -1;
        battery_key_ = -1;
        last_connect_time_ = -1.0f;
        play_time_ = 0;
        battery_discharge_state_ = false;
        active_booster_count_ = 0;
        active_repair_count_ = 0;
        active_booster_signal_ = 0;
        gem_ = -1;
        reward_first_gem_ = false;
        // Clears the existing map rather than replacing it, so any other reference to
        // save_module_map_ sees it emptied too.
        save_module_map_.Clear();
    }
}
