/*
 * Serializable save containers: Default_Game_Data holds currencies, technical points, board and
 * battery keys and module data, and Save_Modules wraps a module array alone.
 */
using UnityEngine;

[System.Serializable]
public class Default_Game_Data {
    public long gold_         = 0;
    public long gem_          = 0;
    public int technical_point_;
    public int board_key_     = 0;
    public int remain_battery_ = 0;
    public int battery_key_   = 0;
    public Save_Module_Data[] modules_;

    public Default_Game_Data()
    {
        
    }
}

[System.Serializable]
public class Save_Modules
{
    public Save_Module_Data[] modules_;

    public Save_Modules()
    {

    }
}
