/*
 * Keeps the in-game HUD in step with board and save data: gold, loan debt, gems, level, the TP
 * gauge, booster cooldowns, bonus buffs and the event banner. Start pulls the main board's state
 * once, and the Update methods and setters are called to refresh single parts. Formatted text goes
 * through the shared CommonValue string builder, which is cleared before each use. A loan goes
 * from OnClickLoanGold to a confirm popup whose callback is LoanGold, which checks the conditions
 * again before adding the debt and gold.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UiHud : MonoBehaviour
{
    public Scrollbar tp_gage_;
    public Text tp_percent_text_;
    public Text text_gold_;
    public Text text_loan_gold_;
    public Text text_point_;
    public Text text_level_;
    public Button button_upgrade_;
    public Button button_upgrade_disable_;
    public Button button_breakdown_;
    public Button button_loan_gold_;
    public Button button_modules_info_;
    public GameObject repair_obj_;
    public Toggle toggle_button_gold_;
    public Toggle toggle_button_elec_;
    public Toggle toggle_button_battery_;
    public Image tp_img_;
    public GameObject event_alarm_;
    public GameObject event_banner_;
    /// <summary>
    /// Set when the banner is shown and never cleared here, so ShowEventBanner displays it at most
    /// once for this component.
    /// </summary>
    bool opened_event_banner_ = false;    
    public ListView list_view_;
    public Button inapp_purchasing_btn_;

    public bool ShowEventAlarm
    {
        get { return event_alarm_.activeSelf; }
        set { event_alarm_.SetActive(value); }
    }
    /// <summary>
    /// Swaps the enabled and disabled upgrade buttons so exactly one of them is visible; the getter
    /// reads only the enabled one.
    /// </summary>
    public bool ActiveBoardUpgrade
    {
        get { return button_upgrade_.gameObject.activeSelf; }
        set
        {
            if (value)
            {
                button_upgrade_.gameObject.SetActive(true);
                button_upgrade_disable_.gameObject.SetActive(false);
            }
            else
            {
                button_upgrade_.gameObject.SetActive(false);
                button_upgrade_disable_.gameObject.SetActive(true);
            }

        }
    }
    /// <summary>
    /// Takes a fraction: 0.456 sets the bar size to 0.456 and the label to 45.6%.
    /// </summary>
    public float TpGage
    {
        set
        {
            // A changed value restarts the flash: DOKill(true) completes any running tween, then
            // the image goes white and fades to clear over one second. An unchanged value skips
            // the flash but still rewrites the label.
            if (tp_gage_.size != value)
            {
                tp_img_.DOKill(true);
                tp_img_.color = Color.white;
                tp_img_.DOColor(Color.clear, 1);
            }
                
            tp_gage_.size = value;
            Singleton<CommonValue>.Instance.ClearString();
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("{0:F1}%", value * 100);
            tp_percent_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
        }
    }
    private void Start()
    {
        // Optional references are tested before use; event_alarm_ is not, so it must be assigned.
        if (button_breakdown_)        
            button_breakdown_.gameObject.SetActive( MonoSingleton<Board_Manager>.Instance.main_board_.IsBreakdown());

        if (repair_obj_)
            repair_obj_.SetActive(MonoSingleton<Board_Manager>.Instance.main_board_.IsRepair());

        ActiveBoardUpgrade = MonoSingleton<Board_Manager>.Instance.main_board_.IsPhoneState(Phone_State.Phone_Upgradable_State);

        // Restores booster cooldowns from saved end times, if the game is in the InGame_Game
        // state.
        UpdateBoosterCoolTime();

        UpdateLoanGold(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_LoanGold);

        if (button_loan_gold_)
            button_loan_gold_.gameObject.SetActive(true);

        event_alarm_.SetActive(false);

        if (inapp_purchasing_btn_)
            inapp_purchasing_btn_.gameObject.SetActive(true);
    }

    public void CheatGold()
    {
    }
    public void UpdateGold(long current_gold)
    {
        if (null == text_gold_)
            return;

        text_gold_.text = Welrevan.ConvertGold(current_gold);
    }

    public void UpdateLoanGold(long current_gold)
    {
        if (null == text_loan_gold_)
            return;

        // Zero or negative debt hides the label; the text is still set.
        text_loan_gold_.gameObject.SetActive(0 < current_gold);
        text_loan_gold_.text = Welrevan.ConvertGold(current_gold);
    }

    /// <summary>
    /// For each of the electricity, battery and gold boosters, compares the saved boost end time
    /// with the real time: a later end time passes the total cool time and the remaining seconds to
    /// the button (ending 90 s from now gives 90), otherwise the cooldown is stopped. Nothing
    /// changes if any toggle lacks a BoosterButton, the HUD object is inactive or the game is not
    /// in InGame_Game.
    /// </summary>
    public void UpdateBoosterCoolTime(bool ad_booster_close = false)
    {
        float cool_time = 0;
        float remain_time = 0;
        System.DateTime local_time_now = MonoSingleton<Time_Manager>.Instance.GetRealTime(); 

        BoosterButton booster_button_elec = toggle_button_elec_.GetComponent<BoosterButton>();
        BoosterButton booster_button_gold = toggle_button_gold_.GetComponent<BoosterButton>();
        BoosterButton booster_button_batt = toggle_button_battery_.GetComponent<BoosterButton>();

        if (null == booster_button_elec || null == booster_button_gold || null == booster_button_batt)
            return;

        if (!this.gameObject.activeSelf)
            return;

        if (MonoSingleton<GameState>.Instance.CurrentState !=  Game_State.InGame_Game)        
            return;

        // Removes the boost from all three buttons before their cooldowns are refreshed.
        if(ad_booster_close)
        {
            booster_button_elec.DisapplyBoost();
            booster_button_gold.DisapplyBoost();
            booster_button_batt.DisapplyBoost();
        }
            

        System.DateTime booster_time;
        booster_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Elec);
        if (booster_time > local_time_now)
        {            
            cool_time =(float)MonoSingleton<Event_Manager>.Instance.GetBoostCoolTime(AD_BOOSTER_EVENT.Ad_Booster_Elec);
            remain_time = (float)(booster_time - local_time_now).TotalSeconds;            
            booster_button_elec.SetCoolTime(cool_time, remain_time);
           
        }
        else
        {
            booster_button_elec.StopCoolTime();
        }

        booster_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Battery);
        if (booster_time > local_time_now)
        {
            cool_time = (float)MonoSingleton<Event_Manager>.Instance.GetBoostCoolTime(AD_BOOSTER_EVENT.Ad_Booster_Battery);
            remain_time = (float)(booster_time - local_time_now).TotalSeconds;
            booster_button_batt.SetCoolTime(cool_time, remain_time);
            
        }
        else
        {
            booster_button_batt.StopCoolTime();
        }


        booster_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Gold);
        if (null != booster_button_gold && booster_time > local_time_now)
        {            
            cool_time = (float)MonoSingleton<Event_Manager>.Instance.GetBoostCoolTime(AD_BOOSTER_EVENT.Ad_Booster_Gold);
            remain_time = (float)(booster_time - local_time_now).TotalSeconds;            
            booster_button_gold.SetCoolTime(cool_time, remain_time);
            
        }
        else
        {
            booster_button_gold.StopCoolTime();
        }

    }
    public void OnClickLoanGold()
    {
        // Only one loan at a time: while loan_gold_ is nonzero a one-button failure notice is
        // shown instead.
        if (0 != MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.loan_gold_)
        {
            MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
            MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("loan_title"),
                MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("loan_fail_text"),
                Popup_Button_Type.Button_One);
            return;
        }

        long loanableGold = GetLoanableGold();
        // Generations without a set amount give no popup.
        if (loanableGold == 0)
        {
            return;
        }

        Singleton<CommonValue>.Instance.ClearString();
        // The localized loan_text is used as the format string, with the formatted amount as its
        // argument.
        Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("loan_text"),
            Welrevan.ConvertGold(loanableGold));

        MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = LoanGold;
        MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(
            MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("loan_title"), 
            Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(),
            Popup_Button_Type.Button_Two,
            "loan_botton",
            "popup_close");
    }

    /// <summary>
    /// Maps the main board's generation to a fixed loan amount, rising from 500K at generation 1 to
    /// 500B at generation 5; any other generation gives 0, which both callers treat as no loan. The
    /// larger amounts exceed the int range and need long.
    /// </summary>
    private long GetLoanableGold()
    {
        long loanableGold = 0;
        switch (MonoSingleton<Board_Manager>.Instance.main_board_.Current_Generation)
        {
            case 1:
                loanableGold = 500000;  //500K
                break;
            case 2:
                loanableGold = 10000000; //10M
                break;
            case 3:
                loanableGold = 500000000; //500M
                break;
            case 4:
                loanableGold = 10000000000; //10B
                break;
            case 5:
                loanableGold = 500000000000; // 500B
                break;
        }
        return loanableGold;
    }

    /// <summary>
    /// Popup callback; the checks repeat because the state may change while the popup is open.
    /// </summary>
    public void LoanGold(bool ok)
    {
        if (false == ok)        
            return;

        if (0 != MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.loan_gold_)
            return;

        long loanableGold = GetLoanableGold();
        if (loanableGold == 0)
            return;

        MonoSingleton<Board_Manager>.Instance.main_board_.AddPhoneState(Phone_State.Phone_Loan_State);
        // The label is given the principal only, before the fee is added to the debt.
        UpdateLoanGold(loanableGold);

        // Generation 2: 10,000,000 borrowed gives a 1,000,000 fee, so debt grows by 11,000,000
        // while gold grows by 10,000,000.
        long loan_fee = loanableGold / 10; // 첫 대출 상환료  = 대출금의 10%
        MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_LoanGold += (loanableGold + loan_fee);
        MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold += loanableGold;
    }

    /// <summary>
    /// Rebuilds the bonus list from the gold and signal-output buffs: each positive buff adds one
    /// row whose percentage is cut to an integer (12.7 shows 12), and the list is hidden when
    /// neither buff is positive.
    /// </summary>
    public void UpdateBonusSwitch()
    {
        list_view_.ClearData();

        string title = "Bonus Combo";
        Singleton<CommonValue>.Instance.ClearString();

        float buf_value = MonoSingleton<Event_Manager>.Instance.GetBonusSwitchBuffValue(Buff_Type.add_gold);
        bool bonus_enable = false;
        if (buf_value > 0)
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat
            (
                "<color=yellow>GOLD</color><size=35> UP</size> <size=80>{0}</size>%",
                (int)buf_value
            );
            list_view_.AddData(title, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());
            bonus_enable = true; 
        }

        // Cleared again so the second row does not carry the first row's text.
        Singleton<CommonValue>.Instance.ClearString();      
        buf_value = MonoSingleton<Event_Manager>.Instance.GetBonusSwitchBuffValue(Buff_Type.signal_output);
        if (buf_value > 0)
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat
            (
                "<color=red>SPEED</color><size=35> UP</size> <size=80>{0}</size>%",
                (int)buf_value
            );
            list_view_.AddData(title, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());
            bonus_enable = true;
        }
        list_view_.gameObject.SetActive(bonus_enable);
    }

    public void UpdateGem(long point)
    {
        // The #,# format prints nothing for zero, so zero and negative values are written as 0;
        // 1234567 shows 1,234,567 with the current culture's separator.
        if (0 < point)
            text_point_.text = point.ToString("#,#");
        else
            text_point_.text = "0";
    }

    public void UpdateLevel(string level)
    {
        text_level_.text = level;
    }

    /// <summary>
    /// Shows the notice for the first active happy hour, checked in the order 8, 12, 19; with none
    /// active nothing happens.
    /// </summary>
    public void OnClickEventAlarm()
    {
        if (MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_8))
        { 
            MonoSingleton<Event_Manager>.Instance.ShowHappyHourNotice(Happy_Hour_Event.Hour_8);
        }
        else if (MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_12))
        { 
            MonoSingleton<Event_Manager>.Instance.ShowHappyHourNotice(Happy_Hour_Event.Hour_12);
        }
        else if(MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_19))
        { 
            MonoSingleton<Event_Manager>.Instance.ShowHappyHourNotice(Happy_Hour_Event.Hour_19);
        }
    }

    public void ShowEventBanner()
    {
        // The banner is hidden first, so a call that returns early still leaves it closed.
        OnClickEventBannerClose();
        if(opened_event_banner_)
        {
            return;
        }
        
        var now = MonoSingleton<Time_Manager>.Instance.GetLocalTime();
        // banner_close_day_ holds a day of the month set by OnClickEventBannerDayClose; a match
        // with today's day suppresses the banner.
        if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.banner_close_day_ == now.Day)
            return;

        opened_event_banner_ = true;
        event_banner_.SetActive(true);
    }

    public void OnClickEventBannerClose()
    {
        event_banner_.SetActive(false);
    }

    /// <summary>
    /// Checked stores today's day of the month; unchecked stores 0, which never equals a day (1 to
    /// 31), so the banner is allowed again.
    /// </summary>
    public void OnClickEventBannerDayClose(bool check)
    {
        var now = MonoSingleton<Time_Manager>.Instance.GetLocalTime(); ;
        if (check)
        {
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.banner_close_day_ = now.Day;
        }
        else
        {
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.banner_close_day_ = 0;
        }
    }

    public void OnClickAutoGame()
    {
        Singleton<CommonValue>.Instance.auto_play = !Singleton<CommonValue>.Instance.auto_play;
    }
}
