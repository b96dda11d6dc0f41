/*
 * Builds the whole game scene in code: small helpers create RectTransform nodes with Text, Image,
 * Button and other UI components, and Build stores each created component in the fields of the
 * game scripts. Build registers the prefabs with Resources first, because the main board loads the
 * module prefab by path. The manager, popup, intro and in-game roots are created inactive, then
 * filled and linked, and only then activated together, so every component wakes with its
 * references already set. BuildMainBoard, BuildBattery, BuildHud and Booster each return the piece
 * they build, so the caller can store it on the owning script.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene and the prefabs that the editor would have made: every object, component,
/// reference, name, tag and button wiring that the scripts look up.
/// </summary>
public static partial class SceneSetup
{
	/// <summary>
	/// Every UI node gets a RectTransform from the start, and SetSize relies on this. SetParent
	/// with false keeps the new node's local position and scale rather than converting from world
	/// space; a null parent leaves the node at the scene root. Components added while the node or
	/// an ancestor is inactive do not wake until it is activated.
	/// </summary>
	static GameObject Node( string name, Transform parent, bool active = true )
	{
		GameObject go = new GameObject( name, typeof( RectTransform ) );
		if( parent != null )
			go.transform.SetParent( parent, false );
		go.SetActive( active );
		return go;
	}

	static Text Label( string name, Transform parent )
	{
		return Node( name, parent ).AddComponent<Text>();
	}

	static Image Picture( string name, Transform parent, bool active = true )
	{
		return Node( name, parent, active ).AddComponent<Image>();
	}

	/// <summary>
	/// Names run from prefix1 to prefix plus count in array order; for example, prefix G with count
	/// 5 gives G1 to G5, and count 0 gives an empty array.
	/// </summary>
	static Image[] Pictures( string prefix, Transform parent, int count )
	{
		Image[] images = new Image[count];
		for( int i = 0; i < count; ++i )
			images[i] = Picture( prefix + ( i + 1 ), parent );
		return images;
	}

	/// <summary>
	/// A null onClick leaves the button with no listener, and active false creates the button
	/// hidden.
	/// </summary>
	static Button Press( string name, Transform parent, UnityEngine.Events.UnityAction onClick, bool active = true )
	{
		Button button = Node( name, parent, active ).AddComponent<Button>();
		if( onClick != null )
			button.onClick.AddListener( onClick );
		return button;
	}

	/// <summary>
	/// The cast gives null for an object with a plain Transform, and the next line then throws, so
	/// pass only objects made by Node.
	/// </summary>
	static RectTransform SetSize( Component c, float w, float h )
	{
		RectTransform rt = c.transform as RectTransform;
		rt.sizeDelta = new Vector2( w, h );
		return rt;
	}

	/// <summary>
	/// Manager objects get a plain Transform rather than a RectTransform, so SetSize cannot be used
	/// on them.
	/// </summary>
	static T Manager<T>( string name, Transform parent ) where T : Component
	{
		GameObject go = new GameObject( name );
		go.transform.SetParent( parent, false );
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The images G1 to G5 (by default) sit under the GenerationImage object itself and fill
	/// images_ in that order.
	/// </summary>
	static GenerationImage Generations( string name, Transform parent, int count = 5 )
	{
		GenerationImage gen = Node( name, parent ).AddComponent<GenerationImage>();
		gen.images_ = Pictures( "G", gen.transform, count );
		return gen;
	}

	public static void Build()
	{
		// Must run before BuildMainBoard, which loads the module prefab from ModulePrefabPath, the
		// path that BuildPrefabs registers.
		BuildPrefabs();

		GameObject camera = new GameObject( "Main Camera" );
		// Camera.main finds the camera by this tag.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		// managers
		GameObject managers = new GameObject( "Game_Manager" );
		// The manager root stays inactive until the end of Build, so no manager's Awake runs
		// before every reference below is assigned.
		managers.SetActive( false );
		Game_Manager game_manager = managers.AddComponent<Game_Manager>();
		Board_Manager board_manager = Manager<Board_Manager>( "Board_Manager", managers.transform );
		Manager<Path_Manager>( "Path_Manager", managers.transform );
		Manager<Game_Data_Manager>( "Game_Data_Manager", managers.transform );
		Manager<Event_Manager>( "Event_Manager", managers.transform );
		Manager<LocalizationManager>( "LocalizationManager", managers.transform );
		Manager<Time_Manager>( "Time_Manager", managers.transform );
		Manager<SoundManager>( "SoundManager", managers.transform );
		Manager<Module_Manager>( "Module_Manager", managers.transform );
		Manager<Object_Manager>( "Object_Manager", managers.transform );
		Manager<Notification_Manager>( "Notification_Manager", managers.transform );
		Manager<AchievementsMgr>( "AchievementsMgr", managers.transform );
		Manager<GPGSMgr>( "GPGSMgr", managers.transform );
		Manager<AdMobManager>( "AdMobManager", managers.transform );
		InAppPurchaser inapp = Manager<InAppPurchaser>( "InAppPurchaser", managers.transform );

		// popups
		GameObject popup_canvas = Node( "PopupCanvas", null, false );
		popup_canvas.tag = "popup_canvas";
		UI_Manager ui_manager = BuildPopups( popup_canvas.transform );

		// in-game state
		GameObject ingame = Node( "GameStateIngame", null, false );
		GameStateIngame ingame_state = ingame.AddComponent<GameStateIngame>();
		Transform main_canvas = Node( "MainCanvas", ingame.transform ).transform;
		ingame_state.module_canvas_ = Node( "ModuleCanvas", ingame.transform ).AddComponent<Canvas>();
		ingame_state.effect_canvas_ = Node( "EffectCanvas", ingame.transform ).AddComponent<Canvas>();
		MainBoard main_board = BuildMainBoard( main_canvas, managers, inapp );
		board_manager.main_board_ = main_board;
		MainMenu menu = BuildMainMenu( main_canvas );
		// ActiveIngameUI and DisableIngameUI switch exactly these two objects: the HUD, which
		// BuildMainBoard stores as the board's ingame_ui_, and the main menu.
		ui_manager.ingame_ui_ = new GameObject[] { main_board.ingame_ui_, menu.gameObject };
		GameObject[] board_targets = { main_board.game_modules_, main_board.battery_.gameObject };
		// All three popups share this one array instance, so an edit made to it through one popup
		// is seen by the other two.
		ui_manager.popup_module_info.blocks_raycast_tragets_ = board_targets;
		ui_manager.popup_battery_.blocks_raycast_tragets_ = board_targets;
		ui_manager.popup_reward_.blocks_raycast_tragets_ = board_targets;

		ingame_state.fade_panel_ = Picture( "FadePanel", ingame.transform );

		// Only the panel itself is stored; first, Tip, its GenerationImage and the hidden second
		// image can be reached only through the hierarchy, so keep their names and nesting.
		GameObject upgrade = Node( "UpgradePanel", ingame.transform, false );
		ingame_state.upgrade_panel_ = upgrade;
		GameObject first = Node( "first", upgrade.transform );
		Text tip = Label( "Tip", first.transform );
		Generations( "GenerationImage", tip.transform );
		Picture( "second", upgrade.transform, false );

		GameObject loading = Node( "LoadingPanel", ingame.transform, false );
		Label( "Text", loading.transform );

		// intro state
		GameObject intro = Node( "GameStateIntro", null, false );
		GameStateIntro intro_state = intro.AddComponent<GameStateIntro>();
		// The in-game state is built before the intro, so this reference already exists when it is
		// assigned.
		intro_state.ingame_ = ingame_state;
		intro_state.company_img_ = Picture( "CompanyImage", intro.transform, false );
		intro_state.game_img_ = Picture( "TitleImage", intro.transform, false );
		intro_state.loding_effect_ = Node( "LoadingEffect", intro.transform, false );

		GameObject prolog_go = Node( "Prolog", intro.transform, false );
		Prolog prolog = prolog_go.AddComponent<Prolog>();
		// Page1 to Page4 fill prolog_imgs_ in page order, and the two buttons call the prolog's
		// own handlers.
		prolog.prolog_imgs_ = Pictures( "Page", prolog_go.transform, 4 );
		Press( "NextButton", prolog_go.transform, prolog.OnNext );
		Press( "BeforeButton", prolog_go.transform, prolog.OnBefore );
		intro_state.prolog_ = prolog;

		// The game manager gets the intro root GameObject, not the GameStateIntro component.
		game_manager.intro_stage_ = intro;

		// Activation order sets wake order: the managers first, then the popup canvas, the intro
		// and the in-game state, each with all of its fields already assigned.
		managers.SetActive( true );
		popup_canvas.SetActive( true );
		intro.SetActive( true );
		ingame.SetActive( true );
	}

	static MainBoard BuildMainBoard( Transform parent, GameObject managers, InAppPurchaser inapp )
	{
		GameObject board_go = Node( "MainBoard", parent );
		MainBoard board = board_go.AddComponent<MainBoard>();
		board_go.AddComponent<Repairer>();
		// game_manager_ receives the whole managers GameObject, which is the parent of every
		// manager built in Build.
		board.game_manager_ = managers;
		board.inapp_purchaser_ = inapp;
		board.common_module_prefab_ = Resources.Load( ModulePrefabPath ) as GameObject;

		// modules and signals share the board's origin, so the routes run over the slots
		GameObject modules = Node( "Modules", board_go.transform );
		// Tagged Modules and given a CanvasGroup; Build also hands this object to three popups as
		// one of their raycast targets.
		modules.tag = "Modules";
		modules.AddComponent<CanvasGroup>();
		board.game_modules_ = modules;
		board.game_eletrics_ = Node( "Signals", board_go.transform );

		board.battery_ = BuildBattery( board_go.transform );

		GameObject info_view_go = Node( "ModulesInfoView", board_go.transform );
		ModulesInfoView info_view = info_view_go.AddComponent<ModulesInfoView>();
		Press( "CloseModulesInfo", info_view_go.transform, info_view.Close );

		GameObject bonus_area = Node( "BonusArea", board_go.transform );
		GameObject bonus_go = Node( "BonusSwitch", bonus_area.transform );
		BonusSwitch bonus = bonus_go.AddComponent<BonusSwitch>();
		bonus_go.AddComponent<Button>().onClick.AddListener( bonus.OnClick );
		// Index 0 is the On image and index 1 is the Off image.
		bonus.imgs_ = new Image[] { Picture( "On", bonus_go.transform ), Picture( "Off", bonus_go.transform ) };
		// appear_rect is the 1000 by 1600 bonus area that contains the switch.
		bonus.appear_rect = SetSize( bonus_area.transform, 1000f, 1600f );
		board.bonus_switch_ = bonus;

		// The HUD also serves as the board's ingame_ui_, which Build passes to UI_Manager.
		board.ui_hud_ = BuildHud( board_go.transform, board, info_view, inapp );
		board.ingame_ui_ = board.ui_hud_.gameObject;
		return board;
	}

	static Battery BuildBattery( Transform parent )
	{
		GameObject go = Node( "Battery", parent );
		Battery battery = go.AddComponent<Battery>();
		go.AddComponent<Repairer>();
		go.AddComponent<CanvasGroup>();

		battery.wave_panel_ = Node( "WavePanel", go.transform );
		Picture( "Wave", battery.wave_panel_.transform );

		battery.img_ = Picture( "BatteryImage", go.transform );
		SetSize( battery.img_, 500f, 500f );

		battery.rush_object = Picture( "Rush", go.transform, false ).gameObject;

		// One long-press component carries four handlers: a click charges by hand, while press
		// down, hold and release turn the boost on, run it and turn it off.
		ButtonLongPress press = Node( "BatteryTouch", go.transform ).AddComponent<ButtonLongPress>();
		press.OnClick.AddListener( battery.OnClickHandCharge );
		press.OnDown.AddListener( battery.BatteryBoostOn );
		press.onPressed.AddListener( battery.BatteryBoost );
		press.OnUp.AddListener( battery.BatteryBoostOff );
		battery.boosterbtn_ = press;

		battery.capacity_slider_ = Node( "CapacitySlider", go.transform ).AddComponent<Slider>();
		// minValue stays at the Slider default of 0, so the slider spans 0 to 100.
		battery.capacity_slider_.maxValue = 100f;

		GameObject viewer_go = Node( "CapacityViewer", go.transform );
		BatteryCapacityViwer viewer = viewer_go.AddComponent<BatteryCapacityViwer>();
		// Level1 to Level5 fill images_ in order.
		viewer.images_ = Pictures( "Level", viewer_go.transform, 5 );
		viewer.capacity_text_ = Label( "CapacityText", viewer_go.transform );
		battery.capacity_viwer_ = viewer;

		battery.notice_text_ = Label( "NoticeText", go.transform );
		Press( "battery_info_button", go.transform, battery.OpenBatteryInfo );

		Transform buttons = Node( "Buttons", go.transform ).transform;
		// Of the four battery buttons only charge_button starts visible; upgrade, repair and the
		// 100 by 100 RepairEffect are created hidden.
		Press( "upgrade_button", buttons, battery.OnClickUpgradeButton, false );
		Press( "charge_button", buttons, battery.OnClickChargeButton );
		Press( "repair_button", buttons, battery.OnClickRepairButton, false );
		SetSize( Press( "RepairEffect", buttons, battery.OnClickRepairTimeClearButton, false ), 100f, 100f );
		return battery;
	}

	static UiHud BuildHud( Transform parent, MainBoard board, ModulesInfoView info_view, InAppPurchaser inapp )
	{
		GameObject go = Node( "Hud", parent );
		UiHud hud = go.AddComponent<UiHud>();
		Transform tr = go.transform;

		hud.tp_gage_ = Node( "TpGauge", tr ).AddComponent<Scrollbar>();
		hud.tp_img_ = Picture( "TpFlash", hud.tp_gage_.transform );
		hud.tp_percent_text_ = Label( "TpPercent", tr );
		hud.text_gold_ = Label( "GoldText", tr );
		hud.text_loan_gold_ = Label( "LoanGoldText", tr );
		hud.text_loan_gold_.gameObject.SetActive( false );
		hud.text_point_ = Label( "GemText", tr );
		hud.text_level_ = Label( "LevelText", tr );

		// The enabled and disabled upgrade buttons call the same handler; the enabled one starts
		// hidden and the disabled one starts shown.
		hud.button_upgrade_ = Press( "BoardUpgradeButton", tr, board.OnClickMainBoardUpgrade, false );
		hud.button_upgrade_disable_ = Press( "BoardUpgradeDisabled", tr, board.OnClickMainBoardUpgrade );
		// The breakdown, repair and loan controls all start hidden.
		hud.button_breakdown_ = Press( "BoardBreakdownButton", tr, board.OnClickRepairButton, false );
		hud.repair_obj_ = Press( "BoardRepair", tr, board.OnClickRepairTimeClearButton, false ).gameObject;
		hud.button_loan_gold_ = Press( "LoanButton", tr, hud.OnClickLoanGold, false );
		hud.button_modules_info_ = Press( "ModulesInfoButton", tr, info_view.Open );

		// Each booster is a Toggle plus a BoosterButton on one object, keyed by its
		// AD_BOOSTER_EVENT.
		hud.toggle_button_gold_ = Booster( "BoosterGold", tr, AD_BOOSTER_EVENT.Ad_Booster_Gold );
		hud.toggle_button_elec_ = Booster( "BoosterSignal", tr, AD_BOOSTER_EVENT.Ad_Booster_Elec );
		hud.toggle_button_battery_ = Booster( "BoosterBattery", tr, AD_BOOSTER_EVENT.Ad_Booster_Battery );

		hud.event_alarm_ = Press( "EventAlarm", tr, hud.OnClickEventAlarm, false ).gameObject;

		hud.event_banner_ = Picture( "EventBanner", tr, false ).gameObject;
		Press( "BannerClose", hud.event_banner_.transform, hud.OnClickEventBannerClose );
		// The not-today toggle passes its new value to the HUD handler.
		Node( "BannerNotToday", hud.event_banner_.transform ).AddComponent<Toggle>().onValueChanged.AddListener( hud.OnClickEventBannerDayClose );

		hud.list_view_ = ListOf<ListView>( "BonusList", tr, "ListViewTextItem", false );

		hud.inapp_purchasing_btn_ = Press( "ShopButton", tr, inapp.OnClickBuyItemButton );
		Press( "AutoPlayButton", tr, hud.OnClickAutoGame );
		return hud;
	}

	/// <summary>
	/// Returns the Toggle, which the HUD stores. The BoosterButton on the same object holds the
	/// toggle, two cooldown scrollbars and the hidden Play image, and every change of the toggle
	/// calls its OnClick.
	/// </summary>
	static Toggle Booster( string name, Transform parent, AD_BOOSTER_EVENT type )
	{
		GameObject go = Node( name, parent );
		Toggle toggle = go.AddComponent<Toggle>();
		BoosterButton booster = go.AddComponent<BoosterButton>();
		booster.toggle_ = toggle;
		booster.event_type_ = type;
		booster.cool_ = Node( "Cool", go.transform ).AddComponent<Scrollbar>();
		booster.apply_cool_ = Node( "ApplyCool", go.transform ).AddComponent<Scrollbar>();
		booster.play_img_ = Picture( "Play", go.transform, false );
		toggle.onValueChanged.AddListener( booster.OnClick );
		return toggle;
	}

	// ───────────────────────── prefabs ─────────────────────────

	const string ModulePrefabPath = "Prefabs/Module/Module";

	static void BuildPrefabs()
	{
		// Makes five inactive board prefabs, each registered at Prefabs/Module/Board_G_ plus its
		// number; for gen 3 the path is Prefabs/Module/Board_G_3.
		for( int gen = 1; gen <= 5; ++gen )
		{
			GameObject board = Node( "Board_G_" + gen, null, false );
			BoardImages images = board.AddComponent<BoardImages>();
			images.board_ = Picture( "Board", board.transform );
			images.board_line_ = Picture( "BoardLine", board.transform );
			images.board_booster_ = Picture( "BoardBooster", board.transform );
			Resources.RegisterPrefab( "Prefabs/Module/Board_G_" + gen, board );
		}

		BuildModulePrefab();
		BuildListItemPrefabs();

		// Makes one prefab per Phone_Object_Type value, named after the value and registered at
		// Prefabs/Object/ plus that name; types without their own case get a plain Phone_Object.
		foreach( Phone_Object_Type type in System.Enum.GetValues( typeof( Phone_Object_Type ) ) )
		{
			GameObject root = Node( type.ToString(), null, false );
			switch( type )
			{
				case Phone_Object_Type.Object_MoveText:
					root.AddComponent<MoveText>().text_ = Label( "Text", root.transform );
					break;
				case Phone_Object_Type.Object_Levelup:
					root.AddComponent<LevelupEffect>().images = Pictures( "G", root.transform, 5 );
					break;
				// Both signal types share one setup: the Electric tag, AutoPathElectricFx and a 20
				// by 20 trigger collider.
				case Phone_Object_Type.Object_Effect_Signal:
				case Phone_Object_Type.Object_Effect_Signal_Light:
					root.tag = "Electric";
					root.AddComponent<AutoPathElectricFx>();
					BoxCollider2D signal_box = root.AddComponent<BoxCollider2D>();
					signal_box.isTrigger = true;
					signal_box.size = new Vector2( 20f, 20f );
					break;
				case Phone_Object_Type.Object_Simple_Module_Info:
					root.AddComponent<SimpleModuleInfo>().gold_ = Label( "Income", root.transform );
					break;
				default:
					root.AddComponent<Phone_Object>();
					break;
			}
			Resources.RegisterPrefab( "Prefabs/Object/" + type.ToString(), root );
		}
	}

	static void BuildModulePrefab()
	{
		// The registered root is an inactive empty node; the Module component sits on its child,
		// also named Module, one level below the prefab root.
		GameObject root = Node( "Module", null, false );
		GameObject go = Node( "Module", root.transform );
		Module module = go.AddComponent<Module>();
		go.AddComponent<Repairer>();
		// The 120 by 120 trigger matches the 120 by 120 image made below.
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2( 120f, 120f );
		Transform tr = go.transform;

		// In Unity UI, later siblings draw on top, so FlashBack sits behind Module_Image and
		// FlashFront sits in front of it.
		module.flash_back_img_ = Picture( "FlashBack", tr );
		Image image = Picture( "Module_Image", tr );
		SetSize( image, 120f, 120f );
		// The long-press component is added here without any listeners.
		image.gameObject.AddComponent<ButtonLongPress>();
		module.flash_front_img_ = Picture( "FlashFront", tr );
		module.generation_images_ = Generations( "GenerationImage", tr );

		module.level_ = Node( "Level", tr );
		Label( "Text", module.level_.transform );

		module.supply_gauge_bar_ = Node( "Gauge", tr ).AddComponent<Slider>();

		// All five status icons and the repair effect start hidden.
		module.icon_levelup_ = Picture( "IconLevelUp", tr, false ).gameObject;
		module.icon_upgrade_ = Picture( "IconUpgrade", tr, false ).gameObject;
		module.icon_buy_ = Picture( "IconBuy", tr, false ).gameObject;
		module.icon_warning_ = Picture( "IconWarning", tr, false ).gameObject;
		module.icon_repaire_ = Picture( "IconRepair", tr, false ).gameObject;
		module.fx_repaire_ = Node( "RepairFx", tr, false );

		Resources.RegisterPrefab( ModulePrefabPath, root );
	}
}
