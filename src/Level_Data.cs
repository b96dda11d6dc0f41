/*
 * Serializable per-level rows with key, title, experience, gold, gem reward and repair and charge
 * buffs, plus Level_Datas, which holds them in one array.
 */
using UnityEngine;

[System.Serializable]
public class Level_Data {
    public int key_ = 0;
    public string title_ = string.Empty;
    public int exp_ = 0;
    public float gold_ = 0.0f;
    public int gem_reward_ = 0;
    public int repair_buff_ = 0;
    public int charge_buff_ = 0;

    public Level_Data()
    {
        
    }
}

[System.Serializable]
public class Level_Datas {
    public Level_Data[] level_;

    public Level_Datas()
    {

    }
}
