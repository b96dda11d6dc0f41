/*
 * Defines serializable records describing game modules. Module_Data wraps the Module_Info array in
 * an object, which is the shape Unity's JsonUtility needs because it cannot parse a top-level JSON
 * array.
 */
using UnityEngine;


[System.Serializable]
public class Module_Info {
    public int module_key_;
    public string module_type_;
    public byte generation_;
    public string name_;
    public string texture_name_;
    public byte supply_gauge_;
    public long reward_gold_;
    public long lvup_cost_;
    public float property_1_;
    public float property_2_;
    public float property_3_;
    public byte lv_max_;
    public byte reward_levelup_tp_;
    public long purchase_price_;
    public int change_module_key_;
    public int prev_md_;
    public byte reward_change_tp_;
    public int durability_;
    public int repair_cost_;
    public float position_offset_x_;
    public float position_offset_y_;
    public float angle_;
}

[System.Serializable]
class Module_Data {
    public Module_Info[] modules_;
}
