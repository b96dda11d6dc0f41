/*
 * Runs one battery module on the main board: it holds the charge, spends it on timed electric
 * signals, refills it while discharged, and handles failures, repair, upgrades, boosting and paid
 * recharges. A bitmask in current_state_ carries every mode, and AddState and SubState route each
 * real change through UpdateState, which sets the button and colour visuals. FixedUpdate drives
 * the loop once the Active flag is set: while charged it sends signals that cost capacity through
 * OnOutputSignal and DecreaseCapacity; while discharged it refills on a timer until
 * UpdateBatteryCapacity sees enough charge and calls OnChargeComplete. LoadBattery must run before
 * ActiveBattery, because capacity values read static_init_battery_.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Battery : MonoBehaviour, AD_VideoInterface
{
	/// <summary>
	/// Config of the battery now in use; LoadBattery sets it and UpgradeBattery swaps it for the
	/// next tier. Capacity limits and upgrade cost are read from it.
	/// </summary>
	private Battery_Info static_init_battery_ = null;
	private Button upgrade_button_ = null;
	private Button charge_button_ = null;
    private Button repair_button_ = null;
    private GameObject repair_effect_ = null;
	
	/// <summary>
	/// Time of the last signal in the charged state; the value 0 means none has been sent yet, and
	/// FixedUpdate uses that to send the first one at once.
	/// </summary>
	private float last_signal_output_time_ = 0f;
	/// <summary>
	/// Time of the last weak output in the discharged state; a hand charge moves it back by 0.04s
	/// per tap, so the next output comes sooner.
	/// </summary>
	private float last_signal_discharge_output_time_ = 0f;
    private Breakdown breakdown_ = null;
	private Repairer repairer_ = null;
	/// <summary>
	/// Countdown to the next automatic refill step while discharged; it is reset to
	/// fixed_battery_charge_time_ after each step.
	/// </summary>
	private float remain_charge_time_ = 0f;
	/// <summary>
	/// Earliest time the next hand charge is accepted; it gives a 0.05s gap between taps.
	/// </summary>
	private float last_handcharge_time_ = 0f;
	private Coroutine charge_coroutine_ = null;
    /// <summary>
    /// Object_Manager key of the boost effect; only values above 0 count as a live effect.
    /// </summary>
    private int effect_booster_key_ = -1;
    private int booster_sound_key = -1;
    /// <summary>
    /// Keys of the up to five charge effects shown by a paid recharge; 0 or less marks an empty
    /// slot.
    /// </summary>
    private int[] promotion_view_effects = new int[5];
 
	public Image img_ = null;
	public Text notice_text_ = null;
	public BatteryCapacityViwer capacity_viwer_ = null;
	public Slider capacity_slider_ = null;
	public ButtonLongPress boosterbtn_ = null;
    public GameObject wave_panel_ = null;
    public GameObject rush_object = null;
    /// <summary>
    /// Bitmask of Battery_State flags; each flag is one bit, so several modes such as Discharge and
    /// Heating can be on together.
    /// </summary>
    public int current_state_ = 0;

    //██████████████████████ State ████████████████████████████████
    public int Current_Battery_State
    {
        get { return current_state_; }
    }

    /// <summary>
    /// Sets a flag only if it is off, so UpdateState runs only on a real change and never twice for
    /// the same flag.
    /// </summary>
    public void AddState(Battery_State state)
    {
        if(IsState(state))
            return;

        current_state_ |= (int)state;
        UpdateState(state);
    }

    /// <summary>
    /// Clears a flag only if it is set; as in AddState, an unchanged state does not call
    /// UpdateState.
    /// </summary>
    public void SubState(Battery_State state)
    {
        if( ! IsState(state))
            return;

        current_state_ &= ~(int)state;
        UpdateState(state);
    }

    /// <summary>
    /// True when any bit of the given flag is set in current_state_.
    /// </summary>
    public bool IsState(Battery_State state)
    {
        return ((current_state_ & (int)state) == 0 ? false : true);
    }

    //██████████████████████ State ████████████████████████████████
	public int Current_Capacity
	{
		// Capacity is kept in the current game data, not in this component, so it is stored along
		// with that data.
		get{ return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.remain_battery_; }
		// Every write refreshes the slider and viewer through UpdateBatteryCapacity, and that call
		// can end the discharge state when the new value is high enough.
		set 
        { 
            MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.remain_battery_ = value;
            UpdateBatteryCapacity();
        }
	}

	/// <summary>
	/// Effective maximum: the base capacity plus event bonuses, minus the failure penalty, never
	/// below 0. Example with base 1000, an ad boost factor of 0.5, the 8 o'clock happy hour and a
	/// 25 percent failure: 1000 + 500 + 1000 - 250 = 2250.
	/// </summary>
	public int Battery_Max_Capacity
	{
		get
		{
			// Before LoadBattery there is no config, so the maximum reads as 0.
			if(static_init_battery_ == null)
				return 0;

			int add_max_capacity = 0;
			
			if(MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Battery))
				add_max_capacity += (int)(static_init_battery_.battery_capacity_ * Singleton<CommonValue>.Instance.ad_booster_battery_add_capacity_);

			if(MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_8) || MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_19)) 
				add_max_capacity += static_init_battery_.battery_capacity_;
			
			if(MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_12))
				add_max_capacity += static_init_battery_.battery_capacity_ / 2;

			// The penalty is a percent of the base capacity; OnDropCapacity sets it to 25 and
			// OnCompleteRepair sets it back to 0.
			add_max_capacity -= (int)((float)static_init_battery_.battery_capacity_ * Singleton<CommonValue>.Instance.battery_failure_max_decrease_percent_ * 0.01f);

			return Mathf.Max(0, static_init_battery_.battery_capacity_ + add_max_capacity);
		}
	}

    /// <summary>
    /// Base capacity of the current config with no bonuses or penalty; it reads
    /// static_init_battery_ directly.
    /// </summary>
    public int Battery_Init_Max_Capacity
    {
        get { return static_init_battery_.battery_capacity_; }
    }

    /// <summary>
    /// A breakdown is any of the three failure flags; Repair and Discharge do not count.
    /// </summary>
    public bool IsBreakdownState()
    {
        return (IsState(Battery_State.Battery_State_Delay) || IsState(Battery_State.Battery_State_Drop_capacity) || IsState(Battery_State.Battery_State_Heating));
    }

    //██████████████████████ Init ███████████████████████████████
	// Use this for initialization
	void Start ()
	{
		//button
		GameObject buttons = transform.Find("Buttons").gameObject;
		// Child objects are found by name under "Buttons"; the upgrade and repair buttons start
		// hidden, and FixedUpdate and UpdateState show them later.
		GameObject btn = buttons.transform.Find("upgrade_button").gameObject;
		upgrade_button_ = btn.GetComponent<Button>();
		upgrade_button_.gameObject.SetActive(false);

		btn = buttons.transform.Find("charge_button").gameObject;
		charge_button_ = btn.GetComponent<Button>();

        btn = buttons.transform.Find("repair_button").gameObject;
        repair_button_ = btn.GetComponent<Button>();
        repair_button_.gameObject.SetActive(false);

        repair_effect_ = buttons.transform.Find("RepairEffect").gameObject;
        if(repair_effect_)
            repair_effect_.SetActive(false);


		// A Breakdown already created is kept, so this object is made only once.
		if(breakdown_ == null)
			breakdown_ = new Breakdown();

		if(null == repairer_)
			repairer_ = GetComponent<Repairer>();

        if(rush_object)
            rush_object.SetActive(false);
	}

	/// <summary>
	/// Does nothing until ActiveBattery sets the Active flag. Each step picks one of two branches:
	/// a timed refill and weak output while discharged, or timed signals while charged.
	/// </summary>
	void FixedUpdate ()
	{
        if(! IsState(Battery_State.Battery_State_Active))
            return;

        //upgrade butotn
        if (IsState(Battery_State.Battery_State_Active) && !IsBreakdownState() && upgrade_button_)
        {
            // The upgrade button's active state is set only when it differs from IsBatteryUpgrade;
            // during a breakdown this block is skipped, so UpdateState's hiding stays in place.
            if(upgrade_button_.gameObject.activeSelf != IsBatteryUpgrade())
                upgrade_button_.gameObject.SetActive(IsBatteryUpgrade());
        }

		if(IsState(Battery_State.Battery_State_Discharge))
		{
			// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the countdown runs in
			// real seconds.
			remain_charge_time_ -= Time.deltaTime;
			if(remain_charge_time_ <= 0f)
			{
				// Refill amount per step. Example: a fixed value of 10 gets +5 in the 12 o'clock
				// happy hour (15); a charge_buff_ of 20 adds 20 percent of the fixed 10, so 2
				// more, giving 17.
				int charge_value = Singleton<CommonValue>.Instance.fixed_battery_charge_value_;
				if(MonoSingleton<Event_Manager>.Instance.IsHappyHour(Happy_Hour_Event.Hour_12))
					charge_value += charge_value / 2;
				
				if( MonoSingleton<Board_Manager>.Instance.main_board_.level_data_ != null && 
                    MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.charge_buff_ > 0)
				{
					int add_charge = (int)((float)Singleton<CommonValue>.Instance.fixed_battery_charge_value_ *
                                           MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.charge_buff_ / 100f);

					charge_value += add_charge;
				}

				// The refill is capped at the effective maximum. The setter checks for charge
				// completion, which can clear Discharge before the next step.
				Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + charge_value);
				remain_charge_time_ = Singleton<CommonValue>.Instance.fixed_battery_charge_time_;
			}

			// While discharged the board still gets a weak output every 10 seconds; hand charging
			// makes this come sooner.
			if(last_signal_discharge_output_time_ + 10f <= Time.time)
			{
                MonoSingleton<Board_Manager>.Instance.main_board_.OuputElectirc(false);
				last_signal_discharge_output_time_ = Time.time;
			}

            // In auto play a boost is never kept while discharged.
            if(Singleton<CommonValue>.Instance.auto_play)
                BatteryBoostOff();
		}
		else
		{
			// On the first charged step the last time is set one interval back, so the check below
			// fires at once.
			if(last_signal_output_time_ <= 0f) 
				last_signal_output_time_ = Time.time - Singleton<CommonValue>.Instance.Signal_Interval;

			if(last_signal_output_time_ + Singleton<CommonValue>.Instance.Signal_Interval <= Time.time)
			{
                // One signal, plus the ad booster's extra count. They are spaced 0.15s apart; for
                // example 3 signals go out at 0, 0.15 and 0.3 seconds. Each one costs capacity in
                // OnOutputSignal.
                int magnet_count = 1;
				if(MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec))
					magnet_count += Singleton<CommonValue>.Instance.ad_booster_electric_add_count_;

				for(int i = 0; i < magnet_count; i++)
					Invoke("OnOutputSignal", i * 0.15f);

				last_signal_output_time_ = Time.time;
			}

            // Auto play starts a boost if none is running, and otherwise moves the boost along so
            // the interval keeps shrinking.
            if (Singleton<CommonValue>.Instance.auto_play)
            {
                if(!Singleton<CommonValue>.Instance.electric_boost_state)
                    BatteryBoostOn();
                else
                    BatteryBoost();
            }
		}
	}


    
	/// <summary>
	/// Sets the layout for the board generation, stores the config, builds the sprite from
	/// Resources, and places the capacity viewer and buttons at corners of the scaled image. If the
	/// texture or img_ is missing, it logs and returns after the config is stored but before
	/// anything is scaled or placed.
	/// </summary>
	public void LoadBattery(Battery_Info battery)
	{
		Vector3 battery_scale = new Vector3();
        // Each generation 1 to 5 has its own image scale and module position on the board.
        switch(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Generation)
        {
        case 1:
            battery_scale.Set(1.17f, 0.78f, 1.0f);
            base.transform.localPosition = new Vector3(49, 56, 0);
            break;

        case 2:
            battery_scale.Set(0.78f, 0.98f, 1.0f);
            base.transform.localPosition = new Vector3(-258, -532, 0);
            break;

        case 3:
            battery_scale.Set(1.0f, 1.0f, 1.0f);
            base.transform.localPosition = new Vector3(31, 87, 0);
            break;

        case 4:
            battery_scale.Set(0.80f, 1.10f, 1.0f);
            base.transform.localPosition = new Vector3(222f, -239f, 0);
            break;

        case 5:
            battery_scale.Set(0.77f, 1.37f, 1.0f);
            base.transform.localPosition = new Vector3(-172.6f, -181f, 0);
            break;
        }

		static_init_battery_ = battery;

		string image_path = "Texture/Modules/" + static_init_battery_.image_;
		Texture2D tex2d = Resources.Load(image_path, typeof(Texture2D)) as Texture2D;
		if(null == tex2d || null == img_)
		{
			Debug.LogError("Battery image load fail " + image_path);
			return;
		}

		Rect rect = new Rect(0f, 0f, tex2d.width, tex2d.height);
		img_.sprite = Sprite.Create(tex2d, rect, new Vector2(0.5f, 0.5f));
		RectTransform img_rect = img_.transform.GetComponent<RectTransform>();
		img_rect.localScale = battery_scale;
		boosterbtn_.transform.localScale = battery_scale;


		// Corner positions are multiplied by localScale, since rect gives unscaled size: the
		// capacity viewer goes to the top left, the charge button to the top right, the repair
		// button to the bottom right.
		Vector3 position = new Vector3(img_rect.rect.xMin * img_rect.localScale.x
                                       , img_rect.rect.yMax * img_rect.localScale.y, 0f);
        if( capacity_viwer_)
            capacity_viwer_.transform.localPosition = position;

		position.Set(img_rect.rect.xMax * img_rect.localScale.x, img_rect.rect.yMax * img_rect.localScale.y, 0f);
		charge_button_.transform.localPosition = position;

		position.Set(img_rect.rect.xMax * img_rect.localScale.x, img_rect.rect.yMin * img_rect.localScale.y, 0f);
		repair_button_.transform.localPosition = position;

		RectTransform effect_rect = repair_effect_.GetComponent<RectTransform>();
		if(effect_rect)
		{
			// The repair effect is shifted by its own rect so it sits next to the repair button's
			// corner instead of being centred on it.
			position.x -= effect_rect.rect.xMax;
			position.y -= effect_rect.rect.yMin;
		}
		repair_effect_.transform.localPosition = position;


		position.Set(img_rect.rect.xMin * img_rect.localScale.x, img_rect.rect.yMax * img_rect.localScale.y, 0f);
		// The upgrade button goes 80 units below the top-left corner, under the capacity viewer.
		position.y -= 80f;
		upgrade_button_.transform.localPosition = position;
	}

    /// <summary>
    /// Brings back the saved mode: discharged if the saved flag says so or no charge is left,
    /// charged otherwise. The Active flag is set last, so FixedUpdate starts only after the mode is
    /// settled.
    /// </summary>
    public void ActiveBattery()
    {
        if(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ || Current_Capacity <= 0)
            OnDischarge();
        else
            OnChargeComplete();

        UpdateBatteryCapacity();
        AddState(Battery_State.Battery_State_Active);
    }

    /// <summary>
    /// Tweens the slider to the fill percent, for example 300 of 1000 gives 30 over 0.5s. While
    /// discharged it also ends the discharge once capacity reaches the smaller of the base and the
    /// effective maximum, then refreshes the numeric viewer.
    /// </summary>
    public void UpdateBatteryCapacity()
    {
        float current_value = (float)Current_Capacity / Battery_Max_Capacity * 100.0f;
        capacity_slider_.DOValue(current_value, 0.5f, false);

        // Using the smaller of the two limits means event bonuses do not raise the level needed to
        // finish charging, while a failure penalty lowers it.
        int max_cap = (Battery_Init_Max_Capacity > Battery_Max_Capacity ? Battery_Max_Capacity : Battery_Init_Max_Capacity);
        if(IsState(Battery_State.Battery_State_Discharge) && Current_Capacity >= max_cap)
        {
            // Completion gives 2 exp and, once, the charge-complete tip; the help_view_ value is
            // updated through Welrevan.AddState right after the tip is queued.
            OnChargeComplete();
            MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 2;

            if( ! Welrevan.IsState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.chargecomplete))
            {
                string message_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_title_07");
                string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_text_07");

                MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData(message_title, message, HelpViewType.chargecomplete);
                MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.chargecomplete); 
            }
        }

        if(capacity_viwer_)
            capacity_viwer_.UpdateCapacity(Current_Capacity, Battery_Max_Capacity);
    }

	/// <summary>
	/// Switches to the discharged mode: shows the notice, sets the flag, stops any charge
	/// coroutine, ends a running boost, saves the flag in game data, and plays the empty sound. The
	/// discharge tip is shown once, as with the charge-complete tip.
	/// </summary>
	public void OnDischarge()
	{
        //notice
        notice_text_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ingame_battery_discharge_msg");
        AddState(Battery_State.Battery_State_Discharge);
		if(charge_coroutine_ != null)
			StopCoroutine(charge_coroutine_);

        if(Singleton<CommonValue>.Instance.electric_boost_state)
            BatteryBoostOff();

		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ = true;
        MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.battery_empty, false, 0.2f);

        if( ! Welrevan.IsState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.discharge))
        {
            string message_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_title_06");
            string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_text_06");

            MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData(message_title, message, HelpViewType.discharge);
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.discharge);
        }
	}
	
	/// <summary>
	/// Waits one charge interval, then adds the fixed charge value each interval while Discharge
	/// stays set. The handle is cleared when the loop ends.
	/// </summary>
	IEnumerator WaitChargeBattery()
	{
        yield return new WaitForSeconds(Singleton<CommonValue>.Instance.fixed_battery_charge_time_);
		while(IsState(Battery_State.Battery_State_Discharge))
		{
            Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + Singleton<CommonValue>.Instance.fixed_battery_charge_value_);
            yield return new WaitForSeconds(Singleton<CommonValue>.Instance.fixed_battery_charge_time_);
		}

		charge_coroutine_ = null;
	}
	
	/// <summary>
	/// Clears the notice and the Discharge flag, and saves the charged mode so ActiveBattery brings
	/// it back on the next load.
	/// </summary>
	public void OnChargeComplete()
	{
		//notice
		notice_text_.text = string.Empty;
		SubState(Battery_State.Battery_State_Discharge);
        MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ = false;
	}
	
	/// <summary>
	/// One timed signal: nothing while discharged, and nothing if the cost cannot be paid. The
	/// output counts as a light signal when the interval is at or below the booster minimum, which
	/// is the fully boosted interval.
	/// </summary>
	public void OnOutputSignal()
	{
		if(IsState(Battery_State.Battery_State_Discharge))
			return;

		if(!DecreaseCapacity(Singleton<CommonValue>.Instance.signal_cost_))
			return;

        MainBoard main_board = base.gameObject.GetComponentInParent<MainBoard>();

        bool light_signal = false;
        if(Singleton<CommonValue>.Instance.Signal_Interval <= Singleton<CommonValue>.Instance.Booster_Signal_Interval_Min)
            light_signal = true;

        main_board.OuputElectirc(light_signal);
	}
	
	/// <summary>
	/// Takes the cost only if it can be paid in full. Example: capacity 3 with cost 5 calls
	/// OnDischarge, returns false, and leaves the capacity at 3.
	/// </summary>
	public bool DecreaseCapacity(int value)
	{
		if(Current_Capacity < value)
		{
			OnDischarge();
			return false;
		}
		
		Current_Capacity -= value;
		return true;
	}
	
	/// <summary>
	/// True only with a loaded config, a main board, a next tier (a change_battery_key_ of 0 means
	/// none), and enough gold for change_cost_.
	/// </summary>
	public bool IsBatteryUpgrade()
	{
		if(static_init_battery_ == null || null == MonoSingleton<Board_Manager>.Instance.main_board_)
			return false;
		
		//max level
		if(static_init_battery_.change_battery_key_ == 0)
			return false;
		
		//cost
		if(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold < static_init_battery_.change_cost_)
			return false;
		
		return true;
	}
	
	public void OnClickUpgradeButton()
	{
		// The check is done again here, since gold can change between the button showing and the
		// click.
		if(IsBatteryUpgrade() == false)
			return;
		
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold -= static_init_battery_.change_cost_;
		UpgradeBattery();
	}

	/// <summary>
	/// Swaps in the next tier's config, fills capacity up to the new base if it is lower, saves the
	/// new key, and gives 15 exp. If the lookup fails it logs and returns with nothing changed, but
	/// OnClickUpgradeButton has already taken the gold.
	/// </summary>
	public void UpgradeBattery()
	{
        
		Battery_Info battery = null;
		if(MonoSingleton<Board_Manager>.Instance.GetBatteryInfo(static_init_battery_.change_battery_key_, out battery) == false)
		{
			Debug.LogError("UpgradeBattery batteryinfo null");
			return;
		}

		static_init_battery_ = battery;

		//full charge
		if(Current_Capacity < battery.battery_capacity_)
			Current_Capacity = battery.battery_capacity_;
        
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_key_ = battery.key_;
		UpdateBatteryCapacity();

		//count
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 15;
		MonoSingleton<AchievementsMgr>.Instance.UpdateMoudle(static_init_battery_.key_, 0);
	}

	/// <summary>
	/// Heating failure: sets the flag and a 100 percent extra signal cost, schedules AutoRepair
	/// after the event manager's delay, and tints the image red. The wave colour is left alone
	/// while a capacity boost owns it.
	/// </summary>
	public void OnHeating()
	{
		AddState(Battery_State.Battery_State_Heating);
		Singleton<CommonValue>.Instance.Battery_Failure_Add_Signal_Cost_Percent = 100;
		Invoke ("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(BreakdownType.Battery_Heating));

        //heating
		img_.DOColor(Color.red, 4f);
		if( ! IsState(Battery_State.Battery_State_Boosting_Capacity))
			OnChangeCapacityColor(Color.red, 4f);
	}

	/// <summary>
	/// Capacity failure: the 25 percent penalty lowers Battery_Max_Capacity, and the capacity is
	/// clamped to it. Example: base 1000 gives a new maximum of 750, so a stored 900 drops to 750.
	/// </summary>
	public void OnDropCapacity()
	{
		AddState(Battery_State.Battery_State_Drop_capacity);
		Singleton<CommonValue>.Instance.battery_failure_max_decrease_percent_ = 25;
		Current_Capacity = Mathf.Max(0, Mathf.Min(Current_Capacity, Battery_Max_Capacity));
		Invoke ("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(BreakdownType.Battery_Discharge));

		//rush_object
		if(rush_object)
		{
			// The rush overlay fades in from clear to white over one second.
			rush_object.SetActive(true);

			Image rush_image = rush_object.GetComponent<Image>();
			rush_image.color = Color.clear;
			rush_image.DOColor(Color.white, 1f);
		}
	}

	/// <summary>
	/// Delay failure: copies the main board's signal interval into
	/// battery_failure_add_electirc_factor_ and sets signal_cycle_time_ to 10. OnCompleteRepair
	/// puts these back to 0 and 5.
	/// </summary>
	public void OnDelay()
	{
		AddState(Battery_State.Battery_State_Delay);
		Singleton<CommonValue>.Instance.battery_failure_add_electirc_factor_ = MonoSingleton<Board_Manager>.Instance.main_board_.Signal_Interval;
		Singleton<CommonValue>.Instance.signal_cycle_time_ = 10f;
		Invoke("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(BreakdownType.Battery_Delay));

		//delay
		if(null != MonoSingleton<Board_Manager>.Instance.main_board_.boardimages)
			MonoSingleton<Board_Manager>.Instance.main_board_.boardimages.SetColor((int)BoardImages.BOARD_IAMGE_TYPE.None, Color.yellow, 2f);
	}

	/// <summary>
	/// Called after each real flag change. The wave colour follows a priority: capacity boost
	/// purple, then heating red, then white. Button visibility is set in order: repair in progress,
	/// then breakdown, then normal.
	/// </summary>
	public void UpdateState(Battery_State state)
	{
        if(state == Battery_State.Battery_State_Heating || state == Battery_State.Battery_State_Boosting_Capacity)
        {
            if(IsState(Battery_State.Battery_State_Boosting_Capacity))
                OnChangeCapacityColor(new Color(0.796f, 0.403f, 1f), 1f);
            else if(IsState(Battery_State.Battery_State_Heating))
                OnChangeCapacityColor(Color.red, 0.5f);
            else
                OnChangeCapacityColor(Color.white, 0.5f);
        }

		// While repairing, the effect shows and the repair, upgrade and charge buttons are all
		// blocked.
		if(IsState(Battery_State.Battery_State_Repair))
		{
			if(! repair_effect_.activeSelf)
				repair_effect_.SetActive(true);

			repair_button_.gameObject.SetActive(false);
			upgrade_button_.gameObject.SetActive(false);
			charge_button_.enabled = false;
			return;
		}
		
		// A breakdown without a repair shows the repair button and blocks upgrade and charge.
		if(IsBreakdownState())
		{
			if(!repair_button_.gameObject.activeSelf)
                repair_button_.gameObject.SetActive(true);

			upgrade_button_.gameObject.SetActive(false);
			charge_button_.enabled = false;
            return;
		}
		
		// With no repair or breakdown, the effect and repair button are hidden and charging is
		// enabled again; the upgrade button is left for FixedUpdate to set.
		repair_effect_.SetActive(false);
		
        repair_button_.gameObject.SetActive(false);

		charge_button_.enabled = true;
	}

	/// <summary>
	/// Fills breakdown_ from the current failure and opens the repair popup; nothing opens when no
	/// failure flag is set.
	/// </summary>
	public void OnClickRepairButton()
	{
        if(! SetBreakDown())
            return;

		repairer_.OpenRepairPopup(breakdown_);
	}

	/// <summary>
	/// Fills breakdown_ the same way as SetBreakDown, but registers only the complete callback and
	/// opens the time-clear popup instead.
	/// </summary>
	public void OnClickRepairTimeClearButton()
	{
		breakdown_.ResetBreakdown();
		
		long reward_gold = 0L;
		BreakdownType type = BreakdownType.None_Type;
		if(IsState(Battery_State.Battery_State_Heating))
		{
			type = BreakdownType.Battery_Heating;

			reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 1f);
			repairer_.Repair_Time = 60;
		}
		else if(IsState(Battery_State.Battery_State_Drop_capacity))
		{
			type = BreakdownType.Battery_Discharge;
			
			reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 1.2f);
			repairer_.Repair_Time = 120;
		}
		else if(IsState(Battery_State.Battery_State_Delay))
		{
			type = BreakdownType.Battery_Delay;
			
			reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 0.8f);
			repairer_.Repair_Time = 60;
		}
		
		if(type == BreakdownType.None_Type)
			return;
		
		breakdown_.SetBreakdown(type, reward_gold, reward_gold * Singleton<CommonValue>.Instance.ad_reward_increase_value_);
		repairer_.SetRepairComplete(OnCompleteRepair);

		repairer_.OpenRepairTimeClearPopup(breakdown_);
	}

	/// <summary>
	/// Called when a repair starts. It ignores the call if there is no failure or a repair is
	/// already running. It cancels the pending AutoRepair so only the repair can finish the
	/// failure.
	/// </summary>
	public void OnStartRepair()
	{
		if(! IsBreakdownState() || IsState(Battery_State.Battery_State_Repair))
			return;
		
		CancelInvoke("AutoRepair");
		AddState(Battery_State.Battery_State_Repair);
	}

	/// <summary>
	/// Timer-driven repair: closes an open popup, sets the breakdown type from the flags (heating
	/// first, then capacity, then delay), and finishes through OnCompleteRepair.
	/// </summary>
	private void AutoRepair()
	{
		if(breakdown_.opened_popup_)
			repairer_.CloseRepairPopup();

		breakdown_.ResetBreakdown();
		if(IsState(Battery_State.Battery_State_Heating))
			breakdown_.breakdown_type_ = BreakdownType.Battery_Heating;
		else if(IsState(Battery_State.Battery_State_Drop_capacity))
			breakdown_.breakdown_type_ = BreakdownType.Battery_Discharge;
		else if(IsState(Battery_State.Battery_State_Delay))
			breakdown_.breakdown_type_ = BreakdownType.Battery_Delay;

		OnCompleteRepair(true);
	}
	
	/// <summary>
	/// Clears Repair and the pending timer, then undoes only the failure named by breakdown_type_;
	/// other failure flags stay set. It adds the reward gold with a floating text, updates the
	/// repair counters and exp, and refreshes capacity, since the maximum can change.
	/// </summary>
	public void OnCompleteRepair(bool auto_repair)
	{
		CancelInvoke("AutoRepair");
		SubState(Battery_State.Battery_State_Repair);

        //recover
		switch(breakdown_.breakdown_type_)
		{
		case BreakdownType.Battery_Heating:
			{
				SubState(Battery_State.Battery_State_Heating);

				Singleton<CommonValue>.Instance.Battery_Failure_Add_Signal_Cost_Percent = 0;

				// DOComplete finishes the running red tween first, so the fade back to white is
				// not overwritten.
				img_.DOComplete(false);
				img_.DOColor(Color.white, 2f);
				if( ! IsState(Battery_State.Battery_State_Boosting_Capacity))
					OnChangeCapacityColor(Color.white, 4f);

			}
			break;
		case BreakdownType.Battery_Discharge:
			{
				SubState(Battery_State.Battery_State_Drop_capacity);
				Singleton<CommonValue>.Instance.battery_failure_max_decrease_percent_ = 0;

				if(rush_object)
					rush_object.SetActive(false);
			}
			break;
		case BreakdownType.Battery_Delay:
			{
				SubState(Battery_State.Battery_State_Delay);
				Singleton<CommonValue>.Instance.battery_failure_add_electirc_factor_ = 0f;
				Singleton<CommonValue>.Instance.signal_cycle_time_ = 5f;
				if(null != MonoSingleton<Board_Manager>.Instance.main_board_.boardimages)
					MonoSingleton<Board_Manager>.Instance.main_board_.boardimages.SetColor((int)BoardImages.BOARD_IAMGE_TYPE.None, Color.white, 2f);
				break;
			}
		}

        //reward
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold += breakdown_.reward_repair_gold_;
		// The floating gold text starts at the repair button's position under the game modules
		// object, and is shown only for a reward above 0.
		if(breakdown_.reward_repair_gold_ > 0)
		{
			GameObject move_text_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_MoveText);
			if(move_text_obj)
			{
				Vector3 move_pos = repair_button_.transform.localPosition;
				move_text_obj.transform.SetParent(MonoSingleton<Board_Manager>.Instance.main_board_.game_modules_.transform);
				move_text_obj.transform.localPosition = move_pos;
				MoveText move_text = move_text_obj.GetComponent<MoveText>();
				if(move_text)
				{
					string gold_format = Welrevan.ConvertGold(breakdown_.reward_repair_gold_);
					move_text.ActiveText(gold_format, MoveTextDirection.Move_Text_Up, 0.5f, Color.yellow, MoveTextEffectType.Coin);
				}
			}
		}

		//count
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_++;
		MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.BreakDown, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_);
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 2;

		// Reports the repaired type to the event manager before breakdown_ is reset, because the
		// reset may clear it.
		MonoSingleton<Event_Manager>.Instance.UpdateAddErrorChance(breakdown_.breakdown_type_, false);
		breakdown_.ResetBreakdown();
		UpdateBatteryCapacity();
		repair_button_.gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts a boost unless discharged: records the start time in milliseconds for BatteryBoost,
	/// replaces any earlier effect with one at the last press position, and replaces the looped
	/// boost sound.
	/// </summary>
	public void BatteryBoostOn()
	{
		if(IsState(Battery_State.Battery_State_Discharge))
			return;

        Singleton<CommonValue>.Instance.electric_boost_state = true;
        Singleton<CommonValue>.Instance.start_boost_time_ = System.Environment.TickCount;
        Singleton<CommonValue>.Instance.UpdateDischargeValue();
        
        if(effect_booster_key_ > 0)
        {
            MonoSingleton<Object_Manager>.Instance.DeleteObject(effect_booster_key_, false);
            effect_booster_key_ = 0;
        }
        GameObject booster_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_Effect_Boost);
        if(booster_obj)
        {
            booster_obj.transform.SetParent(transform);
            booster_obj.transform.localScale = Vector3.one;
            // The last press is in screen coordinates; it is turned into world space, then the
            // local z is set to -1 so the effect draws in front of the battery.
            Vector3 booster_pos = Camera.main.ScreenToWorldPoint(new Vector3(boosterbtn_.last_position_.x, boosterbtn_.last_position_.y));
            booster_obj.transform.position = booster_pos;
            booster_pos = booster_obj.transform.localPosition;
            booster_pos.z = -1.0f;
            booster_obj.transform.localPosition = booster_pos;

            Phone_Object phone_object = booster_obj.transform.GetComponent<Phone_Object>();
            if(phone_object)
            {
                effect_booster_key_ = phone_object.key_;
                phone_object.ActiveObject();
            }
            else
            {   
                // A created object with no Phone_Object cannot be tracked by key, so it is
                // destroyed here.
                DestroyObject (booster_obj);
                booster_obj = null;
            }
        }

        if(booster_sound_key > 0)
        {
            MonoSingleton<SoundManager>.Instance.StopSound(booster_sound_key);
            booster_sound_key = -1;
        }

        booster_sound_key = MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.battery_booster_on, true, 0.2f);
	}

	/// <summary>
	/// Moves the signal interval from the booster maximum toward the minimum over max_boost_time_.
	/// Example: with max_boost_time_ 4 after 2 seconds, factor 0.5 puts the interval halfway; after
	/// 4 seconds it stays at the minimum.
	/// </summary>
	public void BatteryBoost()
	{
        if(!Singleton<CommonValue>.Instance.electric_boost_state || IsState(Battery_State.Battery_State_Discharge))
			return;

        float boost_seconds = (System.Environment.TickCount - Singleton<CommonValue>.Instance.start_boost_time_) / 1000.0f;
        float factor = Mathf.Min(boost_seconds / Singleton<CommonValue>.Instance.max_boost_time_, 1f);
        Singleton<CommonValue>.Instance.Signal_Interval = Mathf.Lerp(Singleton<CommonValue>.Instance.Booster_Signal_Interval_Max, 
                                                   Singleton<CommonValue>.Instance.Booster_Signal_Interval_Min, factor);
    }

    /// <summary>
    /// Ends a boost. A boost of 10 seconds or more counts for the achievement and gives 2 exp per
    /// full 10 seconds, so 25 seconds gives 4. It removes the effect and sound, and puts the signal
    /// interval back to the main board's value.
    /// </summary>
    public void BatteryBoostOff()
    {
        float boost_seconds = (System.Environment.TickCount - Singleton<CommonValue>.Instance.start_boost_time_) / 1000.0f;
        if(boost_seconds >= 10.0f && Singleton<CommonValue>.Instance.electric_boost_state)
        {
            MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_signal_++;
            MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.Booster_Battery, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_signal_);
            MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 2 * (int)(boost_seconds/10f);
        }

        if(effect_booster_key_ > 0)
        {
            MonoSingleton<Object_Manager>.Instance.DeleteObject(effect_booster_key_, false);
            effect_booster_key_ = 0;
        }

        if(booster_sound_key > 0)
        {
            MonoSingleton<SoundManager>.Instance.StopSound(booster_sound_key);
            booster_sound_key = -1;
        }

        Singleton<CommonValue>.Instance.start_boost_time_ = 0;
        Singleton<CommonValue>.Instance.electric_boost_state = false;
        Singleton<CommonValue>.Instance.Signal_Interval = MonoSingleton<Board_Manager>.Instance.main_board_.Signal_Interval;
        Singleton<CommonValue>.Instance.UpdateDischargeValue();
    }
	
	/// <summary>
	/// A tap while discharged adds the main board's finger charge, capped at the maximum. Taps less
	/// than 0.05s apart are ignored. Each accepted tap also brings the next weak output 0.04s
	/// closer.
	/// </summary>
	public void OnClickHandCharge()
	{
		if(! IsState(Battery_State.Battery_State_Discharge))
			return;
		
		if(last_handcharge_time_ > Time.time)
			return;
        
		last_handcharge_time_ = Time.time + 0.05f;
		Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + MonoSingleton<Board_Manager>.Instance.main_board_.Finger_Battery_Charge);
		
		last_signal_discharge_output_time_ -= 0.04f;

        //sound, effect
        MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.battery_touch, false, 0.2f);

        // The small effect is attached for 0.5s and moved to the last press point the same way as
        // the boost effect; the method stops quietly if it cannot be made or found.
        int effect_key = MonoSingleton<Object_Manager>.Instance.AttachEffect(Phone_Object_Type.Object_Effect_Boost_Small, gameObject, 0.5f, false);
        if(effect_key <= 0)
            return;

        Phone_Object phone_object = MonoSingleton<Object_Manager>.Instance.FindObject(effect_key);
        if(null == phone_object)
            return;

        Vector3 effect_pos = Camera.main.ScreenToWorldPoint(new Vector3(boosterbtn_.last_position_.x, boosterbtn_.last_position_.y));
        phone_object.transform.position = effect_pos;
        effect_pos = phone_object.transform.localPosition;
        effect_pos.z = -1f;
        phone_object.transform.localPosition = effect_pos;
	}



    /// <summary>
    /// Opens the charge popup. With enough gems the second button pays in gems and shows the
    /// formatted cost; otherwise it offers an ad. Either choice comes back to RecvOnClickCharge.
    /// </summary>
    public void OnClickChargeButton()
	{
		//message
		string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("battery_charge_title");		
		string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("battery_charge_message");
        string ad_message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_message_03");
		
		//button type
		Popup_Button_Type button_type = Popup_Button_Type.Button_Two_Ad;
		if(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.battery_charge_point_cost_)
		{
			Singleton<CommonValue>.Instance.ClearString();
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("point_message_03"), Singleton<CommonValue>.Instance.battery_charge_point_cost_);
            ad_message = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			button_type = Popup_Button_Type.Button_Two_Point;
		}

		MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = RecvOnClickCharge;
        MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, message, button_type, "button_charge", "popup_close", ad_message);
	}

	/// <summary>
	/// The gem count is checked again at answer time. Gems are spent and the reward is given at
	/// once through AD_VideoResult; otherwise an ad is requested with this object as the result
	/// receiver.
	/// </summary>
	public void RecvOnClickCharge(bool ok)
	{
		if(!ok)
			return;
		
		if(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.battery_charge_point_cost_)
		{
			MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem -= Singleton<CommonValue>.Instance.battery_charge_point_cost_;
			AD_VideoResult(RewardedVideoCloseType.complete);
			return;
		}

		if(!MonoSingleton<AdMobManager>.Instance.ShowADVideo(AD_Video_Type.Battery_Charge, this))
			return;
	}

	/// <summary>
	/// A completed video, or a gem payment, gives the charge after 0.5s; load failure, forced close
	/// and a pending request each clear the popup callback and show a one-button notice.
	/// </summary>
	public void AD_VideoResult(RewardedVideoCloseType type)
	{
		if(type == RewardedVideoCloseType.complete)
		{
			Invoke("BatteryChagePromotionView", 0.5f);
		}
		else if(type == RewardedVideoCloseType.load_fail)
		{
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_title");
			string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_error_notice");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, message, Popup_Button_Type.Button_One, "popup_ok", string.Empty, string.Empty);
		}
		else if(type == RewardedVideoCloseType.close)
		{
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_force_close");
			string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("popup_ad_force_close_msg");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, message, Popup_Button_Type.Button_One, "popup_ok", string.Empty, string.Empty);
		}
		else if(type == RewardedVideoCloseType.requesting)
		{
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_video_request_title");
			string message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("ad_video_request_msg");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(title, message, Popup_Button_Type.Button_One, "popup_ok", string.Empty, string.Empty);
		}
	}
	
	/// <summary>
	/// Paid recharge: adds a percent of the effective maximum over several frames, for example 30
	/// percent of 2000 gives 600. It replaces the old effects with up to five new ones, then gives
	/// the achievement, 3 exp and a sound.
	/// </summary>
	public void BatteryChagePromotionView()
	{
		int add_charge_value = (int)((float)Battery_Max_Capacity * Singleton<CommonValue>.Instance.battery_ads_view_charge_percent_ * 0.01f);
		StartCoroutine(AD_Reward_BatteryCharge(add_charge_value));

		//remove effect
        for(int i = 0; i < promotion_view_effects.Length; ++i)
		{
			if(0 >= promotion_view_effects[i])
				continue;

			MonoSingleton<Object_Manager>.Instance.DeleteObject(promotion_view_effects[i], false);
			promotion_view_effects[i] = 0;
		}

		int effect_key = 0;
		for(int i = 0; i < 5; i++)
		{
			effect_key = MonoSingleton<Object_Manager>.Instance.AttachEffect(Phone_Object_Type.Object_Effect_Charge_S, gameObject, -1f, false);
			// A failed effect key ends the method here, so the achievement, exp and sound below
			// are skipped; the charge coroutine is already running.
			if(effect_key <= 0)
				return;
			
			Phone_Object phone_object = MonoSingleton<Object_Manager>.Instance.FindObject(effect_key);
			if(null == phone_object)
				continue;

			// Effects are placed at random points at least 200 units inside the image rect.
			float x_pos = Random.Range(img_.rectTransform.rect.min.x + 200, img_.rectTransform.rect.max.x - 200);
			float y_pos = Random.Range(img_.rectTransform.rect.min.y + 200, img_.rectTransform.rect.max.y - 200);
			Vector3 effect_pos = new Vector3(x_pos, y_pos);
			phone_object.transform.localPosition = effect_pos;

			promotion_view_effects[i] = effect_key;
		}

		MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.Battery_Change);
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 3;

		MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.battery_fastcharge, false, 0.2f);
	}
	
	/// <summary>
	/// Adds the charge in steps of about one percent per frame, at least 1. Example: 250 uses steps
	/// of 2 and finishes in 125 frames; 50 uses steps of 1. It stops early at full, then removes
	/// the effects and clears Discharge.
	/// </summary>
	IEnumerator AD_Reward_BatteryCharge(int add)
	{
		int tick_vlaue = Mathf.Max(add / 100, 1);
		while(add > 0)
		{
			if(add > tick_vlaue)
			{
				add -= tick_vlaue;
				Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + tick_vlaue);
			}
			else
			{
				Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + add);
				add = 0;
			}

			// Once the maximum is reached, the rest of the amount is dropped.
			if(Current_Capacity == Battery_Max_Capacity)
				add = 0;

			yield return null;
		}

		//remove effect
		for(int i = 0; i < promotion_view_effects.Length; ++i)
		{
			if(0 >= promotion_view_effects[i])
				continue;
			
			MonoSingleton<Object_Manager>.Instance.DeleteObject(promotion_view_effects[i], false);
			promotion_view_effects[i] = 0;
		}

		OnChargeComplete();
	}

	/// <summary>
	/// Tweens every Image under wave_panel_ to the colour, skipping the main board battery's own
	/// wave panel object; GetComponentsInChildren also returns the panel itself.
	/// </summary>
	public void OnChangeCapacityColor(Color color, float duration)
	{
		Image[] image = wave_panel_.transform.GetComponentsInChildren<Image>();
		if(image == null)
			return;

		foreach(Image img in image)
		{
            if(img.gameObject == MonoSingleton<Board_Manager>.Instance.main_board_.battery_.wave_panel_)
                continue;

			img.DOColor(color, duration);
		}
	}

	public void OpenBatteryInfo()
	{
		MonoSingleton<UI_Manager>.Instance.popup_battery_.OpenPopup(static_init_battery_.key_);
	}

    /// <summary>
    /// Builds breakdown_ from the failure flags (heating first, then capacity, then delay). Each
    /// type has its own reward factor of 1, 1.2 or 0.8 and a repair time of 60 or 120, and the ad
    /// reward is the gold times ad_reward_increase_value_. It returns false when no failure is set.
    /// </summary>
    private bool SetBreakDown()
    {
        breakdown_.ResetBreakdown();
        
        long reward_gold = 0L;
        BreakdownType type = BreakdownType.None_Type;
        
        if(IsState(Battery_State.Battery_State_Heating))
        {
            type = BreakdownType.Battery_Heating;
            reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 1f);
            repairer_.Repair_Time = 60;
        }
        else if(IsState(Battery_State.Battery_State_Drop_capacity))
        {
            type = BreakdownType.Battery_Discharge;
            reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 1.2f);
            repairer_.Repair_Time = 120;
        }
        else if(IsState(Battery_State.Battery_State_Delay))
        {
            type = BreakdownType.Battery_Delay;
            reward_gold = MonoSingleton<Board_Manager>.Instance.GetBatteryRepairReward(static_init_battery_.key_, 0.8f);
            repairer_.Repair_Time = 60;
        }
        
        if(type == BreakdownType.None_Type)
            return false;
        
        breakdown_.SetBreakdown(type, reward_gold, reward_gold * Singleton<CommonValue>.Instance.ad_reward_increase_value_);
        // Both callbacks are registered, so starting and finishing the repair lead to
        // OnStartRepair and OnCompleteRepair.
        repairer_.SetRepairComplete(OnCompleteRepair);
		repairer_.SetRepairStart(OnStartRepair);

        return true;
    }

    //AutoPlay
    public void AutoPlay()
    {
        // Automated turn: it does at most one action, in priority order: repair a breakdown, buy
        // an upgrade, or hand charge while discharged. It does nothing while inactive or while a
        // repair is running.
        if(! gameObject.activeSelf)
            return;

        if(IsState(Battery_State.Battery_State_Repair))
            return;

        if(IsBreakdownState())
        {
            if( ! SetBreakDown())
                return;

            repairer_.AutoGameRepair(breakdown_);
            return;        
        }

        if(IsBatteryUpgrade())
        {
            OnClickUpgradeButton();
            return;
        }

        if(IsState(Battery_State.Battery_State_Discharge))
        {
            // This is the same throttled tap as OnClickHandCharge, without the visual effect.
            if(last_handcharge_time_ > Time.time)
                return;
            
            last_handcharge_time_ = Time.time + 0.05f;
            Current_Capacity = Mathf.Min(Battery_Max_Capacity, Current_Capacity + MonoSingleton<Board_Manager>.Instance.main_board_.Finger_Battery_Charge);
            last_signal_discharge_output_time_ -= 0.04f;
            
            //sound, effect
            MonoSingleton<SoundManager>.Instance.PlaySound(AudioType.battery_touch, false, 0.2f);
        }
    }
}
