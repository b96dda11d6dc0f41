/*
 * Drives the game's top-level life cycle. It starts the intro a second after launch, counts play
 * time once a second with a local autosave about each minute, and turns the back key into closing
 * a popup or an exit prompt. Pausing saves and records the time. Resuming after at least 30
 * minutes runs DormantCheck, which simulates the battery minute by minute and passes the drained
 * minutes to DormantGoldCalculate. That method fills rest_reward_gold_ and add_reward_gold_, which
 * OnClickRewardPopup later pays out, doubled when the ad is accepted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Game_Manager : MonoSingleton<Game_Manager> {

	/// <summary>
	/// Offline reward set by DormantGoldCalculate and paid by OnClickRewardPopup. add_reward_gold_
	/// is the level bonus added on top.
	/// </summary>
	private long rest_reward_gold_;
	private long add_reward_gold_;


	// 스테이지 변수
	public GameObject intro_stage_;
	public GameObject ingame_stage_;
	
    /// <summary>
    /// Seconds per simulated cycle. The cast binds before the multiply, so min_check_second_ is 60
    /// * 30 = 1800, the shortest absence (30 minutes) that earns an offline reward.
    /// </summary>
    public static double check_time_value_ = 60;
	public static int min_check_second_ = (int)check_time_value_ * 30;
	/// <summary>
	/// Caps simulated cycles at 2880 minutes, so an absence longer than 48 hours pays the same as
	/// 48 hours.
	/// </summary>
	private int max_check_minute_ = 2880;

	// 로컬 저장하여 게임 자동종료후 다시 시작했을때 접속시간을 추가해줌.
	public bool game_paused_;
	/// <summary>
	/// Time span in seconds when the app last paused. Resume subtracts it to get the time away.
	/// </summary>
	public double paused_start_time_;
	/// <summary>
	/// UpdatePlayTime does nothing until this is true, and Start sets it false.
	/// </summary>
	public bool NeedSaveLastConnectTime { get; set; }

	
	void Start ()
	{
		StartCoroutine("PlayIntro");
		StartCoroutine("CheckPlayTime");
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on while the game runs.
		UnityEngine.Screen.sleepTimeout = -1;

		NeedSaveLastConnectTime = false;
	}

	IEnumerator PlayIntro()
	{
		yield return new WaitForSeconds (1f);

		GameStateIntro game_stage_intro = intro_stage_.GetComponent<GameStateIntro>();
		game_stage_intro.ExecuteBeginState();
	}

	void Update()
	{
		// On Android the back button arrives as Escape. It first closes an open popup and asks to
		// exit only when no popup was closed.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!MonoSingleton<UI_Manager>.Instance.ClosePopup())
			{
				OnExitGame();
			}
		}
	}

	/// <summary>
	/// Play time and a local save are stored before the prompt opens, so they are kept even if the
	/// app closes without a yes. The callback is set before OpenPopup.
	/// </summary>
	public void OnExitGame()
	{
		UpdatePlayTime();
		MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
		MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = new ButtonClickedEvent(OnClickExitGame);
		MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (
			MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_exit_game"),
			MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_exit_game_notice"),
			Popup_Button_Type.Button_Two_No_Blue,
			"popup_yes",
			"popup_no",
			string.Empty);
	}

	/// <summary>
	/// Only a yes answer quits, after scheduling notifications and releasing audio. A no leaves the
	/// game running.
	/// </summary>
	void OnClickExitGame(bool ok)
	{
		if (ok)
		{
			MonoSingleton<Notification_Manager>.Instance.ActiveNotification();
			MonoSingleton<SoundManager>.Instance.DestroyAudioSource();
			Application.Quit();
		}
	}
	
	void OnApplicationQuit()
	{		
    }
  
    public void OnApplicationPause(bool paused)
    {
		// Repeated calls with the same state are ignored, so a second pause does not overwrite
		// paused_start_time_.
		if (game_paused_ == paused)
		{
			return;
		}
		
		TimeSpan time_span = MonoSingleton<Time_Manager>.Instance.GetSpanTime();

		// The connect time is updated on both pause and resume.
		UpdatePlayTime();
        if (paused)
        {
			paused_start_time_ = time_span.TotalSeconds;
			MonoSingleton<Notification_Manager>.Instance.ActiveNotification();
			// The local save runs only during play, and the battery boost is switched off.
			if (MonoSingleton<GameState>.Instance.CurrentState == Game_State.InGame_Game)
            {
				MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
				if(MonoSingleton<Board_Manager>.Instance.main_board_ && MonoSingleton<Board_Manager>.Instance.main_board_.battery_)
				{
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.BatteryBoostOff();
				}
			}

			MonoSingleton<SoundManager>.Instance.DisableAudio();
		}
        else
        {
			// Time away in seconds, taken from the same Time_Manager span used when pausing.
			double elapse_second = time_span.TotalSeconds - paused_start_time_;
			// At 1800 seconds or more the offline reward runs and the booster cooldown updates
			// with true. Shorter absences update it with false.
			if(elapse_second >= min_check_second_)
			{
				DormantCheck(elapse_second);

				if (MonoSingleton<Board_Manager>.instance.main_board_ && MonoSingleton<Board_Manager>.instance.main_board_.ui_hud_)
				{
					MonoSingleton<Board_Manager>.instance.main_board_.ui_hud_.UpdateBoosterCoolTime(true);
				}
			}
			else if (MonoSingleton<Board_Manager>.instance.main_board_ && MonoSingleton<Board_Manager>.instance.main_board_.ui_hud_)
			{
				MonoSingleton<Board_Manager>.instance.main_board_.ui_hud_.UpdateBoosterCoolTime(false);
			}

            // Four or more minutes away lowers the bonus switch by the minutes past three. For
            // example, 10.5 minutes gives (int)7.5 = 7 steps.
            double elapse_minute = elapse_second / check_time_value_;
            if (elapse_minute >= 4 && MonoSingleton<Board_Manager>.instance.main_board_ && MonoSingleton<Board_Manager>.instance.main_board_.bonus_switch_)
            {
                MonoSingleton<Board_Manager>.instance.main_board_.bonus_switch_.MinusStep((int)(elapse_minute - 3));
            }
            
			MonoSingleton<Notification_Manager>.Instance.AllStop();
			MonoSingleton<SoundManager>.Instance.EnableAudio();
		}
		
		game_paused_ = paused;
    }

    /// <summary>
    /// Simulates the absence in one-minute cycles, capped at max_check_minute_, using the main
    /// board's battery. battery_discharge_state_ picks each pass's branch. When true, capacity
    /// rises by the fixed charge value per cycle until full. When false, capacity drops by one per
    /// cycle and those cycles are counted for gold. The counted cycles then go to
    /// DormantGoldCalculate. A time of zero or less does nothing.
    /// </summary>
    public void DormantCheck(double elapse_second)
	{
		if (elapse_second <= 0)
		{
			return;
		}

		Battery_Info battery_info = null;
		// An unknown battery key pauses the editor, logs the key and returns before any reward.
		if (!MonoSingleton<Board_Manager>.Instance.GetBatteryInfo (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_key_, out battery_info))
		{
			Debug.Break();
			Debug.LogError("BoardLoad batteryinfo null -> " + MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_key_);
			return;
		}

		// Only whole minutes count. For example, 5000 seconds gives 83 cycles and the remainder is
		// dropped.
		int battery_cycle = (int)(elapse_second / check_time_value_);
		battery_cycle = Mathf.Min(battery_cycle, max_check_minute_);
		
		int recharge_cycle_count = 0;
		while (battery_cycle >= 1)
		{
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_)
			{
				int need_energy = battery_info.battery_capacity_ -MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity;
				// A battery that is already full flips to draining without using a cycle.
				if(need_energy <= 0)
				{
					// not need change state
					MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ = false;
					continue; 
				}
				// Cycles needed to refill, rounded up. If the charge value were 10 and 75 were
				// missing, Math.Ceiling(7.5) gives 8 cycles.
				int elapsed_time = (int)Math.Ceiling((double)need_energy / Singleton<CommonValue>.Instance.fixed_battery_charge_value_);

				// There are not enough cycles left to fill the battery, so it charges for what
				// remains and the loop ends.
				if (elapsed_time > battery_cycle)
				{
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity += battery_cycle * Singleton<CommonValue>.Instance.fixed_battery_charge_value_;
					battery_cycle = 0;
					break;
				}

				battery_cycle -= elapsed_time; 
				
				MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity += elapsed_time * Singleton<CommonValue>.Instance.fixed_battery_charge_value_;
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ = false;
			}
			else 
			{
				// The current capacity is the number of cycles until empty, at one unit per cycle.
				// Capacity 30 with 20 cycles left drops to 10 and counts 20. With 40 cycles left,
				// all 30 are counted, the state flips, and 10 remain for the charging branch.
				int elapsed_time = MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity;
				if (elapsed_time > battery_cycle)
				{
					// not need change state
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity -= battery_cycle;
					recharge_cycle_count += battery_cycle;
					battery_cycle = 0;
					break;
				}

				// not need new game state // recharge emptied early than calculated elapsed time // temptime recharged time 
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_discharge_state_ = true;
				
				battery_cycle -= elapsed_time; 
				recharge_cycle_count += elapsed_time;
			}
		}

		DormantGoldCalculate(recharge_cycle_count);

		// 설정 전지는 최대용량 상태로 나온다.
		MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Current_Capacity = MonoSingleton<Board_Manager>.Instance.main_board_.battery_.Battery_Max_Capacity;
	}

    /// <summary>
    /// Each active module with a known key earns one reward per full supply gauge. Its stored gauge
    /// is added to the cycle count, each full gauge is paid, and the remainder is stored back. With
    /// 25 cycles, a stored gauge of 3 and a supply_gauge_ of 10, it pays 2 rewards and keeps 8.
    /// Zero cycles pays nothing and opens no popup.
    /// </summary>
    private void DormantGoldCalculate(int electtric_cycle_count)
	{
		if (electtric_cycle_count == 0)
		{
			return;
		}

		long total_gold = 0;

		Module_Info module_info = null;
		Dictionary<string, Save_Module_Data>.Enumerator enumerator =  MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			
			if(enumerator.Current.Value.active_module_slot_ == 0 || enumerator.Current.Value.module_key_ == 0)
			{
				continue;
			}
			
			if(! MonoSingleton<Module_Manager>.Instance.GetModuleInfo(enumerator.Current.Value.module_key_, out module_info) )
			{
				continue;
			}
			int count = (electtric_cycle_count + enumerator.Current.Value.current_supply_gauge_) / module_info.supply_gauge_;

			long reward_gold = 0;
			for(int loop_i = 0; loop_i < count; loop_i++)
			{
				// The sum uses GetRewardGold's return value; the out value is not read.
				total_gold += MonoSingleton<Module_Manager>.Instance.GetRewardGold(enumerator.Current.Value.module_key_, enumerator.Current.Value.current_level_, out reward_gold);
			}

			enumerator.Current.Value.current_supply_gauge_ = (byte)((electtric_cycle_count + enumerator.Current.Value.current_supply_gauge_) % module_info.supply_gauge_);
		}

		// About 70% of the summed module rewards, truncated toward zero by the cast.
		rest_reward_gold_ = (long)(total_gold * (double)0.7f);

		// The shared string builder is cleared so the popup's detail text holds only the bonus
		// line, or stays empty when there is no bonus.
		Singleton<CommonValue>.Instance.ClearString();

		// bonus level reward gold
		add_reward_gold_ = 0;
		Level_Data level_data = null;
		MonoSingleton<Game_Data_Manager>.Instance.GetLevelData(MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp, out level_data);
		if (null != level_data)
		{
			if (level_data.gold_ > 0)
			{
				string localized_str = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("idle_level_bonus_");

				// level_data.gold_ acts as a percentage of the offline reward. For example, 20 on
				// a reward of 700 gives 140.
				add_reward_gold_ = (long)(rest_reward_gold_ * (double)(level_data.gold_ / 100f));
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(localized_str, Welrevan.ConvertGold(add_reward_gold_));
			}
		}

		MonoSingleton<UI_Manager>.Instance.popup_reward_.OpenPopup(Welrevan.ConvertGold(rest_reward_gold_), Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());
		MonoSingleton<UI_Manager>.Instance.popup_reward_.ad_onclicked_ = new ButtonClickedEvent(OnClickRewardPopup);
	}
	
	
	/// <summary>
	/// Pays the offline reward plus the level bonus when the popup is answered, and accepting the
	/// ad doubles both. For example, 700 + 140 gives 1680 with the ad and 840 without. Nothing is
	/// paid when the base reward is zero or less.
	/// </summary>
	public void OnClickRewardPopup(bool ad_ok)
	{
		if (rest_reward_gold_ <= 0)
		{
			return;
		}

		long calculated_rest_reward_gold = 0;
		if (ad_ok)
		{
			calculated_rest_reward_gold += ((rest_reward_gold_ + add_reward_gold_) * 2);
		}
		else
		{
			calculated_rest_reward_gold += rest_reward_gold_ + add_reward_gold_;
		}

		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold += calculated_rest_reward_gold;
		UpdatePlayTime();
	}
	
	public void AppleyBreakDown(int count)
	{
		// Calls UpdateBreakDown once per count. A count of zero or less does nothing.
		for (; count > 0; --count)
		{
			MonoSingleton<Event_Manager>.Instance.UpdateBreakDown();
		}
	}
	
	// 게임 처음으로 초기화
	public void OnReset()
	{
		MonoSingleton<Board_Manager>.Instance.main_board_.ClearBoard();
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.Reset();
		MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.Reset();
		// vailde_data is set again because SaveGameDataAll skips writing while it is false. The
		// reset data is then saved to the cloud before returning to login.
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.vailde_data = true;
		MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(true, false);
		MonoSingleton<GameState>.Instance.ChangeState(Game_State.InGame_Login);
	}

	/// <summary>
	/// Clears the board and all loaded save state, then enters the loading state so the data is
	/// read again.
	/// </summary>
	public void OnReload()
	{
		MonoSingleton<Board_Manager>.Instance.main_board_.ClearBoard();
		MonoSingleton<Game_Data_Manager>.Instance.LoadDataClear();
		MonoSingleton<GameState>.Instance.ChangeState(Game_State.InGame_Loading);
	}

	/// <summary>
	/// last_connect_time_ only moves forward here. If Time_Manager is not ready it becomes -1,
	/// which LoadGameData later replaces with the current time.
	/// </summary>
	public void UpdatePlayTime()
	{
		if (false == NeedSaveLastConnectTime)
		{
			return;
		}
		if (Time_Manager.IsReady)
		{
			TimeSpan time_span = MonoSingleton<Time_Manager>.Instance.GetSpanTime();
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.last_connect_time_ < time_span.TotalSeconds)
			{
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.last_connect_time_ = time_span.TotalSeconds;
			}
		}
		else
		{
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.last_connect_time_ = -1;
		}
	}

	/// <summary>
	/// Adds one second of play time per tick while the data is valid. Ticks with invalid data add
	/// no time and do not advance the save counter. The counter passes 60 on the 61st counted
	/// second, so the local save runs every 61 counted seconds.
	/// </summary>
	IEnumerator CheckPlayTime()
	{
		int loop_count = 0;
		while (true)
		{			
			yield return new WaitForSeconds(1.0f);
			if(!MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.vailde_data)
			{
				continue;
			}

			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_ += 1;

			if (++loop_count > 60)
			{
				loop_count = 0;
				MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
			}
		}
	}

	/// <summary>
	/// Picks the first quality level named exactly High or Low, depending on the local setting. If
	/// no name matches, the quality level stays unchanged.
	/// </summary>
	public void UpdateGameQulity()
	{
		string[] quality_names = QualitySettings.names;
		bool need_to_high = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.qulity_high_;
		for (int count = 0; count < quality_names.Length; ++count)
		{
			if (need_to_high && string.Compare("High", quality_names[count]) == 0)
			{
				QualitySettings.SetQualityLevel(count, true);
				break;
			}
			else if (need_to_high == false && string.Compare("Low", quality_names[count]) == 0)
			{
				QualitySettings.SetQualityLevel(count, true);
				break;
			}
		}
	}
}
