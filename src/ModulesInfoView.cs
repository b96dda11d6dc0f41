/*
 * Overlays a small gold label above every active module on the main board while the view is open.
 * Open creates one SimpleModuleInfo object per active module through Object_Manager and places it
 * above the module's parent. It records each key so that Close can delete exactly those objects.
 * Start hides the view until Open is called.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ModulesInfoView : MonoBehaviour
{
    private List<int> make_object_keys_ = new List<int>();

    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        foreach (Save_Module_Data module_data in MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.Values)
        {
            if (module_data.active_module_slot_ == 0)
                continue;

            Module module = null;
            if (MonoSingleton<Board_Manager>.Instance.main_board_.GetModuleComponent(module_data.module_key_, out module) == false)
                continue;

            long extra_gold = 0;
            long reward_gold = MonoSingleton<Module_Manager>.Instance.GetRewardGold(module_data.module_key_, module_data.current_level_, out extra_gold);
            // Integer division spreads the reward over the supply gauge: a reward of 250 with a
            // gauge of 3 shows 83.
            reward_gold = reward_gold / module.init_module_info_.supply_gauge_;
            
            int key = MonoSingleton<Object_Manager>.Instance.AttachEffect(Phone_Object_Type.Object_Simple_Module_Info, gameObject);
            if (key <= 0)
                continue;

            Phone_Object phone_object = MonoSingleton<Object_Manager>.Instance.FindObject(key);
            if (null == phone_object)
                continue;

            // The key is recorded before the component check, so Close still deletes an object
            // that lacks SimpleModuleInfo.
            make_object_keys_.Add(key);

            SimpleModuleInfo info = phone_object.transform.GetComponent<SimpleModuleInfo>();
            if (null == info)
                continue;            

            info.gold_.text = Welrevan.ConvertGold(reward_gold);
            Vector3 pos = module.transform.parent.localPosition;
            // The label is placed 30 units above the module's parent, in local coordinates.
            pos.y += 30f;
            phone_object.gameObject.transform.localPosition = pos;            
        }

        gameObject.SetActive(true);
    }

    public void Close()
    {
        foreach (var key in make_object_keys_)
            MonoSingleton<Object_Manager>.Instance.DeleteObject(key);
        make_object_keys_.Clear();

        gameObject.SetActive(false);
    }
}
