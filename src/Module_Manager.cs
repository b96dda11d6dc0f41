using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The module models of Data/ModuleData by key, loaded on first use, and the gold, levels and
/// repairs worked out from them.
/// </summary>
public class Module_Manager : MonoSingleton<Module_Manager>
{
    private Dictionary<int, Module_Info> module_map_ = null;

    public bool GetModuleInfo(int key, out Module_Info info)
    {
        if( null == module_map_ )
        {
            module_map_ = new Dictionary<int, Module_Info>();
            TextAsset local_data = Resources.Load("Data/ModuleData") as TextAsset;
            foreach( Module_Info module_info in JsonUtility.FromJson<Module_Data>(local_data.text).modules_ )
                module_map_.Add(module_info.module_key_, module_info);
        }

        return module_map_.TryGetValue(key, out info);
    }

    /// <summary>
    /// Gold of one full gauge at the level, with the running gold boosts; extra_gold is the part
    /// those boosts add (the gold booster, the bonus switch's add_gold percent).
    /// </summary>
    public long GetRewardGold(int key, int level, out long extra_gold)
    {
        extra_gold = 0;
        Module_Info info;
        if( !GetModuleInfo(key, out info) )
            return 0;

        long gold = info.reward_gold_ * level;
        if( MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold) )
            extra_gold += (long)(gold * Singleton<CommonValue>.Instance.ad_booster_gold_value_);
        extra_gold += gold * MonoSingleton<Event_Manager>.Instance.GetBonusSwitchBuffValue(Buff_Type.add_gold) / 100;

        return gold + extra_gold;
    }

    /// <summary>
    /// Gold to go from the level to the next; -1 for an unknown model.
    /// </summary>
    public long GetNeedLevelUpGold(int key, int level)
    {
        Module_Info info;
        if( !GetModuleInfo(key, out info) )
            return -1;

        return info.lvup_cost_ * level;
    }

    public long GetNeedBuyGold(int key)
    {
        Module_Info info;
        if( !GetModuleInfo(key, out info) )
            return -1;

        return info.purchase_price_;
    }

    /// <summary>
    /// The level counted along the model chain: the max levels of the models before it plus its own.
    /// </summary>
    public int TotalLevel(int key, int level)
    {
        Module_Info info;
        if( !GetModuleInfo(key, out info) )
            return level;

        int total = level;
        while( GetModuleInfo(info.prev_md_, out info) )
            total += info.lv_max_;

        return total;
    }

    /// <summary>
    /// The sum of the max levels of every model in the chain.
    /// </summary>
    public int GenerationTotalLevel(int key)
    {
        Module_Info info;
        if( !GetModuleInfo(key, out info) )
            return 0;

        int total = TotalLevel(key, info.lv_max_);
        while( GetModuleInfo(info.change_module_key_, out info) )
            total += info.lv_max_;

        return total;
    }

    /// <summary>
    /// Repair reward for a module fault: lost_gold when repaired in time, reward_repair_gold after
    /// an ad. False for an unknown model or a fault that is not a module's.
    /// </summary>
    public bool GetRepairRewardGold(int key, int level, BreakdownType type, out long reward_repair_gold, out long lost_gold)
    {
        reward_repair_gold = lost_gold = 0;
        Module_Info info;
        float factor = 0f;
        switch( type )
        {
            case BreakdownType.Module_Failure: factor = 1.2f; break;
            case BreakdownType.Module_Heating: factor = 1f; break;
            case BreakdownType.Module_Delay: factor = 0.8f; break;
        }
        if( 0f == factor || !GetModuleInfo(key, out info) )
            return false;

        lost_gold = (long)(info.repair_cost_ * level * factor);
        reward_repair_gold = lost_gold * Singleton<CommonValue>.Instance.ad_reward_increase_value_;
        return true;
    }

    /// <summary>
    /// Seconds a timed repair of the fault takes; -1 for a fault that is not a module's.
    /// </summary>
    public int GetRepairTime(BreakdownType type)
    {
        switch( type )
        {
            case BreakdownType.Module_Failure: return 120;
            case BreakdownType.Module_Heating: return 60;
            case BreakdownType.Module_Delay: return 60;
        }
        return -1;
    }
}
