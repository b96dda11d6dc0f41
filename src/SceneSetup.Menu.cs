/*
 * Builds the in-game slide-out menu in code: four top buttons, then nine sub-popups on the same
 * panel, each filled with its labels, lists and buttons and gathered into MainMenu.sub_popups_.
 * Most buttons are tagged through MenuButtonType with a main and sub menu value pair and get a
 * LocalizedText caption keyed by a localization key. The setting popup's sound, notice and
 * language buttons are the exception: they are wired straight to SettingSubPopupMenu handlers.
 * List views take their rows from templates registered elsewhere by name, so those must exist
 * before this builder runs.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneSetup
{
	/// <summary>
	/// Adds the MenuButtonType with both values and a child caption named Text; the Etc popup's
	/// login lookup depends on that caption being there.
	/// </summary>
	static void MenuType( GameObject go, MainMenu_Button_Value menu, SubMenu_Button_Value sub, string key )
	{
		MenuButtonType type = go.AddComponent<MenuButtonType>();
		type.menu_value_ = menu;
		type.menu_sub_value_ = sub;
		Caption( "Text", go.transform, key );
	}

	// MenuButtonType adds its own click listener in Start.
	static Button MenuPress( string name, Transform parent, MainMenu_Button_Value menu, SubMenu_Button_Value sub, string key )
	{
		// No handler is passed to Press here, so the click goes only through MenuButtonType.
		Button button = Press( name, parent, null );
		MenuType( button.gameObject, menu, sub, key );
		return button;
	}

	/// <summary>
	/// Every toggle is tagged as a Setting item, and it joins the parent's ToggleGroup. The group
	/// must therefore be added before the toggles are made, as the language and quality popups do.
	/// </summary>
	static Toggle MenuToggle( string name, Transform parent, SubMenu_Button_Value sub, string key )
	{
		Toggle toggle = Node( name, parent ).AddComponent<Toggle>();
		toggle.group = parent.GetComponent<ToggleGroup>();
		MenuType( toggle.gameObject, MainMenu_Button_Value.Setting, sub, key );
		return toggle;
	}

	/// <summary>
	/// Creates the node through Node with false in the same slot that ListOf fills from its active
	/// parameter, so every sub-popup starts out that way.
	/// </summary>
	static T SubMenu<T>( string name, Transform parent, SubMenuPopup type ) where T : SubPopupMenu
	{
		T popup = Node( name, parent, false ).AddComponent<T>();
		popup.popup_menu_type_ = type;
		return popup;
	}

	/// <summary>
	/// The slide-out main menu, hidden until the game state shows the in-game UI. It has no Image,
	/// so Open keeps it enabled to take the tap or swipe that closes it.
	/// </summary>
	static MainMenu BuildMainMenu( Transform parent )
	{
		GameObject root = Node( "MainMenu", parent, false );
		MainMenu menu = root.AddComponent<MainMenu>();
		GameObject panel = menu.move_target_ = Node( "MenuPanel", root.transform, false );
		panel.transform.localPosition = new Vector3( -724f, 0f, 0f );
		Transform p = panel.transform;

		// Top-level buttons carry RESET as their sub value; the sub-popup buttons below carry
		// their own item value.
		MenuPress( "History", p, MainMenu_Button_Value.History, SubMenu_Button_Value.RESET, "menu_history" );
		MenuPress( "Status", p, MainMenu_Button_Value.Status, SubMenu_Button_Value.RESET, "menu_status" );
		MenuPress( "Setting", p, MainMenu_Button_Value.Setting, SubMenu_Button_Value.RESET, "menu_setting" );
		MenuPress( "Etc", p, MainMenu_Button_Value.Etc, SubMenu_Button_Value.RESET, "menu_etc" );

		// Sub-popups are children of the moving panel, not of the menu root, so they slide with
		// it.
		SubPopupMenu history = SubMenu<SubPopupMenu>( "HistoryMenu", p, SubMenuPopup.SubMenuPopup_History );
		Transform t = history.transform;
		MenuPress( "Ranking", t, MainMenu_Button_Value.History, SubMenu_Button_Value.Ranking, "menu_ranking" );
		MenuPress( "Achievement", t, MainMenu_Button_Value.History, SubMenu_Button_Value.Achievement, "menu_achievement" );
		MenuPress( "Close", t, MainMenu_Button_Value.History, SubMenu_Button_Value.Close, "popup_close" );

		SubPopupMenu status = SubMenu<SubPopupMenu>( "StatusMenu", p, SubMenuPopup.SubMenuPopup_Status );
		t = status.transform;
		MenuPress( "PhoneInfo", t, MainMenu_Button_Value.Status, SubMenu_Button_Value.PhoneInfo, "menu_board_info" );
		MenuPress( "DevelopInfo", t, MainMenu_Button_Value.Status, SubMenu_Button_Value.DevelopInfo, "menu_develop_history" );
		MenuPress( "Close", t, MainMenu_Button_Value.Status, SubMenu_Button_Value.Close, "popup_close" );

		BoardInfoPopup board = SubMenu<BoardInfoPopup>( "BoardInfoPopup", p, SubMenuPopup.SubMenuPopup_BoardInfo );
		t = board.transform;
		board.generation_img_ = Generations( "Generation", t );
		board.name_text_ = Label( "Name", t );
		board.sub_text_ = Label( "Sub", t );
		// ListOf loads the row template by name when it runs, so ListViewItem must already be
		// registered under Prefabs/UI/.
		board.list_view_ = ListOf<ListView>( "List", t, "ListViewItem" );
		// Board info and develop history close with their own sub values, Close_BoardInfo and
		// Close_DevelopHistory, instead of the plain Close used by the history, status, setting
		// and etc popups.
		MenuPress( "Close", t, MainMenu_Button_Value.Status, SubMenu_Button_Value.Close_BoardInfo, "popup_close" );

		DelvelopHistoryPopup develop = SubMenu<DelvelopHistoryPopup>( "DevelopHistoryPopup", p, SubMenuPopup.SubMenuPopup_Develop_History );
		develop.list_view_ = ListOf<ListView>( "List", develop.transform, "ListViewTextItem" );
		MenuPress( "Close", develop.transform, MainMenu_Button_Value.Status, SubMenu_Button_Value.Close_DevelopHistory, "popup_close" );

		SettingSubPopupMenu setting = SubMenu<SettingSubPopupMenu>( "SettingMenu", p, SubMenuPopup.SubMenuPopup_Setting );
		t = setting.transform;
		// On and off buttons share one handler per pair, OnClickSound for sound and
		// OnClickNotication for notices, and each gets its own caption.
		setting.sound_on_button = Press( "SoundOn", t, setting.OnClickSound );
		Caption( "Text", setting.sound_on_button.transform, "menu_sound_on" );
		setting.sound_off_button = Press( "SoundOff", t, setting.OnClickSound );
		Caption( "Text", setting.sound_off_button.transform, "menu_sound_off" );
		setting.notice_on_button = Press( "NoticeOn", t, setting.OnClickNotication );
		Caption( "Text", setting.notice_on_button.transform, "menu_notice_on" );
		setting.notice_off_button = Press( "NoticeOff", t, setting.OnClickNotication );
		Caption( "Text", setting.notice_off_button.transform, "menu_notice_off" );
		// Language opens through SettingSubPopupMenu.OnClickLangaue, while Quality goes through
		// MenuButtonType with Qulity_Option.
		Caption( "Text", Press( "Language", t, setting.OnClickLangaue ).transform, "menu_language" );
		MenuPress( "Quality", t, MainMenu_Button_Value.Setting, SubMenu_Button_Value.Qulity_Option, "menu_quality" );
		MenuPress( "Close", t, MainMenu_Button_Value.Setting, SubMenu_Button_Value.Close, "popup_close" );

		LanguageSubPopup language = SubMenu<LanguageSubPopup>( "LanguageMenu", p, SubMenuPopup.SubMenuPopup_Lang );
		t = language.transform;
		language.gameObject.AddComponent<ToggleGroup>();
		// Toggles are listed Korean, English, Japanese, the same order as ELanguage's values 0, 1
		// and 2.
		language.languages = new Toggle[] {
			MenuToggle( "Korean", t, SubMenu_Button_Value.Language_Korea, "language_korean" ),
			MenuToggle( "English", t, SubMenu_Button_Value.Language_English, "language_english" ),
			MenuToggle( "Japanese", t, SubMenu_Button_Value.Language_Japan, "language_japanese" ) };
		MenuPress( "Close", t, MainMenu_Button_Value.Setting, SubMenu_Button_Value.Close_Lang, "popup_close" );

		GraphicInfoPopup quality = SubMenu<GraphicInfoPopup>( "QualityMenu", p, SubMenuPopup.SubMenuPopup_Qulity );
		t = quality.transform;
		quality.gameObject.AddComponent<ToggleGroup>();
		quality.graphics_ = new Toggle[] {
			MenuToggle( "High", t, SubMenu_Button_Value.Qulity_Hi, "menu_quality_high" ),
			MenuToggle( "Low", t, SubMenu_Button_Value.Qulity_Low, "menu_quality_low" ) };
		MenuPress( "Close", t, MainMenu_Button_Value.Setting, SubMenu_Button_Value.Close_Qulity, "popup_close" );

		EtcSubPopupMenu etc = SubMenu<EtcSubPopupMenu>( "EtcMenu", p, SubMenuPopup.SubMenuPopup_Etc );
		t = etc.transform;
		MenuPress( "Help", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Help, "menu_help" );
		// The login caption is the LocalizedText that MenuType added. Passing true lets
		// GetComponentInChildren find it even while the popup is inactive.
		etc.login_text_ = MenuPress( "Login", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Login, "menu_etc_login" ).GetComponentInChildren<LocalizedText>( true );
		MenuPress( "Save", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Save, "menu_save" );
		MenuPress( "Load", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Load, "menu_load" );
		MenuPress( "Review", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Review, "menu_review" );
		MenuPress( "Close", t, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Close, "popup_close" );

		HelpSubPopup help = SubMenu<HelpSubPopup>( "HelpMenu", p, SubMenuPopup.SubMenuPopup_Help );
		help.list_view_ = ListOf<ListView>( "List", help.transform, "ListViewItem" );
		MenuPress( "Close", help.transform, MainMenu_Button_Value.Etc, SubMenu_Button_Value.Close_Help, "popup_close" );

		// Nine entries: every sub-popup built above, including board info and develop history.
		menu.sub_popups_ = new SubPopupMenu[] { history, status, board, develop, setting, language, quality, etc, help };
		return menu;
	}
}
