/*
 * Runs the repair flow for one breakdown. OpenRepairPopup writes the localized description, both
 * times and both rewards into the shared warning popup and routes its button to
 * OnClickRepairPopup. The normal choice starts a timed repair with the normal gold reward. The ad
 * choice shows an interstitial, and a successful ad completes the repair at once with the ad
 * reward. Listeners subscribe through SetRepairStart and SetRepairComplete and are dropped by
 * ResetRepairer; Repair_Time must be set positive before a popup or auto repair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Repairer : MonoBehaviour, AD_InterstitialInterface
{
    /// <summary>
    /// Duration in seconds used by the timer and shown in the popup.
    /// </summary>
    public int Repair_Time
    {
        set { repair_time_ = value; }
    }
    /// <summary>
    /// Remaining fraction of the repair, counting down from 1 toward 0.
    /// </summary>
    public float Repair_Progress
    {
        get { return repair_progress_; }
    }
    /// <summary>
    /// True from StartRepair until OnCompleteRepair has notified listeners.
    /// </summary>
    public bool repairing_ { get; set; }
    private int repair_time_ = 0;
    private float repair_progress_ = 0;
    private Coroutine current_coroutine_ = null;

    /// <summary>
    /// Breakdown the current popup or repair belongs to; its reward_repair_gold_ is written when
    /// the choice is made.
    /// </summary>
    private Breakdown active_breakdown_info_;

    /// <summary>
    /// Multicast delegate; as invoked in this class, the bool argument is always false.
    /// </summary>
    private System.Action<bool> RepairCompleteAction_;
    private System.Action RepairStartAction_;

    // observer pattern
    public void SetRepairComplete(System.Action<bool> func)
    {
        // Subscribing twice calls the handler twice; ResetRepairer is the only place that removes
        // handlers.
        RepairCompleteAction_ += func;
    }
    public void SetRepairStart(System.Action func)
    {
        RepairStartAction_ += func;
    }

    /// <summary>
    /// Stops any running timer without firing completion, and drops all subscribers, so they must
    /// be added again afterwards.
    /// </summary>
    public void ResetRepairer()
    {
        this.repair_time_ = 0;
        this.repair_progress_ = 0;
        if (null != current_coroutine_)
        {
            StopCoroutine(this.current_coroutine_);
        }
        this.current_coroutine_ = null;
        RepairCompleteAction_ = null;
        RepairStartAction_ = null;
        repairing_ = false;
    }

    public void StartRepair()
    {
        // Restarting cancels the previous timer, so only one countdown runs at a time.
        this.repair_progress_ = 0f;
        if (null != current_coroutine_)
        {
            StopCoroutine(this.current_coroutine_);
        }

        this.repairing_ = true;
        current_coroutine_ = this.StartCoroutine("RepairCoolTime");
    }


    IEnumerator RepairCoolTime()
    {
        // timer update

        float repair_end_time = Time.time + this.repair_time_;

        while (true)
        {
            // Polled every 0.33 seconds, so completion can land up to about a third of a second
            // late.
            yield return new WaitForSeconds(0.33f);

            if (Time.time >= repair_end_time)
            {
                break;
            }
            // Repair time 10 with 4 seconds elapsed gives 6 / 10 = 0.6; the loop exits without
            // writing a final 0.
            this.repair_progress_ = (repair_end_time - Time.time) / this.repair_time_;
        }

        // Cleared before completion so that later StopCoroutine calls skip a finished coroutine.
        this.current_coroutine_ = null;

        this.OnCompleteRepair();
    }
    public void AutoGameRepair(Breakdown breakdown)
    {
        if (null == breakdown)
        {
            return;
        }

        // Stored before the time check, so it changes even if the repair can't proceed.
        this.active_breakdown_info_ = breakdown;

        if (this.repair_time_ <= 0)
        {
            Debug.LogError("repair time fail");
            return;
        }

        // Auto repair takes the normal path: normal reward, timer and start listeners, without
        // showing a popup.
        this.OnClickRepairPopup(false);
    }

    public void OpenRepairPopup(Breakdown breakdown)
    {
        if (null == breakdown)
        {
            return;
        }
        // The shared builder is cleared, then filled by the switch and the lines below it.
        Singleton<CommonValue>.Instance.ClearString();

        string repair_type = string.Empty;
        this.active_breakdown_info_ = breakdown;
        // Each known type sets a title and appends a text line plus a description; any other type
        // leaves the title empty and adds no lines.
        switch (breakdown.breakdown_type_)
        {
            case BreakdownType.Module_Failure:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_type_001");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_001"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_001"));
                break;
            case BreakdownType.Module_Heating:

                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_type_003");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_002"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_002"));
                break;
            case BreakdownType.Module_Delay:

                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_type_004");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_003"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_003"));
                break;

            case BreakdownType.Battery_Heating:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_battery_type_001");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_004"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_004"));
                break;
            case BreakdownType.Battery_Discharge:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_battery_type_002");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_005"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_005"));
                break;
            case BreakdownType.Battery_Delay:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_battery_type_003");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_006"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_006"));
                break;

            case BreakdownType.Board_Flooding:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_board_type_001");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_007"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_007"));
                break;

            case BreakdownType.Board_Screen_Breakage:
                repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_board_type_002");
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_text_008"));
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
                Singleton<CommonValue>.Instance.my_stringbuilder_.Append(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_description_008"));
                break;
        }

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();

        // This check runs after the text is built; on failure no popup opens.
        if (this.repair_time_ <= 0)
        {
            Debug.LogError("repair time fail");
            return;
        }

        // The auto-repair time comes from Event_Manager and is separate from repair_time_.
        int auto_time = MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(breakdown.breakdown_type_);

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("auto_repair_time"), Welrevan.ConvertTime(auto_time)
            );
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("repair_time"), Welrevan.ConvertTime(this.repair_time_)
            );
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();

        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("repair_reward_normal"), Welrevan.ConvertGold(breakdown.reward_normal_repair_gold_)
            );
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("repair_reward_ad"), Welrevan.ConvertGold(breakdown.reward_ad_repair_gold_)
            );

        // popup
        MonoSingleton<UI_Manager>.Instance.popup_warning.ad_onclicked_ = this.OnClickRepairPopup;
        // The callback is replaced right before opening. popup_warning is shared with
        // OpenRepairTimeClearPopup, so whichever method opened it last owns the button.
        MonoSingleton<UI_Manager>.Instance.popup_warning.OpenPopup(
            repair_type,
            Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(),
            breakdown.breakdown_type_,
            string.Empty,
            string.Empty);

        // Marks the breakdown as waiting for a choice; OnClickRepairPopup clears the flag.
        this.active_breakdown_info_.opened_popup_ = true;
    }

    public void CloseRepairPopup()
    {
        // Hides the popup only when it is currently shown.
        if (MonoSingleton<UI_Manager>.Instance.popup_warning.gameObject.activeSelf)
        {
            MonoSingleton<UI_Manager>.Instance.popup_warning.HidePopup();
        }
    }

    public void OnClickRepairPopup(bool ad_clicked)
    {
        // True means the ad option; the outcome then arrives later in AD_InterstitialResult.
        if (ad_clicked)
        {
            MonoSingleton<AdMobManager>.Instance.ShowInterstitial(AD_Interstitial_Type.Module, this);
        }
        else
        {
            // The reward is fixed before the timer starts. RepairStartAction_ is invoked directly,
            // so at least one subscriber is needed or Invoke throws.
            this.active_breakdown_info_.reward_repair_gold_ = this.active_breakdown_info_.reward_normal_repair_gold_;
            this.StartRepair();
            this.RepairStartAction_.Invoke();
        }

        // Cleared for both choices, even while an ad result is still pending.
        this.active_breakdown_info_.opened_popup_ = false;
    }

    private void OnCompleteRepair()
    {
        // As with the start action, a subscriber must be present. repairing_ is reset after the
        // listeners run, so they still see it as true.
        this.RepairCompleteAction_.Invoke(false);
        this.repairing_ = false;
    }

    /// <summary>
    /// Offers to skip the remaining repair time by watching an ad; confirming leads to
    /// OnClickTimeClearPopup.
    /// </summary>
    public void OpenRepairTimeClearPopup(Breakdown breakdown)
    {
        string repair_type = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("breakdown_module_type_002");
        string repair_message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("repair_time_remove");
        MonoSingleton<UI_Manager>.Instance.popup_warning.ad_onclicked_ = this.OnClickTimeClearPopup;
        MonoSingleton<UI_Manager>.Instance.popup_warning.OpenPopup(
            repair_type,
            repair_message,
            breakdown.breakdown_type_,
            string.Empty,
            "popup_button_close");


    }

    public void OnClickTimeClearPopup(bool ok)
    {
        // False means the popup was closed without accepting.
        if (false == ok)
        {
            return;
        }

        MonoSingleton<AdMobManager>.Instance.ShowInterstitial(AD_Interstitial_Type.Module, this);
    }

    /// <summary>
    /// Interstitial result callback, used by both the repair popup and the time-clear popup.
    /// </summary>
    public void AD_InterstitialResult(bool result)
    {
        if (false == result)
        {
            // On failure the popup callback is cleared so its OK button only closes, and any
            // running repair is left untouched.
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            string ttile = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_title");
            string notice = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_notice");
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(ttile, notice, Popup_Button_Type.Button_One,
            "popup_ok", string.Empty, string.Empty);

            return;
        }

        // On success the timer is cancelled so the repair doesn't complete a second time.
        if (null != this.current_coroutine_)
        {
            this.StopCoroutine(this.current_coroutine_);
            this.current_coroutine_ = null;
        }

        // The ad reward replaces the normal reward, then the repair completes immediately.
        this.active_breakdown_info_.reward_repair_gold_ = this.active_breakdown_info_.reward_ad_repair_gold_;
        OnCompleteRepair();
    }
}
