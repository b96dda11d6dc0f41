/*
 * Routes a clicked button, or a toggle switched on, to the action for its pair of values.
 * menu_value_ picks one of four category handlers, and menu_sub_value_ picks the action inside it.
 * A RESET sub-value opens the category's own popup through MainMenu.ShowSubMenu. Other values open
 * or close nested popups, change saved language or quality settings, or run login, cloud save,
 * load and review prompts. The Save, Load and Review prompts share one popup, and the callback
 * stored on it decides what the answer triggers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RESET marks a top-level category button; every other value is an action handled inside one
/// category's switch, and a value that no switch lists does nothing.
/// </summary>
public enum SubMenu_Button_Value
{RESET, 
	Ranking, Achievement, Close, PhoneInfo, ModuleInfo, DevelopInfo, Close_Status, Close_BoardInfo, Close_DevelopHistory, Close_Help,
	Language_English, Language_Korea, Language_Japan, Qulity_Option, Qulity_Hi, Qulity_Low, Close_Lang, Close_Qulity, Help, Login, Save, Load, Review
}

public class MenuButtonType : MonoBehaviour 
{
	public MainMenu_Button_Value menu_value_;
	public SubMenu_Button_Value menu_sub_value_;

	// Use this for initialization
	void Start () 
	{
		// A GameObject may carry a Button, a Toggle or both; each component present is wired to
		// the same OnClick path.
		var bt = GetComponent<Button> ();
		if (bt) 
		{
			bt.onClick.AddListener (OnClick);
		}

		var tg = GetComponent<Toggle> ();
		if (tg) 
		{
			tg.onValueChanged.AddListener (OnChanged);
		}	
	}

	public void OnChanged(bool value)
	{
		// Only a toggle turning on acts, so switching a toggle off never repeats the action.
		if (!value)
			return;
		
		OnClick ();
	}

	public void OnClick()
	{
		// menu_value_ values outside these four cases are ignored.
		switch (menu_value_) 
		{
		case MainMenu_Button_Value.History:
			OnClickHistory ();
			break;

		case MainMenu_Button_Value.Status:
			OnClickStatus ();
			break;

		case MainMenu_Button_Value.Setting:
			OnClickSetting ();
			break;

		case MainMenu_Button_Value.Etc:
			OnClickETC ();
			break;
		}
	}

	#region 플레이어 정보 버튼
	void OnClickHistory()
	{
		if (menu_sub_value_ == SubMenu_Button_Value.RESET)
		{
			// 전적, 업적을 보여준다.
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_History);

		}

		// No case matches RESET, so a category button only opens its popup and does nothing more.
		switch (menu_sub_value_) 
		{
		// 리더보드 보여주기
		case SubMenu_Button_Value.Ranking:
			{
				MonoSingleton<AchievementsMgr>.Instance.ShowLeaderboardUI();
			}
			break;

		case SubMenu_Button_Value.Achievement:
			{
				MonoSingleton<AchievementsMgr>.Instance.ShowAhievementsBoard ();
			}
			break;

		// 닫기
		case SubMenu_Button_Value.Close:
			// Close hides only the History popup; the main menu stays open.
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_History);
			break;
		}
	}
	#endregion

	#region 게임 상태 버튼
	void OnClickStatus()
	{
		if (menu_sub_value_ == SubMenu_Button_Value.RESET)
		{
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Status);
		}

		switch (menu_sub_value_) 
		{
		case SubMenu_Button_Value.PhoneInfo:
			// ShowSubMenu closes every other registered popup, so opening board info also hides
			// the status popup.
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_BoardInfo);
			break;
			
		case SubMenu_Button_Value.Close_BoardInfo:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_BoardInfo);
			break;
			
		case SubMenu_Button_Value.ModuleInfo:
			break;
			
		case SubMenu_Button_Value.DevelopInfo:
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Develop_History);
			break;
			
		case SubMenu_Button_Value.Close_DevelopHistory:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Develop_History);
			break;
		// Close means a different popup in each category handler; here it is the Status popup.
		case SubMenu_Button_Value.Close:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Status);
			break;
		}
	}
	#endregion

	#region 환경 설정 버튼
	void OnClickSetting()
	{
		if (menu_sub_value_ == SubMenu_Button_Value.RESET)
		{
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Setting);
		}

		switch (menu_sub_value_) 
		{
		case SubMenu_Button_Value.Language_English:
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ = (int)Langauge_Type.English;
			// Clearing the shared popup's callback keeps a leftover Save, Load or Review handler
			// from running when this notice is answered.
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;

			string title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_title");
			string msg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_msg");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (title, msg);
			break;
		case SubMenu_Button_Value.Language_Korea:
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ = (int)Langauge_Type.Korean;
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;

			// Each language case uses its own variable names because all case sections of a switch
			// share one scope, so a second title would not compile; the Etc handler avoids this
			// with braced blocks.
			string ko_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_title");
			string ko_msg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_msg");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (ko_title, ko_msg);
			break;
			
		case SubMenu_Button_Value.Language_Japan:
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.selected_language_ = (int)Langauge_Type.Japan;
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;

			string ja_title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_title");
			string ja_msg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("game_option_notice_msg");
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (ja_title, ja_msg);
			break;

		case SubMenu_Button_Value.Qulity_Option:
			MonoSingleton<MainMenu>.Instance.ShowSubMenu (SubMenuPopup.SubMenuPopup_Qulity);
			break;

		case SubMenu_Button_Value.Qulity_Hi:
			// High and low differ only in the stored flag; both then call UpdateGameQulity.
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.qulity_high_ = true;
			MonoSingleton<Game_Manager>.Instance.UpdateGameQulity ();
			break;

		case SubMenu_Button_Value.Qulity_Low:
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.qulity_high_ = false;
			MonoSingleton<Game_Manager>.Instance.UpdateGameQulity ();
			break;
		case SubMenu_Button_Value.Close:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Setting);
			break;

		case SubMenu_Button_Value.Close_Lang:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Lang);
			break;
		case SubMenu_Button_Value.Close_Qulity:
			MonoSingleton<MainMenu>.Instance.CloseSubMenu(SubMenuPopup.SubMenuPopup_Qulity);
			break;
		}
	}
	#endregion 

	#region 기타 정보 버튼

	void OnClickETC()
	{
		if (menu_sub_value_ == SubMenu_Button_Value.RESET)
		{
			MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Etc);
		}

		switch (menu_sub_value_) 
		{
		case SubMenu_Button_Value.Help:
			{
				MonoSingleton<MainMenu>.Instance.ShowSubMenu(SubMenuPopup.SubMenuPopup_Help);
			}
			break;

		case SubMenu_Button_Value.Login:
			{
				// The same button logs out when signed in and logs in otherwise.
				if (MonoSingleton<GPGSMgr>.Instance.IsLogin)
				{
					MonoSingleton<GPGSMgr>.Instance.Logout ();
				}
				else
				{
					MonoSingleton<GPGSMgr>.Instance.Login ();
				}
			}
			break;

		case SubMenu_Button_Value.Save:
			{
				// The callback is stored on the shared popup before it opens and receives the
				// answer as a bool; OnClickSave ignores false.
				MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = OnClickSave;
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_save_title");
				var message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_save_msg");
				MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (title, message, Popup_Button_Type.Button_Two, "popup_yes", "popup_no");
			}
			break;

		case SubMenu_Button_Value.Load:
			{
				MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = OnClickLoad;
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_load_title");
				var message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_load_msg");
				MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (title, message, Popup_Button_Type.Button_Two, "popup_yes", "popup_no");
			}
			break;
		case SubMenu_Button_Value.Review:
			{
				MonoSingleton<UI_Manager> .Instance.popup_normal.ad_onclicked_ = OnClickReview;
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_review_title");
				var message = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_review_desc");
				MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup (title, message, Popup_Button_Type.Button_Two, "popup_review_btn","popup_cancel");
			}
			break;
			
		case SubMenu_Button_Value.Close:
			{
				MonoSingleton<MainMenu>.Instance.CloseSubMenu (SubMenuPopup.SubMenuPopup_Etc);
			}
			break;

		case SubMenu_Button_Value.Close_Help:
			{
				MonoSingleton<MainMenu>.Instance.CloseSubMenu (SubMenuPopup.SubMenuPopup_Help);
			}
			break;
		}
	}

	public void OnClickReview(bool review)
	{
		// A false answer does nothing; only a true answer calls Application.OpenURL with the
		// review address.
		if (!review)
			return;

		Application.OpenURL ("https://review.example/app");
	}

	public void OnClickSave(bool save)
	{
		if (!save)
			return;

		// Without a network connection the save stops with a notice, and no sign-in is attempted.
		if (false == Welrevan.IsConnectedNetwork ()) 
		{
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("save_network_fail"), 3.0f, Vector3.zero);
			return;
		}

		if (MonoSingleton<GPGSMgr>.Instance.IsLogin)
		{
			OnSave ();
		}
		else
		{
			// When not signed in, the save waits for the login callback and runs only if that
			// callback reports success; a failed login shows a notice instead.
			MonoSingleton<GPGSMgr>.Instance.Login ((bool sucees)=> {
				if(sucees)
				{
					OnSave();
				}
				else
				{
					MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("save_msg_fail"), 3.0f, Vector3.zero);
					return;
				}
			});
		}
	}

	public void OnSave()
	{
		MonoSingleton<Game_Data_Manager>.Instance.SaveGameDataAll (true, true);
	}

	public void OnClickLoad(bool load)
	{
		if (!load)
			return;

		if (false == Welrevan.IsConnectedNetwork ()) 
		{
			MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("load_network_fail"), 3.0f, Vector3.zero);
			return;
		}

		// Same order as OnClickSave: network check first, then sign-in if needed. OnReload runs
		// directly when already signed in, or after a successful login.
		if (!MonoSingleton<GPGSMgr>.Instance.IsLogin) 
		{
			MonoSingleton<GPGSMgr>.Instance.Login ((bool sucees)=> {
				if(sucees)
				{
					MonoSingleton<Game_Manager>.Instance.OnReload();
				}
				else
				{
					MonoSingleton<UI_Manager>.Instance.popup_notice_.OpenPopup(MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("load_msg_fail"), 3.0f, Vector3.zero);
					return;
				}
			});
		}
		else
		{
			MonoSingleton<Game_Manager>.Instance.OnReload();
		}
	}
	#endregion 
}
