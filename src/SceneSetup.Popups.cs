/*
 * Provides the shared builders for captions, popups and list views, registers the three list-row
 * templates, and lays out every in-game popup on the popup canvas. Each popup's labels, images and
 * button handlers are stored in its fields, and the popup itself is stored on UI_Manager. List
 * views look up their row templates by name under Prefabs/UI/ at build time, so
 * BuildListItemPrefabs has to register them before any ListOf call uses them.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneSetup
{
	/// <summary>
	/// A Label with a LocalizedText added, whose key picks the shown string.
	/// </summary>
	static LocalizedText Caption( string name, Transform parent, string key )
	{
		LocalizedText caption = Label( name, parent ).gameObject.AddComponent<LocalizedText>();
		caption.key = key;
		return caption;
	}

	/// <summary>
	/// Passes false as Node's active flag, adds a CanvasGroup, then returns the requested
	/// component.
	/// </summary>
	static T Popup<T>( string name, Transform parent ) where T : Component
	{
		GameObject go = Node( name, parent, false );
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	const string ListItemPath = "Prefabs/UI/";

	/// <summary>
	/// Rows go under Items inside a ScrollView child; item_prefab_ is the template registered under
	/// Prefabs/UI/ plus the item name.
	/// </summary>
	static T ListOf<T>( string name, Transform parent, string item, bool active = true ) where T : ListView
	{
		T list = Node( name, parent, active ).AddComponent<T>();
		list.items_ = Node( "Items", Node( "ScrollView", list.transform ).transform );
		list.item_prefab_ = Resources.Load( ListItemPath + item ) as GameObject;
		return list;
	}

	// The list rows that ListOf loads by name.
	static void BuildListItemPrefabs()
	{
		// Template roots have no parent and pass false as the active flag.
		GameObject go = Node( "ListViewItem", null, false );
		ListViewItem item = go.AddComponent<ListViewItem>();
		item.icon_ = Picture( "Icon", go.transform );
		item.imgs_ = Generations( "Icons", go.transform, 10 );
		item.name_ = Label( "Name", go.transform );
		item.gold_ = Label( "Gold", go.transform );
		// Registered by the root's name, which is the name that ListOf callers pass as item.
		Resources.RegisterPrefab( ListItemPath + go.name, go );

		go = Node( "ListViewTextItem", null, false );
		ListViewTextItem text_item = go.AddComponent<ListViewTextItem>();
		text_item.title_text_ = Label( "Title", go.transform );
		text_item.value_text_ = Label( "Value", go.transform );
		Resources.RegisterPrefab( ListItemPath + go.name, go );

		go = Node( "ListViewTextHelpItem", null, false );
		ListViewTextHelpItem help_item = go.AddComponent<ListViewTextHelpItem>();
		help_item.img_ = Generations( "Icon", go.transform );
		help_item.title_text_ = Label( "Title", go.transform );
		help_item.description_text_ = Label( "Description", go.transform );
		// The help row's Close button calls the handler of the ListViewTextHelpItem on this
		// template.
		Press( "Close", go.transform, help_item.onClickClose );
		Resources.RegisterPrefab( ListItemPath + go.name, go );
	}

	/// <summary>
	/// The popup layer on parent, the canvas tagged popup_canvas: UI_Manager and its popups as
	/// direct children (Module finds Module_Info_Popup there), hidden, each popup's back panel
	/// just below it.
	/// </summary>
	static UI_Manager BuildPopups( Transform parent )
	{
		// UI_Manager goes on the canvas object itself, and every popup below is a direct child of
		// it.
		UI_Manager ui = parent.gameObject.AddComponent<UI_Manager>();

		// tutorial: the window stays active, its pages and buttons wait for OpenTutorial
		GameObject tutorial = Node( "TutorialWindow", parent );
		TutorialWindow tw = ui.tutorial_ = tutorial.AddComponent<TutorialWindow>();
		// Page keys are built as "tutorial_page_0" plus i + 1, so i = 0 gives tutorial_page_01 and
		// i = 2 gives tutorial_page_03.
		tw.pages = new GameObject[3];
		for( int i = 0; i < tw.pages.Length; ++i )
		{
			tw.pages[i] = Node( "Page" + ( i + 1 ), tutorial.transform, false );
			Caption( "Text", tw.pages[i].transform, "tutorial_page_0" + ( i + 1 ) );
		}
		// The Before and Next buttons are passed false, so they start out that way until the
		// tutorial opens.
		tw.before = Press( "Before", tutorial.transform, tw.OnBefore, false );
		Caption( "Text", tw.before.transform, "tutorial_before" );
		tw.next = Press( "Next", tutorial.transform, tw.OnNext, false );
		Caption( "Text", tw.next.transform, "tutorial_next" );

		// The help board is passed active false and uses ListViewTextHelpItem rows, which must
		// already be registered.
		ui.help_board_ = ListOf<ListViewHelpBoard>( "HelpBoard", parent, "ListViewTextHelpItem", false );

		// level up
		LevelUpPopup lv = ui.popup_levelup_ = Popup<LevelUpPopup>( "LevelUpPopup", parent );
		// The level label and list are placed under the Guide RectTransform, not directly under
		// the popup.
		lv.popup_guide_ = Node( "Guide", lv.transform ).transform as RectTransform;
		lv.text_level_ = Label( "Level", lv.popup_guide_ );
		lv.list_view_ = ListOf<ListView>( "List", lv.popup_guide_, "ListViewTextItem" );

		// module info, found by name under popup_canvas
		Image back = Picture( "ModuleInfoBack", parent, false );
		ModuleInfoPopup mi = ui.popup_module_info = Popup<ModuleInfoPopup>( "Module_Info_Popup", parent );
		Transform t = mi.transform;
		mi.popup_back_ = back;
		mi.imgs_ = Generations( "Generation", t );
		mi.module_image_ = Picture( "ModuleImage", t );
		mi.module_name_text_ = Label( "Name", t );
		mi.module_level_text = Label( "Level", t );
		mi.current_reward_gold_text_ = Label( "CurrentReward", t );
		mi.description_text_ = Label( "Description", t );
		mi.need_gold_text_ = Label( "NeedGold", t );
		mi.reward_gold_text_ = Label( "RewardGold", t );
		mi.reward_tp_text_ = Label( "RewardTp", t );
		mi.upgrade_text = Label( "UpgradeText", t );
		mi.upgrade_button_ = Press( "Upgrade", t, mi.OnClickUpgrade );
		// Upgrade, Change and Buy all call OnClickUpgrade.
		mi.change_button_ = Press( "Change", t, mi.OnClickUpgrade );
		mi.buy_button_ = Press( "Buy", t, mi.OnClickUpgrade );
		Caption( "Text", Press( "Close", t, mi.HidePopup ).transform, "popup_close" );

		// battery info
		back = Picture( "BatteryInfoBack", parent, false );
		BatteryInfoPopup bi = ui.popup_battery_ = Popup<BatteryInfoPopup>( "BatteryInfoPopup", parent );
		t = bi.transform;
		bi.popup_back_ = back;
		bi.imgs_ = Generations( "Generation", t );
		bi.text_name_ = Label( "Name", t );
		bi.text_grade_ = Label( "Grade", t );
		bi.text_capacity_ = Label( "Capacity", t );
		bi.next_text_obj_ = Node( "NextInfo", t );
		bi.text_next_ = Label( "Title", bi.next_text_obj_.transform );
		bi.text_next_capacity_ = Label( "Capacity", bi.next_text_obj_.transform );
		bi.text_next_need_gold_ = Label( "NeedGold", bi.next_text_obj_.transform );
		bi.upgrade_button_ = Press( "Upgrade", t, bi.OnClickUpgrade );
		Caption( "Text", bi.upgrade_button_.transform, "module_upgrade" );
		Caption( "Text", Press( "Close", t, bi.HidePopup ).transform, "popup_close" );

		// board change
		back = Picture( "BoardPopupBack", parent, false );
		BoardPopup bp = ui.popup_board = Popup<BoardPopup>( "BoardPopup", parent );
		t = bp.transform;
		bp.popup_back_ = back;
		bp.img_ = Generations( "Generation", t );
		bp.text_generation_ = Label( "Generation", t );
		bp.text_current_content_ = Label( "Current", t );
		bp.text_next_content_ = Label( "Next", t );
		bp.button_ = Press( "Ok", t, bp.OnOk );
		Caption( "Text", bp.button_.transform, "popup_ok" );
		Caption( "Text", Press( "Close", t, bp.HidePopup ).transform, "popup_close" );

		// repair warning
		GameObject warning_back = Node( "WarningPopupBack", parent, false );
		WarningPopup wp = ui.popup_warning = Popup<WarningPopup>( "WarningPopup", parent );
		t = wp.transform;
		wp.popup_back_ = warning_back;
		wp.text_title_ = Label( "Title", t );
		wp.text_content_ = Label( "Content", t );
		wp.text_ad_ = Label( "AdText", t );
		// The OK button carries two ad icons and the popup_repair_ad caption; Cancel calls
		// OnClickNormal.
		Button ok = Press( "Ok", t, wp.OnClickAD );
		wp.ad_images_ = Generations( "AdIcon", ok.transform, 2 );
		wp.text_ok_ = Caption( "Text", ok.transform, "popup_repair_ad" );
		wp.text_cancel_ = Caption( "Text", Press( "Cancel", t, wp.OnClickNormal ).transform, "popup_repair_normal" );

		// offline reward
		back = Picture( "RewardPopupBack", parent, false );
		RewardPopup rp = ui.popup_reward_ = Popup<RewardPopup>( "RewardPopup", parent );
		t = rp.transform;
		rp.popup_back_ = back;
		rp.content_text_ = Label( "Content", t );
		rp.add_gold_text_ = Label( "AddGold", t );
		// Double calls OnClickDoubleReward and carries two ad icons with an unlocalized label;
		// Normal calls OnClickNormalReward.
		Button twice = Press( "Double", t, rp.OnClickDoubleReward );
		rp.ad_images_ = Generations( "AdIcon", twice.transform, 2 );
		rp.ad_text_ = Label( "Text", twice.transform );
		Caption( "Text", Press( "Normal", t, rp.OnClickNormalReward ).transform, "popup_ok" );

		// shared confirm popup
		back = Picture( "NormalPopupBack", parent, false );
		NormalPopup np = ui.popup_normal = Popup<NormalPopup>( "NormalPopup", parent );
		t = np.transform;
		np.popup_back_ = back;
		np.text_title_ = Label( "Title", t );
		np.text_content_ = Label( "Content", t );
		np.text_ad_ = Label( "AdText", t );
		// Yes and YesBlue both call OnClickAD, No and NoBlue both call OnClickNormal, and Ok calls
		// OnOk. Only Yes carries ad icons.
		Button yes = Press( "Yes", t, np.OnClickAD );
		np.images_yes_ad_ = Generations( "AdIcon", yes.transform, 2 );
		np.text_yes_ = Caption( "Text", yes.transform, "popup_yes" );
		np.text_yes_blue_ = Caption( "Text", Press( "YesBlue", t, np.OnClickAD ).transform, "popup_yes" );
		np.text_no_ = Caption( "Text", Press( "No", t, np.OnClickNormal ).transform, "popup_no" );
		np.text_no_blue_ = Caption( "Text", Press( "NoBlue", t, np.OnClickNormal ).transform, "popup_no" );
		np.text_ok_ = Caption( "Text", Press( "Ok", t, np.OnOk ).transform, "popup_ok" );

		// The notice popup has no back panel and no buttons, only its content label.
		NoticeAutoHidePopup notice = ui.popup_notice_ = Popup<NoticeAutoHidePopup>( "NoticeAutoHidePopup", parent );
		notice.text_content_ = Label( "Content", notice.transform );

		return ui;
	}
}
