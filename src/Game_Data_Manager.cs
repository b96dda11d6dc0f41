/*
 * Keeps the player's save data and the level table, and moves that data between JSON strings,
 * encrypted player prefs and the cloud service. Loading takes two steps. LoadSavedGameData fills
 * the two raw JSON strings, either from local prefs at once or later through the two cloud
 * callbacks. Once IsLoadedSaveData is true, LoadGameData parses them into current_game_data_ and
 * fills gaps from the bundled defaults and the current board. Saving goes the other way through
 * SaveGameDataAll, and the vailde_data flag that LoadGameData sets gates both JSON writers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class Game_Data_Manager : MonoSingleton<Game_Data_Manager> 
{
	// 저장하기 전 필수 세팅
	private string game_info_data_; 
	private string game_modules_data_;
	
	
	// 초기 설정 완료
	public bool loaded_info_data_;
	public bool loaded_modules_data_;

	// 저장 완료
	public bool saved_info_data_;
	/// <summary>
	/// A local write sets these flags at once. After a cloud write they stay false here, and
	/// SaveComplete polls until both are true.
	/// </summary>
	public bool saved_modules_data_;
	/// <summary>
	/// SaveComplete reads this flag to choose the failure popup, and SaveGameDataAll clears it
	/// before each save.
	/// </summary>
	public bool saved_data_fail_;

	// 저장 완료 후 팝업
	private bool need_open_popup_;

	// 저장완료후 체크용
	private bool saving_cloud_data_; // 클루드 저장이 왔다갔다 할때 콜루틴 중복 방지
	public bool IsLoadedSaveData
	{
		get { return loaded_info_data_ && loaded_modules_data_; }
	}
	public bool IsSaveAllCompleate
	{
		get { return saved_info_data_ && saved_modules_data_; }
	}
	/// <summary>
	/// Highest key found in the level file, set by LoadLevelUpData. It stays 0 if the file is
	/// missing or has no key above 0.
	/// </summary>
	public int Max_Level { get; set; }
	// 저장 데이터 관련
	public Default_Game_Data default_game_data_;
	public Game_Data current_game_data_ = new Game_Data();
	public Game_Local_Save_Data local_save_data_ = new Game_Local_Save_Data();

	// 레벨 데이터 관련
	public Dictionary<int, Level_Data> level_map_ = new Dictionary<int, Level_Data>();
	
	// 저장 key
	private string save_game_common_data_key_ = "growphone_my_data_v1.5_";
	private string save_game_module_data_key_ = "growphone_modules_data_v1.5_";



	/// <summary>
	/// The level table is loaded once here. A second LoadLevelUpData call would throw on the
	/// repeated keys, because it uses Dictionary.Add.
	/// </summary>
	public void Start()
	{
		LoadLevelUpData();
	}

	/// <summary>
	/// Puts every load and save flag back to its starting value and replaces both data objects with
	/// new ones, so a later LoadSavedGameData starts from nothing.
	/// </summary>
	public void LoadDataClear()
	{
		// for reset
		current_game_data_ = null;
		current_game_data_ = new Game_Data();
		local_save_data_ = null;
		local_save_data_ = new Game_Local_Save_Data();
		
		game_info_data_ = null;
		game_modules_data_ = null;

		loaded_info_data_ = false;
		loaded_modules_data_ = false;

		saved_info_data_ = false;
		saved_modules_data_ = false;
		saved_data_fail_ = false;

		need_open_popup_ = false;

		saving_cloud_data_ = false;
	}

	/// <summary>
	/// Reads the bundled defaults from Resources/Data/SaveData. It returns false if the asset is
	/// missing or does not parse, and then LoadSavedGameData stops before any save data is read.
	/// </summary>
	bool LoadDefaultGameData()
	{
		TextAsset json_file = Resources.Load("Data/SaveData") as TextAsset;
		if( null == json_file)
		{
			return false;
		}

		default_game_data_ = JsonUtility.FromJson<Default_Game_Data>(json_file.text);
		
		if(default_game_data_ == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Builds current_game_data_ from the two JSON strings and needs default_game_data_ already
	/// loaded. Numeric fields holding -1 count as unset and take the default, so a stored 0 is
	/// kept; gold and technical points also seed their accumulated totals. Module entries come from
	/// the save, then from the defaults if none survived, then from the board's slots, each keyed
	/// by module type. It always returns true and marks the data valid for saving.
	/// </summary>
	public bool LoadGameData()
	{
		// 저장된 게임 데이터 로드
		Game_Data loaded_game_data = JsonUtility.FromJson<Game_Data>(game_info_data_);
		// If the string does not parse, the existing current_game_data_ is kept and only its unset
		// fields are filled below.
		if(null != loaded_game_data)
		{
			current_game_data_ = loaded_game_data;
		}

		if (current_game_data_.gold_ == -1)
		{
			current_game_data_.gold_ = default_game_data_.gold_;
			current_game_data_.accumulate_gold_ = default_game_data_.gold_;
		}

		if (current_game_data_.gem_ == -1)
		{
			current_game_data_.gem_ = default_game_data_.gem_;
		}

		if(current_game_data_.have_technical_point_ == -1)
		{
			current_game_data_.have_technical_point_ = default_game_data_.technical_point_;
			current_game_data_.accumulate_techinical_point = default_game_data_.technical_point_;
		}

		if(current_game_data_.board_key_ == -1)
		{
			current_game_data_.board_key_ = default_game_data_.board_key_;
		}

		if(current_game_data_.remain_battery_ == -1)
		{
			current_game_data_.remain_battery_ = default_game_data_.remain_battery_;
		}

		if(current_game_data_.battery_key_ == -1)
		{
			current_game_data_.battery_key_ = default_game_data_.battery_key_;
		}

		// A connect time of zero or less becomes the current time span in seconds. This includes
		// the -1 that Game_Manager.UpdatePlayTime writes when the clock is not ready.
		if (0 >= current_game_data_.last_connect_time_)
		{
			TimeSpan time_span = MonoSingleton<Time_Manager>.Instance.GetSpanTime();
			current_game_data_.last_connect_time_ = time_span.TotalSeconds;
		}


		Save_Modules save_module_info = JsonUtility.FromJson<Save_Modules>(game_modules_data_);
		// 저장하고 있던 module 세팅
		// Board 저장 slot 상태를 기본으로 세팅
		if(null != save_module_info && save_module_info.modules_.Length > 0)
		{

			// Saved entries whose module key Module_Manager does not know are dropped.
			// Dictionary.Add throws if two kept entries share a module type.
			for(int loop_i = 0; loop_i < save_module_info.modules_.Length; loop_i++)
			{
				Save_Module_Data temp_data = save_module_info.modules_[loop_i];
				Module_Info temp_info;
				if(!MonoSingleton<Module_Manager>.Instance.GetModuleInfo(temp_data.module_key_, out temp_info))
				{
					continue;
				}

				current_game_data_.save_module_map_.Add(temp_info.module_type_, temp_data);
			}
		}

		// 기본 defalut_modules 데이터로 설정
		if(current_game_data_.save_module_map_.Count == 0)
		{
			// Defaults are used only when the save gave no usable module, so a partial save is
			// never merged with them.
			int temp_key = 0;
			Module_Info temp_info;

			for (int loop_i = 0; loop_i < default_game_data_.modules_.Length; loop_i++)
			{

				temp_key = default_game_data_.modules_[loop_i].module_key_; ;
				if(!MonoSingleton<Module_Manager>.Instance.GetModuleInfo(temp_key, out temp_info))
				{
					continue;
				}

				current_game_data_.save_module_map_.Add(temp_info.module_type_, default_game_data_.modules_[loop_i]);
			}
		}

		// 보드 장착하고 있는 모듈 세팅
		Board_Info board_info = null;
		// Board slots fill in module types still missing after the two steps above. A slot is
		// skipped if its slot name or its module's type is already a key, and a new entry is
		// active only when the slot is placed.
		if(MonoSingleton<Board_Manager>.Instance.GetBoardInfo(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_, out board_info))
		{
			Board_Slot[] board_slot = null;
			if(MonoSingleton<Board_Manager>.Instance.GetBoardSlots(board_info.generation_, out board_slot))
			{
				Module_Info temp_minfo = null;
				for(int loop_i = 0; loop_i < board_slot.Length; loop_i++)
				{
					Board_Slot temp_bslot = board_slot[loop_i];
					if(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.ContainsKey(temp_bslot.module_slot_name_))
					{
						continue;
					}

					if(!MonoSingleton<Module_Manager>.Instance.GetModuleInfo(temp_bslot.module_key_, out temp_minfo)
						|| MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.ContainsKey(temp_minfo.module_type_))
					{
						continue;
					}
					Save_Module_Data temp_data = new Save_Module_Data(ref temp_minfo);
					temp_data.active_module_slot_ = (byte)(temp_bslot.placed_ == true ? 1 : 0);
					MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.Add(temp_minfo.module_type_, temp_data);
				}
			}
		}

		current_game_data_.vailde_data = true;
		return true;
	}

	/// <summary>
	/// Clears validity first, so nothing is saved until LoadGameData runs again. When signed in
	/// with no stored owner, or with an owner other than the signed-in account, local data is reset
	/// and the cloud load starts; the two callbacks then set the loaded flags instead of this
	/// method. Otherwise both strings come from encrypted prefs at once, and an empty string stands
	/// for a missing save.
	/// </summary>
	public void LoadSavedGameData()
	{
		current_game_data_.vailde_data = false;
		// 기본 게임 데이터 로드
		if (!LoadDefaultGameData())
		{
			return;
		}
		
		//로그인 되어 있을 때
		if (MonoSingleton<GPGSMgr>.Instance.IsLogin)
		{
			// 계정연동 확인 due to 1.6 or 2.0 버젼
			// 앱 최초 실행 or 계정 변경 후 실행
		    if (String.IsNullOrEmpty(local_save_data_.owner_id_) || local_save_data_.owner_id_ != MonoSingleton<GPGSMgr>.Instance.GetIDGPGS())
		    {
		        // 로컬 초기화 후
		        local_save_data_.Reset();
		        
		        // 클라우드에서 가져옴
		        MonoSingleton<GPGSMgr>.Instance.LoadSavedPhoneData();

		        return;
		    }
		}
		
		// 저장된 게임 데이터 로드
		game_info_data_ = EncryptedPlayerPrefs.GetString(save_game_common_data_key_, string.Empty);
		game_modules_data_ = EncryptedPlayerPrefs.GetString(save_game_module_data_key_, string.Empty);

		loaded_info_data_ = true;
		loaded_modules_data_ = true;
	}

	// A failed cloud read keeps this device's own save and records no owner, so the next start reads
	// the cloud again.
	public void PhoneInfoDataCallback(string data, bool success)
	{
		game_info_data_ = success ? data : EncryptedPlayerPrefs.GetString(save_game_common_data_key_, string.Empty);
		loaded_info_data_ = true;

		if (success)
		{
			local_save_data_.owner_id_ = MonoSingleton<GPGSMgr>.Instance.GetIDGPGS();
		}
	}

	/// <summary>
	/// Uses the same fallback as PhoneInfoDataCallback but leaves the owner id alone.
	/// </summary>
	public void PhoneModulesDataCallback(string data, bool success)
	{
		game_modules_data_ = success ? data : EncryptedPlayerPrefs.GetString(save_game_module_data_key_, string.Empty);
		loaded_modules_data_ = true;
	}

	/// <summary>
	/// Returns null while the data is not valid. SaveGameData then skips the local write and leaves
	/// saved_info_data_ false.
	/// </summary>
	public string GameDataToJoson()
	{	//JsonUtility로 c# 인스턴스를 Json으로 바꿔 주는 부분
		if(!current_game_data_.vailde_data)
		{
			return null;
		}

		return JsonUtility.ToJson(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_);
	}

	/// <summary>
	/// Flattens the module map into a Save_Modules array in the dictionary's enumeration order,
	/// because JsonUtility does not serialize dictionaries.
	/// </summary>
	public string ModuleDataToJson()
	{
		if(!current_game_data_.vailde_data)
		{
			return null;
		}

		List<Save_Module_Data> module_list = new List<Save_Module_Data>();
		Dictionary<string, Save_Module_Data>.Enumerator module_enumrator = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.save_module_map_.GetEnumerator();
		
		while (module_enumrator.MoveNext())
		{
			module_list.Add(module_enumrator.Current.Value);
		}

		Save_Modules save_module = new Save_Modules();
		save_module.modules_ = module_list.ToArray();

		string json_str = JsonUtility.ToJson(save_module);
		save_module = null;
		
		return json_str;
	}

	/// <summary>
	/// With invalid data nothing is written, but both saved flags are set so code waiting on
	/// IsSaveAllCompleate does not stall. A cloud request made while a cloud save is still pending
	/// is dropped. Otherwise both parts are written, then the local settings, and SaveComplete
	/// starts; it only waits and shows a popup when cloud_save is true.
	/// </summary>
	public void SaveGameDataAll(bool cloud_save, bool need_open_popup)
	{
		if (!current_game_data_.vailde_data)
		{
			saved_info_data_ = true;
			saved_modules_data_ = true;
			return;
		}

		if (saving_cloud_data_ && cloud_save)
		{//이미 저장 on 진행중 이고 클라우드를 원할 때
			return;
		}

		need_open_popup_ = need_open_popup;
		saving_cloud_data_ = cloud_save;
		saved_data_fail_ = false;
		SaveGameData(cloud_save);
		SaveModulesData(cloud_save);
		local_save_data_.SaveData();
		
		StartCoroutine("SaveComplete");
	}	

	public void SaveGameData(bool cloud_save)
	{
		
		saved_info_data_ = false;
		// The cloud branch hands the write to GPGSMgr and leaves saved_info_data_ false here. When
		// not signed in, a cloud request falls back to the local write.
		if (MonoSingleton<GPGSMgr>.Instance.IsLogin && cloud_save)
		{
			MonoSingleton<GPGSMgr>.Instance.SaveGameData();

			if(MonoSingleton<Board_Manager>.Instance.main_board_)
			{
				MonoSingleton<Board_Manager>.Instance.main_board_.GemChangedLog(-1);
			}
		}
		else
		{
			string js_str = GameDataToJoson();
			if (string.IsNullOrEmpty(js_str))
			{
				return;
			}

			EncryptedPlayerPrefs.SetString(save_game_common_data_key_, js_str);
			saved_info_data_ = true;
		}
	}

	public void SaveModulesData(bool cloud_save)
	{
		saved_modules_data_ = false;
		if (MonoSingleton<GPGSMgr>.Instance.IsLogin && cloud_save)
		{
			MonoSingleton<GPGSMgr>.Instance.SaveModuleData();
		}
		else
		{
			string js_str = ModuleDataToJson();
			if (string.IsNullOrEmpty(js_str))
			{
				return;
			}

			EncryptedPlayerPrefs.SetString(save_game_module_data_key_, js_str);
			saved_modules_data_ = true;
		}
	}
	
	/// <summary>
	/// Loops only for cloud saves, because saving_cloud_data_ is false otherwise. It checks once a
	/// second until both saved flags are true. It then shows the failure popup, or the completion
	/// popup if one was asked for, and clears saving_cloud_data_, which ends the loop and lets the
	/// next cloud save through.
	/// </summary>
	IEnumerator SaveComplete()
	{		
		while(saving_cloud_data_)
		{		
			if(!IsSaveAllCompleate)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}
	
			if(saved_data_fail_)
			{
				MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("save_msg_fail"), 3.0f, Vector3.zero);
			}
			else if(need_open_popup_ == true)
			{			
				MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("save_msg_complete"), 3.0f, Vector3.zero);
			}

			saving_cloud_data_ = false;
		}
	}

	/// <summary>
	/// Fills level_map_ from Resources/Data/LevelData and tracks the highest key in Max_Level. A
	/// missing file or missing level list leaves the map untouched, and a repeated key makes
	/// Dictionary.Add throw.
	/// </summary>
	public void LoadLevelUpData()
	{
		TextAsset json_file = Resources.Load("Data/LevelData") as TextAsset;
		if( null == json_file)
		{
			return;
		}

		Level_Datas level_data = JsonUtility.FromJson<Level_Datas>(json_file.text);
		if(null == level_data || null == level_data.level_)
		{
			return;
		}
		
		for(int loop_i = 0; loop_i < level_data.level_.Length; loop_i++)
		{
			if(level_data.level_[loop_i].key_ > Max_Level)
			{
				Max_Level = level_data.level_[loop_i].key_;
			}
			level_map_.Add(level_data.level_[loop_i].key_, level_data.level_[loop_i]);
		}
	}

	/// <summary>
	/// Walks the map in enumeration order and stops at the first level whose exp_ is at least exp.
	/// For example, with levels at 0, 100 and 250 exp visited in that order and exp 120, it returns
	/// the 250 entry. If no level qualifies, data holds the last entry visited; it stays null when
	/// the map is empty.
	/// </summary>
	public void GetLevelData(int exp, out Level_Data data)
	{
		data = null;
		Dictionary<int, Level_Data>.Enumerator enumerator = level_map_.GetEnumerator();
		while (enumerator.MoveNext())
		{
			data = enumerator.Current.Value;
			if (enumerator.Current.Value.exp_ < exp)
			{
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Direct lookup by level key, which returns null for an unknown level instead of throwing.
	/// </summary>
	public Level_Data GetLevelData(int level)
	{
		if (level_map_.ContainsKey(level))
		{
			return level_map_[level];
		}

		return null;
	}
}
