/*
 * Holds shared tuning values, runtime modifiers and one reusable StringBuilder read by other
 * singletons. Signal interval and signal cost are derived from the main board, the bonus switch
 * buff and battery failure modifiers. Board_Manager's main_board_ must therefore be set before the
 * properties and UpdateDischargeValue that read it are used.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class CommonValue : Singleton<CommonValue>
{
    // event
    public bool electric_boost_state;
    public int start_boost_time_;
    /// <summary>
    /// Holds a whole percent, set from an int by the setter below.
    /// </summary>
    private float battery_failure_add_signal_cost_;
    public int battery_failure_max_decrease_percent_;
    public float battery_failure_add_electirc_factor_;

    public bool auto_play;

    // key value
    public float signal_interval_value_ = 3.0f;
    public float booster_signal_min_value_ = 0.3f;
    public float signal_cycle_time_ = 5f;
    public float fixed_battery_charge_time_ = 3f;
    public int fixed_battery_charge_value_ = 7;
    public int battery_ads_view_charge_percent_ = 100;
    public int signal_cost_ = 3;
    public int max_boost_time_ = 4;
    public float ad_booster_gold_value_ = 1f;
    public byte ad_booster_electric_add_count_ = 1;
    public float ad_booster_battery_add_capacity_ = 1.0f;
    public int ad_reward_increase_value_ = 2;
    public float failure_event_check_time_ = 30.0f;
    public float break_down_rest_check_time_ = 3600.0f;
    public float module_error_delay_time = 5f;
    public int module_error_heating_battery_pop_value_ = 5;
    public float module_error_heating_reward_gold_value_ = 2f;
    public float bonus_switch_time_ = 30f;

    // view point cost
    public int booster_point_cost_ = 300;
    public int battery_charge_point_cost_ = 250;
    public int idle_gold2x_point_cost_ = 200;

    // max gold
    public long max_gold_ = 10000000000000;
    public long exp_gold_ = 1000000;
    public long max_accumulate_gold_ = 10000000000000000;
    
    // etc
    public System.Text.StringBuilder my_stringbuilder_ = new System.Text.StringBuilder();

    public float Signal_Interval
    {
        get
        {
            float signal_boost = MonoSingleton<Event_Manager>.Instance.GetBonusSwitchBuffValue(Buff_Type.signal_output);
            // The buff is a percent: 20 becomes a divisor of 1.2, and zero leaves the divisor at
            // 1.
            signal_boost = 0 == signal_boost ? 1 : 1 + (signal_boost * 0.01f);

            // Example: base 3, failure factor 0, buff 20 gives 3 / 1.2 = 2.5.
            return (signal_interval_value_ + battery_failure_add_electirc_factor_) / signal_boost;
        }
        set
        {
            signal_interval_value_ = value;
        }  
    }

    public float Booster_Signal_Interval_Max
    {
        // Reads main_board_.Signal_Interval, not this class's Signal_Interval, and throws
        // NullReferenceException if main_board_ is null.
        get { return MonoSingleton<Board_Manager>.Instance.main_board_.Signal_Interval + battery_failure_add_electirc_factor_; }
    }

    public float Booster_Signal_Interval_Min
    {
        get { return booster_signal_min_value_ + battery_failure_add_electirc_factor_; }
    }

    public int Battery_Failure_Add_Signal_Cost_Percent
    {
        set
        {
            battery_failure_add_signal_cost_ = value;
            // Setting the percent recomputes signal_cost_ at once, so the main board must already
            // exist.
            UpdateDischargeValue();
        }
    }

    public void UpdateDischargeValue()
    {
        // Example: board cost 3 at 50 percent adds 1.5, giving 4.5 truncated to 4; with electric
        // boost on, that becomes 6.
        float add_discharge_value = (MonoSingleton<Board_Manager>.Instance.main_board_.Signal_Cost * battery_failure_add_signal_cost_ * 0.01f);
        signal_cost_ = (int)(MonoSingleton<Board_Manager>.Instance.main_board_.Signal_Cost + add_discharge_value);
        if (Singleton<CommonValue>.Instance.electric_boost_state)
            signal_cost_ = (int)(signal_cost_ * 1.5f);
    }

    public void ClearString()
    {
        my_stringbuilder_.Remove(0, my_stringbuilder_.Length);
    }
}
