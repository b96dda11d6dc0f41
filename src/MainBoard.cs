/*
 * Runs the main phone board: it loads the current board, its modules and its battery, tracks the
 * player's gold, gems, technical points, loan and experience, and reacts to breakdowns and
 * repairs. BoardLoad starts a coroutine that builds the board over several frames and sets
 * IsLoaded at the end, after which PlayBoard activates the modules and restores the HUD and
 * boosters. Phone conditions live as bit flags in current_phone_state_, and every change to them
 * goes through UpdateBoardState, which decides which HUD buttons show. The currency properties
 * write straight into the Game_Data_Manager save data and refresh the HUD, achievements and level
 * display as side effects.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class MainBoard : MonoBehaviour {
	// board level up param
	int next_board_key_;
	/// <summary>
	/// Cost and target of the next board, copied from the loaded board's change fields; a next key
	/// of 0 means there is no further board, and IsActiveUpgradeBtn then refuses the upgrade.
	/// </summary>
	int next_board_need_tp_;
	long next_board_need_gold_;

	// board atrribute param
	Board_Info init_static_board_info_;
	/// <summary>
	/// Bit set of Phone_State values, changed only through AddPhoneState and SubPhoneState so the
	/// HUD stays in step.
	/// </summary>
	int current_phone_state_;

	// board reference param
	public GameStateIngame ingame_state_;
	public GameObject ingame_ui_;
	public GameObject game_manager_;
	public GameObject game_modules_;
	public GameObject game_eletrics_;
	public Battery battery_;
	public GameObject common_module_prefab_;
	/// <summary>
	/// Live Module components keyed by module key, filled by LoadModules and emptied by
	/// ClearModules; Dictionary.Add throws on a repeated key, so it must be cleared before modules
	/// are loaded again.
	/// </summary>
	public Dictionary<int, Module> active_module_data_map_ = new Dictionary<int, Module>();
	public UiHud ui_hud_;
	public GameObject loading_panel_;
	public BonusSwitch bonus_switch_;
	public BoardImages boardimages;
	public InAppPurchaser inapp_purchaser_;

	// board class
	bool loading_board_;
	/// <summary>
	/// Set by the load coroutine only after its last step; an early exit there leaves this false
	/// and loading_board_ true.
	/// </summary>
	bool loading_compleate_;
	Breakdown breakdown_;
	Repairer repairer_;
	/// <summary>
	/// Object_Manager keys of the attached water and broken effects; 0 means no effect is attached.
	/// </summary>
	int water_effect_key_;
		int broken_effect_key_;
	public Level_Data level_data_;
	
	/// <summary>
	/// Per-instance countdown toward the next bonus experience point from gold gains; it lives in
	/// this component, not in current_game_data_.
	/// </summary>
	long exp_gold_ = 1000000;

	// property
	public float Signal_Interval { get { return init_static_board_info_.signal_interval_; } }
	/// <summary>
	/// These read init_static_board_info_, so they are meaningful only once LoadingBoardData has
	/// fetched the board info.
	/// </summary>
	public float Signal_Cost { get { return init_static_board_info_.signal_cost_; } }
	public int Finger_Battery_Charge { get { return init_static_board_info_.battery_charge_; } }
	public int Current_Phone_State { get { return current_phone_state_; } }

	/// <summary>
	/// Returning early when the flag is already set keeps UpdateBoardState from running on a no-op
	/// change.
	/// </summary>
	public void AddPhoneState(Phone_State state) {
		if (IsPhoneState(state)) {
			return;
		}
		current_phone_state_ |= (int) state;
		UpdateBoardState();
	}

	/// <summary>
	/// Clears the flag by masking it out; nothing happens when it is not set.
	/// </summary>
	public void SubPhoneState(Phone_State state) {
		if (IsPhoneState(state) == false) {
			return;
		}
		current_phone_state_ &= ~(int) state;
		UpdateBoardState();
	}

	/// <summary>
	/// True when any bit of state is set, so a value with several bits counts as present if only
	/// one of them is.
	/// </summary>
	public bool IsPhoneState(Phone_State state) {
		return (current_phone_state_ & (int) state) == 0 ? false : true;
	}

	public bool IsLoaded() {
		return loading_compleate_;
	}

	public bool IsLoading() {
		return loading_board_;
	}

	public long Current_Have_Gold {
		get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_; }
		set { 
			// Positive gains add to accumulated gold (capped at max_accumulate_gold_), and every
			// whole exp_gold_ unit in the gain grants one experience point; the rest counts down
			// exp_gold_, which grants one more when it runs out. For example, with exp_gold_ at
			// 1000 a gain of 2500 grants 2 exp and counts 500 down. Spending (add <= 0) touches neither.
			long add = value - MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_;
			if (add > 0) {
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_gold_ += add;
				// The accumulated total is capped, but the experience below still uses the full
				// gain.
				if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_gold_ > Singleton<CommonValue>.Instance.max_accumulate_gold_) {
					MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_gold_ = Singleton<CommonValue>.Instance.max_accumulate_gold_;
				}
				
				// With exp_gold_ in CommonValue at 0 or below, gold gains grant no experience and
				// the countdown does not move.
				if (Singleton<CommonValue>.Instance.exp_gold_ > 0) {
					Current_Exp += (int) (add / Singleton<CommonValue>.Instance.exp_gold_);
					exp_gold_ -= add % Singleton<CommonValue>.Instance.exp_gold_;
				}
				if (exp_gold_ < 0) {
					exp_gold_ = Singleton<CommonValue>.Instance.exp_gold_ + exp_gold_;
					Current_Exp += 1;
				}
			}

			// The balance itself is capped at max_gold_ but has no lower bound; UpdateGoldText
			// shows any value of 0 or below as 0.
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_ = value;
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_ > Singleton<CommonValue>.Instance.max_gold_) {
				MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gold_ = Singleton<CommonValue>.Instance.max_gold_;
			}
			// These run on every change, spending included, so module level-up buttons and gold
			// achievements follow each balance update.
			UpdateGoldText();
			CheckModulLevelUp();
			MonoSingleton<AchievementsMgr>.Instance.UpdateGold();
		}
	}

	/// <summary>
	/// GemChangedLog runs before the assignment and only when the value really changes; the HUD is
	/// refreshed either way.
	/// </summary>
	public long Current_Have_Gem {
		get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gem_; }
		set {
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gem_ != value) {
				GemChangedLog(value);
			}
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gem_ = value;
			UpdateGemText();
		}
	}

	/// <summary>
	/// Each write re-checks the level, which only advances while the game state is InGame_Game.
	/// </summary>
	public int Current_Exp {
		get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.exp_; }
		set { 
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.exp_ = value;
			UpdateLevelUP();
		}
	}

	/// <summary>
	/// A write of the same value returns at once; a value of 0 or less clears the loan flag, while
	/// setting the flag for a positive loan is left to PlayBoard.
	/// </summary>
	public long Current_Have_LoanGold {
		get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.loan_gold_; }
		set {
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.loan_gold_ == value) {
				return;
			}

			if (value <= 0) {
				SubPhoneState(Phone_State.Phone_Loan_State);
			}
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.loan_gold_ = value;
			ui_hud_.UpdateLoanGold(value);
		}
	}

	public int Current_Have_Tp {
		get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_; }
	}

	public int Current_Generation {
		get { return init_static_board_info_.generation_; }
	}

	public int Next_Board_Key {
		get { return next_board_key_; }
		set { next_board_key_ = value; }
	}

	public int Next_Board_Need_Tp {
		get { return next_board_need_tp_; }
		set { next_board_need_tp_ = value; }
	}

	public long Next_Board_Need_Gold {
		get { return next_board_need_gold_; }
		set { next_board_need_gold_ = value; }
	}

	/// <summary>
	/// Needs a positive TP balance, a positive requirement, at least 100 percent progress and a
	/// next board key; for example 150 of 200 TP gives 75 and returns false, while 200 of 200 gives
	/// 100 and returns true.
	/// </summary>
	public bool IsActiveUpgradeBtn() {
		// Float division by a zero requirement gives infinity or NaN rather than throwing, and the
		// checks below reject that case before the percentage matters.
		float now_tp_percent = ((float) Current_Have_Tp / next_board_need_tp_) * 100f;
		if (Current_Have_Tp <= 0 || next_board_need_tp_ <= 0 || now_tp_percent < 100f) {
			return false;
		}
		if (next_board_key_ == 0) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gold is checked first; the TP and next-key conditions come from IsActiveUpgradeBtn.
	/// </summary>
	public bool IsUpgradeable() {
		if (Next_Board_Need_Gold > Current_Have_Gold) {
			return false;
		}
		return IsActiveUpgradeBtn();
	}

	/// <summary>
	/// Breakdown is a plain object made here, while Repairer must be a component on this same
	/// GameObject.
	/// </summary>
	void Start () {
		if (null == breakdown_) {
			breakdown_ = new Breakdown();
		}
		if (null == repairer_) {
			repairer_ = GetComponent<Repairer>();
		}
	}

	IEnumerator LoadingBoardData() {
		// Each yield return null defers the next step to a later frame, spreading the load over
		// several frames.
		yield return null;

		// load board image
		if (false == MonoSingleton<Board_Manager>.Instance.GetBoardInfo(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_, out init_static_board_info_)) {
			Debug.LogError("find fail current board");
			yield break;
		}

		// clear previous board image
		if (null != boardimages) {
			// The old board image is destroyed before the new generation's prefab is loaded, so
			// only one set of board images stays under this object.
			GameObject.Destroy(boardimages.gameObject);
		}

		Singleton<CommonValue>.Instance.ClearString();
		// The prefab path depends only on the generation, so boards of the same generation share
		// images.
		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("Prefabs/Module/Board_G_{0}", init_static_board_info_.generation_);
		GameObject prefab = Resources.Load(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString()) as GameObject;
		if (null == prefab) {
			Debug.LogError("Board image load fail " + Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());
			yield break;
		}
		GameObject board_obj = GameObject.Instantiate(prefab);
		if (null == board_obj) {
			yield break;
		}

		board_obj.name = "BoardImages";
		board_obj.transform.SetParent(transform);
		board_obj.transform.localPosition = Vector3.zero;
		board_obj.transform.localScale = Vector3.one;
		// Placing it as the first child makes it draw behind the other children of this object.
		board_obj.transform.SetAsFirstSibling();
		boardimages = board_obj.GetComponent<BoardImages>();
		if (boardimages) {
			// The booster line starts hidden unless the electric booster ad event is running.
			if (!MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec)) {
				boardimages.ShowBoardBoosterLine = false;
			}
		}

		yield return null;

		// ready for board upgrade
		Next_Board_Key = init_static_board_info_.change_board_key_;
		// Upgrade requirements are copied now so the HUD checks further down already see the new
		// board's values.
		Next_Board_Need_Gold = init_static_board_info_.change_cost_gold_;
		Next_Board_Need_Tp = init_static_board_info_.change_cost_tp_;

		// set main board parameter
		Singleton<CommonValue>.Instance.Signal_Interval = init_static_board_info_.signal_interval_;

		// load module data and create board module object
		LoadModules();

		yield return null;

		// load battery info
		Battery_Info current_battery = null;
		// A missing battery info is only logged; LoadBattery still receives the null result.
		if (false == MonoSingleton<Board_Manager>.Instance.GetBatteryInfo(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.battery_key_, out current_battery)) {
			Debug.LogError("BoardLoad batteryinfo null");
		}

		// load battery data and create battery object
		battery_.LoadBattery(current_battery);

		yield return null;

		UpdateGoldText();

			yield return null;

			UpdateTpText();

		Singleton<CommonValue>.Instance.UpdateDischargeValue();

		yield return null;

		// Only at this point do IsLoaded become true and the game data get saved.
		loading_compleate_ = true;
		MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll(false, false);
			loading_board_ = false;
	}

	/// <summary>
	/// Flags are set before the coroutine starts, so IsLoading is already true on this frame.
	/// </summary>
	public void BoardLoad() {
		loading_board_ = true; 
		loading_compleate_ = false;
		// Starting the coroutine by its string name lets it be stopped with StopCoroutine using
		// the same name.
		StartCoroutine("LoadingBoardData");
	}

	/// <summary>
	/// Builds one Module object for each saved module entry by placing the common prefab at the
	/// matching board slot of the current generation; entries whose module info or slot cannot be
	/// found are logged and skipped.
	/// </summary>
	public void LoadModules() {
		if (null == game_modules_) {
			return;
		}

		Vector3 slot_position = new Vector3();
		Vector3 slot_scale = new Vector3();

		Game_Data current_data = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_;
		Board_Manager board_manager = game_manager_.GetComponentInChildren<Board_Manager>();
		if (null == common_module_prefab_) {
			Debug.LogError("Module prefab load fail");
			return;
		}

		float angle = 0f;

		Module_Info save_module_info = null;
		Board_Slot current_board_slot = null;
		Quaternion quaternion = Quaternion.identity;

		// Iterates save data keyed by slot, but registers each created module in
		// active_module_data_map_ under its module key.
		foreach (var item in current_data.save_module_map_) {
			// A module key of 0 marks an empty save entry.
			if (0 == item.Value.module_key_) {
				continue;
			}

			int save_module_key = item.Value.module_key_;
			if (false == MonoSingleton<Module_Manager>.Instance.GetModuleInfo(save_module_key, out save_module_info)) {
				Debug.LogError("Module_Info load fail");
			} else if (false == board_manager.GetBoardSlotInfo(Current_Generation, save_module_info.module_type_, out current_board_slot)) {
				Debug.LogError("Board_Slot load fail generation->"+ Current_Generation + " slot type -> " + save_module_info.module_type_);
			} else {
				GameObject module_gameobject = GameObject.Instantiate(common_module_prefab_);

				slot_position.Set(current_board_slot.position_x_, current_board_slot.position_y_, 0f);
				slot_scale.Set(current_board_slot.module_scale_x_, current_board_slot.module_scale_y_, 1f);

				module_gameobject.name = current_board_slot.module_slot_name_ + "_" + save_module_key;
				module_gameobject.transform.SetParent(game_modules_.transform);
				module_gameobject.transform.localPosition = slot_position;
				module_gameobject.transform.localScale = Vector3.one;

				Module current_module = module_gameobject.GetComponentInChildren<Module>();
				if (null == current_module) {
					Debug.LogError("new module not component Module");
				} else {
					// The final Z rotation adds the module's own angle to the slot's angle; for
					// example 90 and 180 give 270.
					angle = save_module_info.angle_ + current_board_slot.angle_;
					quaternion.eulerAngles = new Vector3(0f, 0f, angle);

					current_module.transform.localScale = slot_scale;
					current_module.transform.localPosition = new Vector3(save_module_info.position_offset_x_, save_module_info.position_offset_y_, 0f);
					current_module.transform.localRotation = quaternion;
					current_module.Save_module_Data = item.Value;
					// The outer object sits at the slot position with unit scale, while the inner
					// Module carries the slot scale and the module's offset, so the offset is
					// measured from the slot.
					active_module_data_map_.Add(save_module_key, current_module);
				}
			}
		}

		// The HUD is refreshed only when the in-game UI object is assigned.
		if (null == ingame_ui_) {
			return;
		}

		ui_hud_.UpdateGold(current_data.gold_);
		ui_hud_.UpdateGem(current_data.gem_);
	}

	/// <summary>
	/// Calls OnDelete on every live module before emptying the map, so a later LoadModules can add
	/// the same keys again.
	/// </summary>
	public void ClearModules() {
		if (null == game_modules_) {
			return;
		}

		foreach(KeyValuePair<int, Module> iter in active_module_data_map_) {
			iter.Value.OnDelete();
		}
		active_module_data_map_.Clear();
	} // public void ClearModules() {

	/// <summary>
	/// Modules and battery start inactive after loading; PlayBoard switches them on here.
	/// </summary>
	private void ActiveModules() {
		foreach(KeyValuePair<int, Module> iter in active_module_data_map_) {
			iter.Value.AddState(ModuleStateValue.Active);
		}
		battery_.ActiveBattery();
	}

	/// <summary>
	/// Found only for modules created by LoadModules and not yet cleared.
	/// </summary>
	public bool GetModuleComponent(int module_key, out Module module) {
		return active_module_data_map_.TryGetValue(module_key, out module);
	}

	/// <summary>
	/// Order matters: modules and battery go active first, then events, tutorial, loan flag, HUD,
	/// level display, gem rewards and boosters.
	/// </summary>
	public void PlayBoard() {
		ActiveModules();
		MonoSingleton<Event_Manager>.Instance.StartCheckEvent();
		MonoSingleton<Event_Manager>.Instance.SetEventData(Current_Generation);

		// connection achivement
		MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.Connection);

		// The tutorial opens only on the first connection and the flag is cleared at once, so
		// later calls just hide it.
		if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.first_connect_) {
			MonoSingleton<UI_Manager>.Instance.tutorial_.OpenTutorial();
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.first_connect_ = false;
		} else {
			MonoSingleton<UI_Manager>.Instance.tutorial_.gameObject.SetActive(false);
		}

		// Restores the loan flag for a saved positive loan, since the loan setter only ever clears
		// it.
		if (Current_Have_LoanGold > 0) {
			AddPhoneState(Phone_State.Phone_Loan_State);
		}
		ui_hud_.UpdateLoanGold(Current_Have_LoanGold);
		ui_hud_.UpdateGem(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.gem_);
		ui_hud_.ShowEventBanner();
		UpdateLevelUP();

		// Offered every time the board starts; whether it is granted again is decided inside
		// Event_Manager.
		MonoSingleton<Event_Manager>.Instance.RewardGem(RewardGem.first, 5000L);
		if (inapp_purchaser_) {
			inapp_purchaser_.CheckRewardGem();
		}

		// restart booster
		if (!MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Gold) && MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_gold_remain_time_ > 0) {
			// Each of the three boosters is restored only when its ad event is not running and
			// saved time remains, resuming with that remaining time.
			BoosterButton booster_button = ui_hud_.toggle_button_gold_.GetComponent<BoosterButton>();
			if (booster_button) {
				booster_button.RestoreBoost(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_gold_remain_time_);
			}
		}
		if (!MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Elec) && MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_signal_remain_time_ > 0) {
			BoosterButton booster_button = ui_hud_.toggle_button_elec_.GetComponent<BoosterButton>();
			if (booster_button) {
				booster_button.RestoreBoost(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_signal_remain_time_);
			}
		}
		if (!MonoSingleton<Event_Manager>.Instance.IsAdEvent(AD_BOOSTER_EVENT.Ad_Booster_Battery) && MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_battery_remain_time_ > 0) {
			BoosterButton booster_button = ui_hud_.toggle_button_battery_.GetComponent<BoosterButton>();
			if (booster_button) {
				booster_button.RestoreBoost(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_battery_remain_time_);
			}
		}
	}

	/// <summary>
	/// Lets every live module refresh its own level-up button after the gold balance changes.
	/// </summary>
	public void CheckModulLevelUp() {
		foreach(KeyValuePair<int, Module> iter in active_module_data_map_) {
			iter.Value.CheckModuleButton();
		}
	}

	/// <summary>
	/// Goes through the Current_Have_Gold setter, so a positive amount also feeds accumulated gold
	/// and experience, and a negative amount only spends.
	/// </summary>
	public void UpdateGold(long add_gold) {
		Current_Have_Gold += add_gold;
	}

	/// <summary>
	/// Adds technical points and clamps the balance at 0; for example 10 TP with add_tp of -30
	/// leaves 0.
	/// </summary>
	public void UpdateTP(int add_tp) {
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_ += add_tp;
		// Only positive gains count toward accumulated TP and achievements, and each gained point
		// also gives one experience point.
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_ = Mathf.Max(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.have_technical_point_, 0);
		// tp achievement
		if (add_tp > 0) {
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.accumulate_techinical_point += add_tp;
			MonoSingleton<AchievementsMgr>.Instance.UpdateTP();
			Current_Exp += add_tp;
		}

		UpdateTpText();
	}

	/// <summary>
	/// Besides the gold text, re-evaluates the upgradable flag, which can change the HUD upgrade
	/// button through UpdateBoardState.
	/// </summary>
	public void UpdateGoldText() {
		if (null == ui_hud_) {
			return;
		}

		if (Current_Have_Gold > 0) {
			ui_hud_.UpdateGold(Current_Have_Gold);
		} else {
			ui_hud_.UpdateGold(0);
		}

		// Same upgradable check as at the end of UpdateTpText, so the flag follows whichever
		// balance changed last.
		if (IsActiveUpgradeBtn()) {
			AddPhoneState(Phone_State.Phone_Upgradable_State);
		} else {
			SubPhoneState(Phone_State.Phone_Upgradable_State);
		}
	}

	/// <summary>
	/// Shows TP progress toward the next board as a gauge from 0 to 1 and updates the upgradable
	/// flag.
	/// </summary>
	public void UpdateTpText() {
		// Progress is capped at 100 and forced to 0 when either amount is 0 or below; for example
		// 60 of 200 TP fills the gauge to 0.3.
		float now_tp_percent = ((float) Current_Have_Tp / next_board_need_tp_) * 100f;
		if (Current_Have_Tp <= 0 || next_board_need_tp_ <= 0) {
			now_tp_percent = 0;
		} else {
			now_tp_percent = Mathf.Min(100f, now_tp_percent);
		}
		ui_hud_.TpGage = now_tp_percent / 100f;

		// From 30 percent upward, the board-change tip is queued once and its bit is stored in
		// help_view_ so it never repeats.
		if (now_tp_percent >= 30f && !Welrevan.IsState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.change_board)) {
			string message_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_title_08");
			string message_body = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("tutorial_tip_text_08");
			MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData(message_title, message_body, HelpViewType.change_board);
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.change_board);
		}

		if (IsActiveUpgradeBtn()) {
			AddPhoneState(Phone_State.Phone_Upgradable_State);
		} else {
			SubPhoneState(Phone_State.Phone_Upgradable_State);
		}
	}

	/// <summary>
	/// Skipped while no HUD is assigned.
	/// </summary>
	public void UpdateGemText() {
		if (null == ui_hud_) {
			return;
		}
		
		ui_hud_.UpdateGem(Current_Have_Gem);
	}

	/// <summary>
	/// Spawns one signal effect, the light variant when light_signal is true, and starts it on the
	/// current generation's path.
	/// </summary>
	public void OuputElectirc(bool light_signal = false) {
		GameObject signal_obj = null;
		if (light_signal) {
			signal_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_Effect_Signal_Light);
		} else {
			signal_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_Effect_Signal);
		}
		if (null == signal_obj) {
			return;
		}
		AutoPathElectricFx fx_script = signal_obj.GetComponent<AutoPathElectricFx>();
		if (null == fx_script) {
			return;
		}

		// The generation must be set before OnLoad and OnStart, which run in that order.
		signal_obj.transform.SetParent(game_eletrics_.transform);
		fx_script.generation_ = init_static_board_info_.generation_;
		fx_script.OnLoad();
		fx_script.OnStart();
	}

	public void OnCompleteElectricMove() {
		if (null == battery_) {
			Debug.LogError("BoardLoad battery_ null");
			return;
		}
	}

	/// <summary>
	/// Deletes all Object_Manager objects and the live modules, resets the load flags and
	/// deactivates the battery, leaving the board ready for another BoardLoad.
	/// </summary>
	public void ClearBoard() {
		MonoSingleton<Object_Manager>.Instance.DeleteAllObject();
		ClearModules();

		loading_board_ = false;
		loading_compleate_ = false;
		// Clearing the cached level makes UpdateLevelUP resolve the level from the experience
		// total again.
		level_data_ = null;
		battery_.SubState(Battery_State.Battery_State_Active);
	}

	/// <summary>
	/// Opens the upgrade popup with the current and next board keys; the upgrade itself happens in
	/// UpgradeMainBoard.
	/// </summary>
	public void OnClickMainBoardUpgrade() {
		MonoSingleton<UI_Manager>.Instance.popup_board.OpenPopup(init_static_board_info_.key_, Next_Board_Key);
	}

	/// <summary>
	/// Clears the board, then adds save entries for slots of the next board's generation that the
	/// save data lacks, switches the board key and pays the TP and gold costs.
	/// </summary>
	public void UpgradeMainBoard() {
		// clear current game data
		ClearBoard();

		// set upgrade board data
		Board_Manager board_manager = game_manager_.GetComponentInChildren<Board_Manager>();
		if (null == board_manager) {
			return;
		}

		Board_Info next_board_info = null;
		// init_static_board_info_ still holds the old board here, which is where the next board
		// key comes from.
		if (!MonoSingleton<Board_Manager>.Instance.GetBoardInfo(init_static_board_info_.change_board_key_, out next_board_info)) {
			return;
		}
		Board_Slot[] board_slot_array = null;
		// Any failed lookup returns after ClearBoard has already run, with the board key and
		// balances unchanged.
		if (!board_manager.GetBoardSlots(next_board_info.generation_, out board_slot_array)) {
			return;
		}

		Module_Info save_module_info = null;
		for (int index = 0; index < board_slot_array.Length; index++) {
			Board_Slot current_board_slot = board_slot_array[index];
			// Slots that already have a saved entry keep it, and its level and data carry over to
			// the new board.
			if (MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.ContainsKey(current_board_slot.module_slot_name_)) {
				continue;
			}

			// The map is keyed by module type, so a type the player already has is kept as well.
			if(!MonoSingleton<Module_Manager>.Instance.GetModuleInfo(current_board_slot.module_key_, out save_module_info)
				|| MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.ContainsKey(save_module_info.module_type_)) {
				continue;
			}

			// New entries are built from the module info, and placed_ on the slot decides whether
			// they start in an active slot.
			Save_Module_Data save_module_data = new Save_Module_Data(ref save_module_info);
			save_module_data.active_module_slot_ = current_board_slot.placed_ ? (byte) 1 : (byte) 0;
			MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.Add(save_module_info.module_type_, save_module_data);
		}
		// Only the key changes here; the new board is built later through the state change.
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_ = init_static_board_info_.change_board_key_;
		// Costs pass through UpdateTP and UpdateGold with negative amounts, so they grant no
		// experience or accumulated gold.
		UpdateTP(-next_board_need_tp_);
		UpdateGold(-Next_Board_Need_Gold);
		MonoSingleton<GameState>.Instance.ChangeState(Game_State.InGame_Board_Upgrade);

		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 500;

		MonoSingleton<AchievementsMgr>.Instance.UpdateMoudle(init_static_board_info_.change_board_key_, 0);
	}

	/// <summary>
	/// Flooding and screen breakage are the only states counted as a breakdown.
	/// </summary>
	public bool IsBreakdown() {
		if (IsPhoneState(Phone_State.Phone_Flooding_State) || IsPhoneState(Phone_State.Phone_Screen_Breakage_State)) {
			return true;
		}
		return false;
	}

	public bool IsRepair() {
		return IsPhoneState(Phone_State.Phone_Repair_State);
	}

	/// <summary>
	/// Chooses HUD buttons in priority order: repair in progress hides breakdown and upgrade, a
	/// breakdown hides upgrade, and only a healthy board shows the upgrade button and the modules
	/// info button.
	/// </summary>
	private void UpdateBoardState() {
		// Hidden first and shown again only in the healthy branch at the end.
		ui_hud_.button_modules_info_.gameObject.SetActive(false);
		// Each object is toggled only when its active state differs from the wanted one.
		if (IsRepair() != ui_hud_.repair_obj_.activeSelf) {
			ui_hud_.repair_obj_.SetActive(!ui_hud_.repair_obj_.activeSelf);
		}
		if (true == ui_hud_.repair_obj_.activeSelf) {
			ui_hud_.button_breakdown_.gameObject.SetActive(false);
			ui_hud_.ActiveBoardUpgrade = false;
		} else {
			if (IsBreakdown() != ui_hud_.button_breakdown_.gameObject.activeSelf) {
				ui_hud_.button_breakdown_.gameObject.SetActive(!ui_hud_.button_breakdown_.gameObject.activeSelf);
			}
			if (ui_hud_.button_breakdown_.gameObject.activeSelf) {
				ui_hud_.ActiveBoardUpgrade = false;
			} else {
				// The upgrade button follows the upgradable flag set by UpdateGoldText and
				// UpdateTpText.
				if ((IsPhoneState(Phone_State.Phone_Upgradable_State)) != ui_hud_.ActiveBoardUpgrade) {
					ui_hud_.ActiveBoardUpgrade = !ui_hud_.ActiveBoardUpgrade;
				}
				ui_hud_.button_modules_info_.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Sets up a manual repair for the current breakdown and opens the repair popup; flooding is
	/// handled before screen breakage when both are set.
	/// </summary>
	public void OnClickRepairButton() {
		// Reset first so a click with no breakdown leaves an empty breakdown behind.
		breakdown_.ResetBreakdown();

		BreakdownType breakdown_type = BreakdownType.None_Type;
		long gold = 0;

		// Flooding takes 60 seconds and pays 1.2 times the board's repair reward; screen breakage
		// takes 30 seconds and pays 0.8 times.
		if (IsPhoneState(Phone_State.Phone_Flooding_State)) {
			breakdown_type = BreakdownType.Board_Flooding;
			repairer_.Repair_Time = 60;
			gold = MonoSingleton<Board_Manager>.Instance.GetBoardRepairReward(init_static_board_info_.key_, 1.2f);
		} else if (IsPhoneState(Phone_State.Phone_Screen_Breakage_State)) {
			breakdown_type = BreakdownType.Board_Screen_Breakage;
			repairer_.Repair_Time = 30;
			gold = MonoSingleton<Board_Manager>.Instance.GetBoardRepairReward(init_static_board_info_.key_, 0.8f);
		}
		
		if (BreakdownType.None_Type == breakdown_type) {
			return;
		}

		// The third value is the reward for the ad option, the base gold times
		// ad_reward_increase_value_.
		breakdown_.SetBreakdown(breakdown_type, gold, gold * Singleton<CommonValue>.Instance.ad_reward_increase_value_);
		repairer_.SetRepairComplete(OnCompleteRepair);
		repairer_.SetRepairStart(OnStartRepair);
		repairer_.OpenRepairPopup(breakdown_);
	}

	/// <summary>
	/// Only while a repair is running, opens the popup for finishing it early with a reward of the
	/// generation times 1,000,000; generation 3 gives 3,000,000.
	/// </summary>
	public void OnClickRepairTimeClearButton() {
		if (!IsRepair()) {
			return;
		}

		// set breakdown
		if (IsPhoneState(Phone_State.Phone_Flooding_State)) {
			breakdown_.SetBreakdown(BreakdownType.Board_Flooding, init_static_board_info_.generation_ * 1000000, init_static_board_info_.generation_ * 1000000 * Singleton<CommonValue>.Instance.ad_reward_increase_value_);
			repairer_.Repair_Time = 60;
		} else if (IsPhoneState(Phone_State.Phone_Screen_Breakage_State)) {
			breakdown_.SetBreakdown(BreakdownType.Board_Screen_Breakage, init_static_board_info_.generation_ * 1000000, init_static_board_info_.generation_ * 1000000 * Singleton<CommonValue>.Instance.ad_reward_increase_value_);
			repairer_.Repair_Time = 30;
		}
		repairer_.SetRepairComplete(OnCompleteRepair);
		repairer_.OpenRepairTimeClearPopup(breakdown_);
	}

	/// <summary>
	/// Enters the repairing state only for a broken board that is not already being repaired, and
	/// cancels the pending automatic repair.
	/// </summary>
	public void OnStartRepair() {
		if (!IsBreakdown()) {
			return;
		}
		if (IsRepair()) {
			return;
		}

		// CancelInvoke by name removes every pending AutoRepair call on this component.
		CancelInvoke("AutoRepair");
		AddPhoneState(Phone_State.Phone_Repair_State);
	}

	/// <summary>
	/// Called through Invoke after a breakdown's timeout; it closes any open repair popup and
	/// completes the repair.
	/// </summary>
	private void AutoRepair() {
		if (breakdown_.opened_popup_) {
			repairer_.CloseRepairPopup();
		}

		breakdown_.ResetBreakdown();

		// check breakdown type
		if (IsPhoneState(Phone_State.Phone_Flooding_State)) {
			breakdown_.breakdown_type_ = BreakdownType.Board_Flooding;
		} else if (IsPhoneState(Phone_State.Phone_Screen_Breakage_State)) {
			breakdown_.breakdown_type_ = BreakdownType.Board_Screen_Breakage;
		}

		// on complete auto repair
		OnCompleteRepair(true);
	}

	/// <summary>
	/// Ends a repair: clears the repair and breakdown flags, pays breakdown_'s repair reward,
	/// counts the repair and grants 2 experience.
	/// </summary>
	public void OnCompleteRepair(bool auto_repair) {
		// Cancelled first so a timer cannot complete the same breakdown again after a manual
		// repair.
		CancelInvoke("AutoRepair");
		SubPhoneState(Phone_State.Phone_Repair_State);

		// clear phone state
		switch (breakdown_.breakdown_type_) {
		// The stored breakdown type decides which flag and effect are cleared; with None_Type only
		// the repair flag is removed.
		case BreakdownType.Board_Flooding:
			SubPhoneState(Phone_State.Phone_Flooding_State);
			if (water_effect_key_ > 0) {
				MonoSingleton<Object_Manager>.Instance.DeleteObject(water_effect_key_);
				water_effect_key_ = 0;
			}
			break;
		case BreakdownType.Board_Screen_Breakage:
			RepairScreenBreakage();
			break;
		}

		// update add error chance
		MonoSingleton<Event_Manager>.Instance.UpdateAddErrorChance(breakdown_.breakdown_type_, false);

		// calculate gold
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold += breakdown_.reward_repair_gold_;

		// make reward gold message
		if (breakdown_.reward_repair_gold_ > 0) {
			// A floating gold text appears at the repair button only for a positive reward.
			GameObject move_text_obj = MonoSingleton<Object_Manager>.Instance.Create(Phone_Object_Type.Object_MoveText);
			if (move_text_obj) {
				Vector3 repair_pos = ui_hud_.repair_obj_.transform.localPosition;
				move_text_obj.transform.SetParent(ui_hud_.transform);
				move_text_obj.transform.localPosition = repair_pos;
				move_text_obj.transform.localScale = new Vector3(1f, 1f, 1f);
				MoveText move_text = move_text_obj.GetComponent<MoveText>();
				if (move_text) {
					string gold_text = Welrevan.ConvertGold(breakdown_.reward_repair_gold_);
					move_text.ActiveText(gold_text, MoveTextDirection.Move_Text_Up, 0.5f, Color.yellow, MoveTextEffectType.Coin);
				}
			}
		}

		// update achievement
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_++;
		// The running count of repairs is passed on so breakdown achievements can compare against
		// it.
		MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.BreakDown, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_);

		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 2;

		// clear current breakdown
		breakdown_.ResetBreakdown();
	}

	/// <summary>
	/// Sets the flooding flag, schedules the automatic repair after the event's timeout and
	/// attaches a water effect.
	/// </summary>
	public void OnFlooding() {
		AddPhoneState(Phone_State.Phone_Flooding_State);
		// AutoRepair is invoked by name, so renaming that method stops automatic repair.
		Invoke("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(BreakdownType.Board_Flooding));
		if (water_effect_key_ > 0) {
			MonoSingleton<Object_Manager>.Instance.DeleteObject(water_effect_key_);
		}
		water_effect_key_ = MonoSingleton<Object_Manager>.Instance.AttachEffect(Phone_Object_Type.Object_Effect_Water, gameObject);
	}

	/// <summary>
	/// Sets the screen-breakage flag, blocks input to the modules and battery, attaches the broken
	/// effect and schedules the automatic repair.
	/// </summary>
	public void OnScreenBreakage() {
		AddPhoneState(Phone_State.Phone_Screen_Breakage_State);

		// activate broken image
		GameObject module_object = GameObject.FindWithTag("Modules");
		// Turning off blocksRaycasts on the object tagged Modules stops taps from reaching the
		// modules while the screen is broken.
		if (module_object) {
			CanvasGroup canvas_group = module_object.GetComponent<CanvasGroup>();
			if (canvas_group) {
				canvas_group.blocksRaycasts = false;
			}
		}

		// The battery is blocked the same way; RepairScreenBreakage turns both back on.
		CanvasGroup battery_canvas_group = battery_.GetComponent<CanvasGroup>();
		if (battery_canvas_group) {
			battery_canvas_group.blocksRaycasts = false;
		}
		if (broken_effect_key_ > 0) {
			MonoSingleton<Object_Manager>.Instance.DeleteObject(broken_effect_key_);
		}
		broken_effect_key_ = MonoSingleton<Object_Manager>.Instance.AttachEffect(Phone_Object_Type.Object_Effect_Broken, gameObject);
		Invoke("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime(BreakdownType.Board_Screen_Breakage));
	}

	/// <summary>
	/// Undoes OnScreenBreakage: clears the flag, removes the broken effect and lets input reach the
	/// modules and battery again.
	/// </summary>
	private void RepairScreenBreakage() {
		SubPhoneState(Phone_State.Phone_Screen_Breakage_State);
		if (broken_effect_key_ > 0) {
			MonoSingleton<Object_Manager>.Instance.DeleteObject(broken_effect_key_);
		}
		broken_effect_key_ = 0;

		// deactivate broken image
		GameObject module_object = GameObject.FindWithTag("Modules");
		if (module_object) {
			CanvasGroup canvas_group = module_object.GetComponent<CanvasGroup>();
			if (canvas_group) {
				canvas_group.blocksRaycasts = true;
			}
		}

		CanvasGroup battery_canvas_group = battery_.GetComponent<CanvasGroup>();
		if (battery_canvas_group) {
			battery_canvas_group.blocksRaycasts = true;
		}
	}

	/// <summary>
	/// boardimages exists only after the load coroutine has created the board prefab.
	/// </summary>
	public void EnableBoosterLineEffect() {
		boardimages.ShowBoardBoosterLine = true;
	}

	public void DisableBoosterLineEffect() {
		boardimages.ShowBoardBoosterLine = false;
	}

	public void UpdateLevelText(string level) {
		ui_hud_.UpdateLevel(level);
	}

	/// <summary>
	/// Advances at most one level per call, so an experience jump across several thresholds moves
	/// up one level now and one more on each later experience change.
	/// </summary>
	public void UpdateLevelUP() {
		// Only acts during normal play.
		if (MonoSingleton<GameState>.Instance.CurrentState != Game_State.InGame_Game) {
			return;
		}

		string level_format = string.Empty;
		string level_words = string.Empty;
		// When no level is cached, it is looked up from the experience total and the HUD text is
		// refreshed without a popup or reward.
		if (null == level_data_ || 0 == level_data_.key_) {
			MonoSingleton<Game_Data_Manager>.Instance.GetLevelData(Current_Exp, out level_data_);
			if (null == level_data_) {
				return;
			}

			level_format = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("hud_level_title");
			level_words = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(level_data_.title_);
			Singleton<CommonValue>.Instance.ClearString();
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(level_format, level_data_.key_, level_words);
			UpdateLevelText(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());
		}
		
		// At the maximum level nothing more happens.
		if (level_data_.key_ == MonoSingleton<Game_Data_Manager>.Instance.Max_Level) {
			return;
		}

		// A level is passed only when experience is strictly above its exp_ threshold.
		if (Current_Exp <= level_data_.exp_) {
			return;
		}
		Level_Data prev_level_data = level_data_;
		// The previous level is kept so the popup can show the step from old to new.
		level_data_ = MonoSingleton<Game_Data_Manager>.Instance.GetLevelData(level_data_.key_ + 1);
		if (null == level_data_) {
			return;
		}

		level_format = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("hud_level_title");
		level_words = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue(level_data_.title_);
		Singleton<CommonValue>.Instance.ClearString();
		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(level_format, level_data_.key_, level_words);
		UpdateLevelText(Singleton<CommonValue>.Instance.my_stringbuilder_.ToString());

		MonoSingleton<UI_Manager>.Instance.popup_levelup_.OpenPopup(prev_level_data, level_data_);
		// A gem reward goes through Current_Have_Gem, so it is logged and shown on the HUD.
		if (level_data_.gem_reward_ > 0) {
			Current_Have_Gem += level_data_.gem_reward_;
		}
	}

	/// <summary>
	/// Sends the gem count to the purchaser when one is assigned.
	/// </summary>
	public void GemChangedLog(long gem_count = -1) {
		if (null == inapp_purchaser_) {
			return;
		}
		// A positive count is sent as given; 0 or less, including the default of -1, sends the
		// current balance.
		if (gem_count > 0) {
			inapp_purchaser_.UpdateChangeGem(gem_count);
		} else {
			inapp_purchaser_.UpdateChangeGem(Current_Have_Gem);
		}
	}
}
