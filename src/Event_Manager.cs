/*
 * Runs random device breakdowns, ad boosters, hourly happy hours and bonus-switch buffs for the
 * main board as one Unity MonoSingleton. Start loads the event and buff tables from Resources and
 * seeds the breakdown weights. StartCheckEvent then runs three coroutines: one rolls for a
 * breakdown on a timer, one counts down to showing the bonus switch, and one checks the clock
 * every minute for happy hours. A breakdown that is applied raises the extra weights in
 * event_add_map_ that later rolls read. Ad boosters and happy hours are stored as bit flags in two
 * ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Event_Manager : MonoSingleton<Event_Manager>
{
	/// <summary>
	/// Base weight for each breakdown type, out of the 10000-wide roll in IsPhoneFailureEvent.
	/// Start seeds it and SetEventData can overwrite it, but only for keys already present.
	/// </summary>
	private Dictionary<BreakdownType, int> event_fixed_map_ = new Dictionary<BreakdownType, int>();

	/// <summary>
	/// Extra weight per breakdown type, added on top of event_fixed_map_. It starts at 0 and
	/// changes only through ErrorEventAddChance, which never lets it go below 0.
	/// </summary>
	private Dictionary<BreakdownType, int> event_add_map_ = new Dictionary<BreakdownType, int>();

	private Dictionary<int, Event_Data> event_data_map_ = new Dictionary<int, Event_Data>();

	private Dictionary<int, Buff_Data> buff_data_map_ = new Dictionary<int, Buff_Data>();

	private Dictionary<int, Happy_Hour_Event> happyhour_map_ = new Dictionary<int, Happy_Hour_Event>();

	/// <summary>
	/// Active bonus-switch buff values by type. A new value of the same type replaces the old one,
	/// and step 0 clears the map.
	/// </summary>
	private Dictionary<Buff_Type, int> bonus_switch_buff_map_ = new Dictionary<Buff_Type, int>();

	/// <summary>
	/// Bit mask of active AD_BOOSTER_EVENT flags, one bit per booster.
	/// </summary>
	private int ad_booster_value_;

	/// <summary>
	/// Bit mask of active Happy_Hour_Event flags. Welrevan reads and changes it.
	/// </summary>
	private int happy_hour_value_;

	public void AddAdState(AD_BOOSTER_EVENT state ,bool save_boost_cooltime)
	{
		// If the bit is already set, the call does nothing, so the cooldown is not saved again and
		// the boost is not applied twice.
		if (IsAdEvent(state))
		{
			return;
		}
		ad_booster_value_ |= (int)state;
		DateTime realTime = MonoSingleton<Time_Manager>.Instance.GetRealTime();
		if (save_boost_cooltime)
		{
			// The saved boost time is the current real time plus the cooldown. For example, a
			// battery boost started at 10:00 is stored as 11:00. A type with no cooldown is stored
			// as the current time.
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.SetBoostTime(state, realTime.AddSeconds(GetBoostCoolTime(state)));
		}
		ApplyAdEvent(state);
	}

	public void SubAdState(AD_BOOSTER_EVENT state)
	{
		// The bit is cleared before DisableAdEvent runs, because DisableAdEvent only acts once the
		// bit is off.
		if (!IsAdEvent(state))
		{
			return;
		}
		ad_booster_value_ &= ~(int)state;
		DisableAdEvent(state);
	}

	public bool IsAdEvent(AD_BOOSTER_EVENT state)
	{
		// Reads the mask through the singleton Instance rather than through this, so the answer
		// reflects the shared instance.
		return (MonoSingleton<Event_Manager>.Instance.ad_booster_value_ & (int)state) != 0;
	}

	public double GetBoostCoolTime(AD_BOOSTER_EVENT type)
	{
		// Cooldowns in seconds: battery 1 h, elec 1.5 h, gold 2 h. Any other value gives 0.
		switch (type)
		{
		case AD_BOOSTER_EVENT.Ad_Booster_Battery:
			return 3600.0;
		case AD_BOOSTER_EVENT.Ad_Booster_Elec:
			return 5400.0;
		case AD_BOOSTER_EVENT.Ad_Booster_Gold:
			return 7200.0;
		default:
			return 0.0;
		}
	}

	public float GetBoostApplicationTime(AD_BOOSTER_EVENT type)
	{
		// Per-booster duration value. It falls as the cooldown rises, and any other value gives 0.
		switch (type)
		{
		case AD_BOOSTER_EVENT.Ad_Booster_Battery:
			return 240.0f;
		case AD_BOOSTER_EVENT.Ad_Booster_Elec:
			return 180.0f;
		case AD_BOOSTER_EVENT.Ad_Booster_Gold:
			return 120.0f;
		default:
			return 0.0f;
		}
	}

	public bool IsHappyHour(Happy_Hour_Event state)
	{
		return Welrevan.IsState(happy_hour_value_, (int)state);
	}

	private void LoadEventData()
	{
		// If EventData is missing, the method returns before BuffData is loaded, so both tables
		// end up empty.
		TextAsset textAsset = Resources.Load("Data/EventData") as TextAsset;
		if (null == textAsset)
		{
			return;
		}
		Event_Datas event_Datas = JsonUtility.FromJson<Event_Datas>(textAsset.text);
		if (event_Datas == null || event_Datas.event_infos_ == null)
		{
			Debug.LogError("LoadEventData load error");
			return;
		}
		// Dictionary.Add throws on a duplicate key_. A repeated key in the JSON, or running this
		// method a second time, stops the load partway through.
		for (int i = 0; i < event_Datas.event_infos_.Length; i++)
		{
			event_data_map_.Add(event_Datas.event_infos_[i].key_, event_Datas.event_infos_[i]);
		}
		textAsset = (Resources.Load("Data/BuffData") as TextAsset);
		if (null == textAsset)
		{
			return;
		}
		Buff_Datas buff_Datas = JsonUtility.FromJson<Buff_Datas>(textAsset.text);
		if (buff_Datas == null || buff_Datas.buffs_ == null)
		{
			Debug.LogError("LoadEventData load error");
			return;
		}
		for (int j = 0; j < buff_Datas.buffs_.Length; j++)
		{
			buff_data_map_.Add(buff_Datas.buffs_[j].key_, buff_Datas.buffs_[j]);
		}
	}

	public void SetEventData(int generation)
	{
		// Copies one generation's weight from each "board" entry into the base weights. sub_type_
		// is cast to BreakdownType and skipped unless Start already seeded that key. This must
		// therefore run after Start, or nothing changes.
		Dictionary<int, Event_Data>.Enumerator enumerator = event_data_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			if (!(enumerator.Current.Value.type_ == "board"))
			{
				continue;
			}
			BreakdownType key = (BreakdownType)enumerator.Current.Value.sub_type_;
			if (!event_fixed_map_.ContainsKey(key))
			{
				continue;
			}
			// Generation 3 copies gne_3_. Any generation outside 1 to 5 leaves that weight
			// unchanged.
			switch (generation)
			{
			case 1:
				event_fixed_map_[key] = enumerator.Current.Value.gne_1_;
				break;
			case 2:
				event_fixed_map_[key] = enumerator.Current.Value.gne_2_;
				break;
			case 3:
				event_fixed_map_[key] = enumerator.Current.Value.gne_3_;
				break;
			case 4:
				event_fixed_map_[key] = enumerator.Current.Value.gne_4_;
				break;
			case 5:
				event_fixed_map_[key] = enumerator.Current.Value.gne_5_;
				break;
			}
		}
	}

	private void Start()
	{
		LoadEventData();
		// The base weights add up to 2000. With no extra weight or buff, a roll of 0 to 2000 picks
		// a breakdown, which is about 20% of the 10000 range.
		event_fixed_map_.Add(BreakdownType.Module_Failure, 500);
		event_fixed_map_.Add(BreakdownType.Module_Heating, 100);
		event_fixed_map_.Add(BreakdownType.Module_Delay, 200);
		event_fixed_map_.Add(BreakdownType.Battery_Heating, 200);
		event_fixed_map_.Add(BreakdownType.Battery_Discharge, 100);
		event_fixed_map_.Add(BreakdownType.Battery_Delay, 100);
		event_fixed_map_.Add(BreakdownType.Board_Flooding, 300);
		event_fixed_map_.Add(BreakdownType.Board_Screen_Breakage, 500);
		event_add_map_.Add(BreakdownType.Module_Failure, 0);
		event_add_map_.Add(BreakdownType.Module_Heating, 0);
		event_add_map_.Add(BreakdownType.Module_Delay, 0);
		event_add_map_.Add(BreakdownType.Battery_Heating, 0);
		event_add_map_.Add(BreakdownType.Battery_Discharge, 0);
		event_add_map_.Add(BreakdownType.Battery_Delay, 0);
		event_add_map_.Add(BreakdownType.Board_Flooding, 0);
		event_add_map_.Add(BreakdownType.Board_Screen_Breakage, 0);
		// The happy-hour keys are clock hours (0 to 23), matched against DateTime.Hour. Each one
		// covers that whole hour, so 12 covers 12:00 to 12:59.
		bonus_switch_buff_map_.Clear();
		happyhour_map_.Add(8, Happy_Hour_Event.Hour_8);
		happyhour_map_.Add(12, Happy_Hour_Event.Hour_12);
		happyhour_map_.Add(19, Happy_Hour_Event.Hour_19);
	}

	public BreakdownType IsPhoneFailureEvent()
	{
		// Picks a breakdown by walking the weights cumulatively, in the order the dictionary
		// enumerates them. The roll runs from 0 to 9999, and the first entry whose running sum
		// reaches it wins. For example, with the seed weights and a roll of 650, the sums are 500,
		// 600 and 800, so the answer is the third entry. A roll above the final sum gives
		// None_Type.
		int roll = UnityEngine.Random.Range(0, 10000);
		int weight_sum = 0;
		int add_weight = 0;
		Dictionary<BreakdownType, int>.Enumerator enumerator = event_fixed_map_.GetEnumerator();
		int bonusSwitchBuffValue = GetBonusSwitchBuffValue(Buff_Type.break_down);
		while (enumerator.MoveNext())
		{
			weight_sum += enumerator.Current.Value;
			add_weight = 0;
			if (event_add_map_.TryGetValue(enumerator.Current.Key, out add_weight))
			{
				weight_sum += add_weight;
			}
			// Once the running sum is positive, the break_down buff is added at every entry, so it
			// builds up. A buff of 100 adds 800 across the eight seeded types.
			if (weight_sum > 0)
			{
				weight_sum += bonusSwitchBuffValue;
			}
			if (weight_sum >= roll)
			{
				return enumerator.Current.Key;
			}
		}
		return BreakdownType.None_Type;
	}

	public void StartCheckEvent()
	{
		// Coroutines started by string name can be stopped by the same name. Stopping them first
		// means repeated calls restart them rather than stacking duplicates.
		MonoSingleton<Event_Manager>.Instance.StopCoroutine("CheckEvent");
		MonoSingleton<Event_Manager>.Instance.StopCoroutine("UpdateBonusSwitch");
		MonoSingleton<Event_Manager>.Instance.StopCoroutine("UpdateHappyHour");
		MonoSingleton<Event_Manager>.Instance.StartCoroutine("CheckEvent");
		MonoSingleton<Event_Manager>.Instance.StartCoroutine("UpdateBonusSwitch");
		MonoSingleton<Event_Manager>.Instance.StartCoroutine("UpdateHappyHour");
	}

	private IEnumerator UpdateBonusSwitch()
	{
		// The countdown reads the configured time once and resets to it after each appearance. It
		// ticks only while the switch is hidden, so time spent visible pauses the count without
		// resetting it.
		float bonus_switch_time = Singleton<CommonValue>.Instance.bonus_switch_time_;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (ad_booster_value_ != 0)
			{
				// While any ad booster is active, local save data is written every second.
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.SaveData();
			}
			if (!MonoSingleton<Board_Manager>.Instance.main_board_.bonus_switch_.Appear_State)
			{
				bonus_switch_time -= 1f;
				if (!(bonus_switch_time > 0f))
				{
					MonoSingleton<Board_Manager>.Instance.main_board_.bonus_switch_.Appear();
					bonus_switch_time = Singleton<CommonValue>.Instance.bonus_switch_time_;
				}
			}
		}
	}

	private IEnumerator CheckEvent()
	{
		while (true)
		{
			// The interval is read again on every pass, so a change to failure_event_check_time_
			// takes effect after the current wait.
			yield return new WaitForSeconds(Singleton<CommonValue>.Instance.failure_event_check_time_);
			UpdateBreakDown();
		}
	}

	private IEnumerator UpdateHappyHour()
	{
		while (true)
		{
			DateTime dt = MonoSingleton<Time_Manager>.Instance.GetRealTime();
			// Outside a happy-hour hour, any active flags are cleared and the coroutine waits a
			// minute. Because it only checks once a minute, a start or end can show up to about a
			// minute late.
			if (!happyhour_map_.ContainsKey(dt.Hour))
			{
				if (happy_hour_value_ != 0)
				{
					EndHappyHour();
				}
				yield return new WaitForSeconds(60f);
				continue;
			}
			Happy_Hour_Event current_happyhour_type = happyhour_map_[dt.Hour];
			// The notice is shown and the flag set only on the first check within the hour. Later
			// checks in the same hour only refresh the HUD alarm.
			if (!IsHappyHour(current_happyhour_type))
			{
				ShowHappyHourNotice(current_happyhour_type);
				happy_hour_value_ = Welrevan.AddState(happy_hour_value_, (int)current_happyhour_type);
				yield return new WaitForSeconds(3f);
			}
			if (happy_hour_value_ == 0)
			{
				MonoSingleton<Board_Manager>.Instance.main_board_.ui_hud_.ShowEventAlarm = false;
			}
			else
			{
				MonoSingleton<Board_Manager>.Instance.main_board_.ui_hud_.ShowEventAlarm = true;
			}
			yield return new WaitForSeconds(60f);
		}
	}

	public void ShowHappyHourNotice(Happy_Hour_Event type)
	{
		switch (type)
		{
		case Happy_Hour_Event.Hour_8:
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("happy_hour_08_start"), 3f, Vector3.zero);
			break;
		case Happy_Hour_Event.Hour_12:
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("happy_hour_12_start"), 3f, Vector3.zero);
			break;
		case Happy_Hour_Event.Hour_19:
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("happy_hour_20_start"), 3f, Vector3.zero);
			break;
		}
	}

	public void EndHappyHour()
	{
		// Clears all three hour flags. The end popup appears only if at least one flag was set,
		// but the HUD alarm is turned off every time.
		bool ended = false;
		if (IsHappyHour(Happy_Hour_Event.Hour_8))
		{
			happy_hour_value_ = Welrevan.SubState(happy_hour_value_, (int)Happy_Hour_Event.Hour_8);
			ended = true;
		}
		if (IsHappyHour(Happy_Hour_Event.Hour_12))
		{
			happy_hour_value_ = Welrevan.SubState(happy_hour_value_, (int)Happy_Hour_Event.Hour_12);
			ended = true;
		}
		if (IsHappyHour(Happy_Hour_Event.Hour_19))
		{
			happy_hour_value_ = Welrevan.SubState(happy_hour_value_, (int)Happy_Hour_Event.Hour_19);
			ended = true;
		}
		if (ended)
		{
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("happy_hour_end"), 3f, Vector3.zero);
		}
		MonoSingleton<Board_Manager>.Instance.main_board_.ui_hud_.ShowEventAlarm = false;
	}

	public void UpdateBreakDown()
	{
		// The roll happens before the game-state check, so a roll outside InGame_Game is simply
		// thrown away.
		BreakdownType breakdownType = IsPhoneFailureEvent();
		if (breakdownType == BreakdownType.None_Type)
		{
			return;
		}
		if (MonoSingleton<GameState>.Instance.CurrentState != Game_State.InGame_Game)
		{
			return;
		}
		// The breakdown bit of help_view_ marks the tip as shown, so the tip is queued only once.
		if (!Welrevan.IsState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.breakdown))
		{
			string tip_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_title_04");
			string tip_text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_text_04");
			MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData(tip_title, tip_text, HelpViewType.breakdown);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.breakdown);
		}
		switch (breakdownType)
		{
		case BreakdownType.Battery_Heating:
		case BreakdownType.Battery_Discharge:
		case BreakdownType.Battery_Delay:
			OnBatteryErrorEvent(breakdownType);
			break;
		case BreakdownType.Board_Flooding:
		case BreakdownType.Board_Screen_Breakage:
			OnBoardErrorEvent(breakdownType);
			break;
		case BreakdownType.Module_Failure:
		case BreakdownType.Module_Heating:
		case BreakdownType.Module_Delay:
			OnModuleErrorEvent(breakdownType);
			break;
		}
	}

	private void OnModuleErrorEvent(BreakdownType module_error)
	{
		// Collects only modules that have a nonzero active_module_slot_, have a component on the
		// board, and are currently normal. Modules that are already broken are never chosen.
		List<int> normal_module_keys = new List<int>();
		Module module = null;
		Dictionary<string, Save_Module_Data>.Enumerator enumerator = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			if (enumerator.Current.Value.active_module_slot_ != 0)
			{
				if (!MonoSingleton<Board_Manager>.Instance.main_board_.GetModuleComponent(enumerator.Current.Value.module_key_, out module))
				{
					continue;
				}
				if (module.IsNormal())
				{
					normal_module_keys.Add(enumerator.Current.Value.module_key_);
				}
			}
		}
		// With no normal module, nothing breaks and no weights change.
		if (normal_module_keys.Count == 0)
		{
			return;
		}
		int index = UnityEngine.Random.Range(0, normal_module_keys.Count);
		int key = normal_module_keys[index];
		// The module is looked up again by the chosen key, because the out variable holds
		// whichever module the loop checked last.
		if (!MonoSingleton<Board_Manager>.Instance.main_board_.GetModuleComponent(key, out module))
		{
			return;
		}
		if (null == module)
		{
			return;
		}
		switch (module_error)
		{
		case BreakdownType.Module_Delay:
			MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_delay, false, 0.2f);
			break;
		case BreakdownType.Module_Failure:
			MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_down, false, 0.2f);
			break;
		case BreakdownType.Module_Heating:
			MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_orverheat, false, 0.2f);
			break;
		}
		module.SetBreakdownType(module_error);
		UpdateAddErrorChance(module_error, true);
	}

	private void OnBatteryErrorEvent(BreakdownType error)
	{
		// A battery that is already broken or under repair takes no new breakdown, and the related
		// weights stay as they are.
		if (!MonoSingleton<Board_Manager>.Instance.main_board_.battery_.IsBreakdownState())
		{
			if (!MonoSingleton<Board_Manager>.Instance.main_board_.battery_.IsState(Battery_State.Battery_State_Repair))
			{
				switch (error)
				{
				case BreakdownType.Battery_Discharge:
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.OnDropCapacity();
					MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_rust, false, 0.2f);
					break;
				case BreakdownType.Battery_Heating:
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.OnHeating();
					MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_batteryheat, false, 0.2f);
					break;
				case BreakdownType.Battery_Delay:
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.OnDelay();
					MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_delay, false, 0.2f);
					break;
				}
				UpdateAddErrorChance(error, true);
			}
		}
	}

	private void OnBoardErrorEvent(BreakdownType error)
	{
		// The same rule applies to the board: a board that is already broken or under repair is
		// left alone.
		if (!MonoSingleton<Board_Manager>.Instance.main_board_.IsBreakdown())
		{
			if (!MonoSingleton<Board_Manager>.Instance.main_board_.IsRepair())
			{
				switch (error)
				{
				case BreakdownType.Board_Flooding:
					MonoSingleton<Board_Manager>.Instance.main_board_.OnFlooding();
					MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_water, false, 0.2f);
					break;
				case BreakdownType.Board_Screen_Breakage:
					MonoSingleton<Board_Manager>.Instance.main_board_.OnScreenBreakage();
					MonoSingleton<SoundManager>.instance.PlaySound(AudioType.break_glass, false, 0.2f);
					break;
				}
				UpdateAddErrorChance(error, true);
			}
		}
	}

	private void ApplyAdEvent(AD_BOOSTER_EVENT ad_event)
	{
		// The bit must already be set, as AddAdState does before calling this. The gold booster
		// has no immediate effect here.
		if (!IsAdEvent(ad_event))
		{
			return;
		}
		switch (ad_event)
		{
		case AD_BOOSTER_EVENT.Ad_Booster_Battery:
		{
			MonoSingleton<Board_Manager>.Instance.main_board_.battery_.AddState(Battery_State.Battery_State_Boosting_Capacity);
			// The boost is a fraction of the initial max capacity, and capacity is capped at the
			// initial max plus that boost. For example, with a max of 1000 and a factor of 0.5 the
			// boost is 500. A current 800 becomes 1300, while a current 1200 becomes 1700 and is
			// then cut to 1500.
			int boost_capacity = (int)(MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Battery_Init_Max_Capacity * Singleton<CommonValue>.Instance.ad_booster_battery_add_capacity_);
			MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity += boost_capacity;
			MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity = Mathf.Min(MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity, MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Battery_Init_Max_Capacity + boost_capacity);
			break;
		}
		case AD_BOOSTER_EVENT.Ad_Booster_Elec:
			MonoSingleton<Board_Manager>.Instance.main_board_.EnableBoosterLineEffect();
			break;
		}
	}

	private void DisableAdEvent(AD_BOOSTER_EVENT ad_event)
	{
		// Acts only once the bit has been cleared. The booster's remaining-time field is reset to
		// 0.
		if (IsAdEvent(ad_event))
		{
			return;
		}
		switch (ad_event)
		{
		case AD_BOOSTER_EVENT.Ad_Booster_Battery:
			MonoSingleton<Board_Manager>.Instance.main_board_.battery_.SubState(Battery_State.Battery_State_Boosting_Capacity);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_battery_remain_time_ = 0f;
			break;
		case AD_BOOSTER_EVENT.Ad_Booster_Elec:
			MonoSingleton<Board_Manager>.Instance.main_board_.DisableBoosterLineEffect();
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_signal_remain_time_ = 0f;
			break;
		case AD_BOOSTER_EVENT.Ad_Booster_Gold:
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_gold_remain_time_ = 0f;
			break;
		}
	}

	/// <summary>
	/// Changes the extra weight of related breakdowns when one occurs, or reverses it when add is
	/// false. Module_Heating changes Battery_Heating by 1000. Battery_Heating changes Module_Delay
	/// by 200. Board_Flooding adds each other type's own base weight. The other types change
	/// nothing.
	/// </summary>
	public void UpdateAddErrorChance(BreakdownType event_type, bool add)
	{
		int add_value = 0;
		switch (event_type)
		{
		case BreakdownType.Module_Failure:
			break;
		case BreakdownType.Module_Heating:
			add_value = (add ? 1000 : (-1000));
			ErrorEventAddChance(BreakdownType.Battery_Heating, add_value);
			break;
		case BreakdownType.Module_Delay:
			break;
		case BreakdownType.Battery_Heating:
			add_value = (add ? 200 : (-200));
			ErrorEventAddChance(BreakdownType.Module_Delay, add_value);
			break;
		case BreakdownType.Battery_Discharge:
			break;
		case BreakdownType.Battery_Delay:
			break;
		case BreakdownType.Board_Flooding:
		{
			// After a flood, every other type's weight counts twice. For example, Module_Failure
			// goes from 500 to 1000.
			Dictionary<BreakdownType, int>.Enumerator enumerator = event_fixed_map_.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.Key != BreakdownType.Board_Flooding)
				{
					if (add)
					{
						ErrorEventAddChance(enumerator.Current.Key, enumerator.Current.Value);
					}
					else
					{
						ErrorEventAddChance(enumerator.Current.Key, -enumerator.Current.Value);
					}
				}
			}
			break;
		}
		case BreakdownType.Board_Screen_Breakage:
			break;
		}
	}

	public void ErrorEventAddChance(BreakdownType event_type, int add_value)
	{
		int current_add_value = 0;
		// Types not present in event_add_map_ are ignored. The result is clamped at 0, so
		// subtracting 1000 from 200 gives 0, not -800.
		if (event_add_map_.TryGetValue(event_type, out current_add_value))
		{
			event_add_map_[event_type] = Mathf.Max(0, event_add_map_[event_type] + add_value);
		}
	}

	public int GetAutoRepairTime(BreakdownType type)
	{
		// Base repair time for each type. An unknown type gives 0.
		int repair_time = 0;
		switch (type)
		{
		case BreakdownType.Module_Failure:
			repair_time = 180;
			break;
		case BreakdownType.Module_Heating:
			repair_time = 600;
			break;
		case BreakdownType.Module_Delay:
			repair_time = 300;
			break;
		case BreakdownType.Battery_Heating:
			repair_time = 300;
			break;
		case BreakdownType.Battery_Discharge:
			repair_time = 600;
			break;
		case BreakdownType.Battery_Delay:
			repair_time = 180;
			break;
		case BreakdownType.Board_Flooding:
			repair_time = 600;
			break;
		case BreakdownType.Board_Screen_Breakage:
			repair_time = 300;
			break;
		}
		if (MonoSingleton<Board_Manager>.Instance.main_board_.level_data_ != null && MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.repair_buff_ > 0)
		{
			// repair_buff_ is a percentage cut from the time, rounded down. For example, 300 with
			// a 25 buff loses 75 and becomes 225, and 180 with a 33 buff loses 59 (59.4 truncated)
			// and becomes 121.
			int buff_time = (int)((float)repair_time * MonoSingleton<Board_Manager>.Instance.main_board_.level_data_.repair_buff_ / 100.0f);
			repair_time -= buff_time;
		}
		return repair_time;
	}

	public void ApplayBonusSwitchBuff(int step, bool view_popup = true)
	{
		// Step 0 clears every bonus buff and shows no popup. Any other step keeps earlier buffs
		// unless a new buff of the same type replaces them.
		if (step == 0)
		{
			bonus_switch_buff_map_.Clear();
			return;
		}
		// The shared string builder is cleared and starts with the step title. Each
		// AddBonusSwitchBuff call then adds a line, and the result becomes the popup text.
		Singleton<CommonValue>.Instance.ClearString();
		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_title"), step);
		Dictionary<int, Event_Data>.Enumerator enumerator = event_data_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			// The double negation of CompareTo matches entries whose type_ equals "bonus". Only
			// the first such entry whose sub_type_ equals the step is used, and its five gne_
			// values are treated as buff keys.
			if (!(enumerator.Current.Value.type_.CompareTo("bonus") != 0))
			{
				if (enumerator.Current.Value.sub_type_ != step)
				{
					continue;
				}
				AddBonusSwitchBuff(enumerator.Current.Value.gne_1_);
				AddBonusSwitchBuff(enumerator.Current.Value.gne_2_);
				AddBonusSwitchBuff(enumerator.Current.Value.gne_3_);
				AddBonusSwitchBuff(enumerator.Current.Value.gne_4_);
				AddBonusSwitchBuff(enumerator.Current.Value.gne_5_);
				break;
			}
		}
		if (Singleton<CommonValue>.Instance.my_stringbuilder_.Length > 0 && view_popup)
		{
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), 1.5f, new Vector3(-517f, 733f, 0f));
		}
	}

	private void AddBonusSwitchBuff(int buffkey)
	{
		// A key of 0 means an empty slot, and a key with no matching buff is skipped with no text
		// added.
		if (buffkey == 0)
		{
			return;
		}
		Buff_Data buff_data = null;
		if (!buff_data_map_.TryGetValue(buffkey, out buff_data))
		{
			return;
		}
		Buff_Type buff_type = (Buff_Type)buff_data.type_;
		if (buff_type == Buff_Type.booster_random)
		{
			// The integer Range excludes its upper bound, so each of the three boosters has a
			// one-in-three chance.
			int pick = UnityEngine.Random.Range(0, 3);
			if (pick == 0)
			{
				buff_type = Buff_Type.booster_gold;
			}
			else if (pick == 1)
			{
				buff_type = Buff_Type.booster_signal;
			}
			else
			{
				buff_type = Buff_Type.booster_battery;
			}
		}
		// A line break goes before each buff line, since the title is already in the builder.
		if (Singleton<CommonValue>.Instance.my_stringbuilder_.Length != 0)
		{
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();
		}
		switch (buff_type)
		{
		case Buff_Type.add_gold:
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text01"), buff_data.value_);
			if (bonus_switch_buff_map_.ContainsKey(buff_type))
			{
				bonus_switch_buff_map_[buff_type] = buff_data.value_;
			}
			else
			{
				bonus_switch_buff_map_.Add(buff_type, buff_data.value_);
			}
			break;
		case Buff_Type.signal_output:
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text02"), buff_data.value_);
			if (bonus_switch_buff_map_.ContainsKey(buff_type))
			{
				bonus_switch_buff_map_[buff_type] = buff_data.value_;
			}
			else
			{
				bonus_switch_buff_map_.Add(buff_type, buff_data.value_);
			}
			break;
		case Buff_Type.break_down:
		{
			// The break_down value is shown divided by 100, so a stored 150 appears as 1.5. The
			// stored value is the raw weight added in IsPhoneFailureEvent.
			float shown_value = buff_data.value_ / 100f;
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text03"), shown_value);
			if (bonus_switch_buff_map_.ContainsKey(buff_type))
			{
				bonus_switch_buff_map_[buff_type] = buff_data.value_;
			}
			else
			{
				bonus_switch_buff_map_.Add(buff_type, buff_data.value_);
			}
			break;
		}
		case Buff_Type.booster_gold:
		{
			// Booster buffs pick a random number of seconds within 1800 of value_, never below 0.
			// For example, 3600 gives a value from 1800 to 5400. The saved boost time is then
			// moved that many seconds earlier.
			float min_seconds = Mathf.Max(buff_data.value_ - 1800, 0);
			float max_seconds = buff_data.value_ + 1800;
			float seconds = UnityEngine.Random.Range(min_seconds, max_seconds);
			string booster_name = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_gold");
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text"), booster_name, (int)seconds);
			DateTime boost_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_time_reward_gold_.AddSeconds(0f - seconds);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.SetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Gold, boost_time);
			break;
		}
		case Buff_Type.booster_signal:
		{
			float min_seconds = Mathf.Max(buff_data.value_ - 1800, 0);
			float max_seconds = buff_data.value_ + 1800;
			float seconds = UnityEngine.Random.Range(min_seconds, max_seconds);
			string booster_name = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_signal");
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text"), booster_name, (int)seconds);
			DateTime boost_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_time_multi_elec_.AddSeconds(0f - seconds);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.SetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Elec, boost_time);
			break;
		}
		case Buff_Type.booster_battery:
		{
			float min_seconds = Mathf.Max(buff_data.value_ - 1800, 0);
			float max_seconds = buff_data.value_ + 1800;
			float seconds = UnityEngine.Random.Range(min_seconds, max_seconds);
			string booster_name = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_battery");
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("bonus_switch_popup_text"), booster_name, (int)seconds);
			DateTime boost_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_time_double_battery_.AddSeconds(0f - seconds);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.SetBoostTime(AD_BOOSTER_EVENT.Ad_Booster_Battery, boost_time);
			break;
		}
		}
	}

	public int GetBonusSwitchBuffValue(Buff_Type type)
	{
		int value = 0;
		// A buff type that is not active counts as 0, which leaves the breakdown roll unchanged.
		if (!bonus_switch_buff_map_.TryGetValue(type, out value))
		{
			return 0;
		}
		return value;
	}

	public int[] HappyHourPushMessage()
	{
		// Schedules one local notification per happy hour, with ids counting up from 4. The ids
		// are returned as an array.
		List<int> message_ids = new List<int>();
		DateTime localTime = MonoSingleton<Time_Manager>.Instance.GetLocalTime();
		string title = string.Empty;
		string message = string.Empty;
		int hour = 0;
		int message_id = 4;
		Dictionary<int, Happy_Hour_Event>.Enumerator enumerator = happyhour_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			hour = enumerator.Current.Key;
			DateTime dateTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, hour, 0, 0);
			// An hour at or before the current hour is scheduled for tomorrow. For example, at
			// 12:30 the 12 o'clock entry falls 23.5 h ahead and the 19 o'clock entry 6.5 h ahead.
			if (dateTime.Hour <= localTime.Hour)
			{
				dateTime = dateTime.AddDays(1.0);
			}
			TimeSpan timeSpan = dateTime - localTime;
			if (enumerator.Current.Value == Happy_Hour_Event.Hour_8)
			{
				title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_title_04");
				message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_msg_04");
			}
			if (enumerator.Current.Value == Happy_Hour_Event.Hour_12)
			{
				title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_title_05");
				message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_msg_05");
			}
			if (enumerator.Current.Value == Happy_Hour_Event.Hour_19)
			{
				title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_title_06");
				message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("notification_msg_06");
			}
			// The delay is passed in milliseconds, measured from the local time read at the start
			// of the method.
			LocalNotification.SendNotification(message_id, (long)timeSpan.TotalMilliseconds, title, message, new Color32(255, 68, 68, byte.MaxValue), true, true, true, string.Empty);
			message_ids.Add(message_id);
			message_id++;
		}
		return message_ids.ToArray();
	}

	public void RewardGem(RewardGem reward_type, long gem_count)
	{
		// A count of 0 does nothing. This also avoids the "#,#" format, which turns 0 into an
		// empty string.
		if (gem_count == 0)
		{
			return;
		}
		switch (reward_type)
		{
		case global::RewardGem.first:
			// The first-gem reward is granted only once. The flag is set before the gems are added
			// and saved, so a second call shows no popup.
			if (!MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.reward_first_gem_)
			{
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.reward_first_gem_ = true;
				MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem += gem_count;
				MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
				// ad_onclicked_ is cleared so the shared popup does not keep a handler from an
				// earlier use.
				MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
				string reward_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("reward_gem_title");
				string reward_message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("reward_gem_msg");
				Singleton<CommonValue>.Instance.ClearString();
				// "#,#" adds group separators, so 1500 appears as 1,500 under a culture that uses
				// commas.
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(reward_message, gem_count.ToString("#,#"));
				MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(reward_title, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), Popup_Button_Type.Button_One, "popup_ok", string.Empty, string.Empty);
			}
			break;
		case global::RewardGem.restore:
			// Restore has no guard flag, so every call adds the gems, saves and shows the popup.
			MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem += gem_count;
			MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string restore_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("restore_gem_title");
			string restore_message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("restore_gem_msg");
			Singleton<CommonValue>.Instance.ClearString();
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(restore_message, gem_count.ToString("#,#"));
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup(restore_title, Singleton<CommonValue>.Instance.my_stringbuilder_.ToString(), Popup_Button_Type.Button_One, "popup_ok", string.Empty, string.Empty);
			break;
		}
	}
}
