using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene and the prefabs that the editor would have made: every object, component,
/// reference, name, tag and button wiring that the scripts look up.
/// </summary>
public static partial class SceneSetup
{
	static GameObject Node( string name, Transform parent, bool active = true )
	{
		GameObject go = new GameObject( name, typeof( RectTransform ) );
		if( parent != null )
			go.transform.SetParent( parent, false );
		go.SetActive( active );
		return go;
	}

	static Text Label( string name, Transform parent, string text = "" )
	{
		Text t = Node( name, parent ).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Picture( string name, Transform parent )
	{
		return Node( name, parent ).AddComponent<Image>();
	}

	static Button Press( string name, Transform parent, UnityEngine.Events.UnityAction onClick )
	{
		GameObject go = Node( name, parent );
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if( onClick != null )
			b.onClick.AddListener( onClick );
		return b;
	}

	static CanvasGroup Group( GameObject go )
	{
		return go.AddComponent<CanvasGroup>();
	}

	static RectTransform SetSize( Component c, float w, float h )
	{
		RectTransform rt = c.transform as RectTransform;
		rt.sizeDelta = new Vector2( w, h );
		return rt;
	}

	static T Manager<T>( string name, Transform parent ) where T : Component
	{
		GameObject go = new GameObject( name );
		go.transform.SetParent( parent, false );
		return go.AddComponent<T>();
	}

	static GenerationImage Generations( string name, Transform parent, int count = 5 )
	{
		GenerationImage gen = Node( name, parent ).AddComponent<GenerationImage>();
		gen.images_ = new Image[count];
		for( int i = 0; i < count; ++i )
			gen.images_[i] = Picture( "G" + ( i + 1 ), gen.transform );
		return gen;
	}

	static Scrollbar Bar( string name, Transform parent )
	{
		GameObject go = Node( name, parent );
		go.AddComponent<Image>();
		return go.AddComponent<Scrollbar>();
	}

	public static void Build()
	{
		BuildPrefabs();

		GameObject camera = new GameObject( "Main Camera" );
		camera.SetActive( false );
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		// managers
		GameObject managers = new GameObject( "Game_Manager" );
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
		popup_canvas.AddComponent<Canvas>();
		popup_canvas.tag = "popup_canvas";
		UI_Manager ui_manager = BuildPopups( popup_canvas.transform );

		// in-game state
		GameObject ingame = Node( "GameStateIngame", null, false );
		GameStateIngame ingame_state = ingame.AddComponent<GameStateIngame>();
		ingame_state.main_cancas_ = Node( "MainCanvas", ingame.transform ).AddComponent<Canvas>();
		ingame_state.module_canvas_ = Node( "ModuleCanvas", ingame.transform ).AddComponent<Canvas>();
		ingame_state.effect_canvas_ = Node( "EffectCanvas", ingame.transform ).AddComponent<Canvas>();
		MainBoard main_board = BuildMainBoard( ingame_state.main_cancas_.transform, ingame_state, managers, inapp );
		board_manager.main_board_ = main_board;
		MainMenu menu = BuildMainMenu( ingame_state.main_cancas_.transform );
		ui_manager.ingame_ui_ = new GameObject[] { main_board.ingame_ui_, menu.gameObject };
		GameObject[] board_targets = { main_board.game_modules_, main_board.battery_.gameObject };
		ui_manager.popup_module_info.blocks_raycast_tragets_ = board_targets;
		ui_manager.popup_battery_.blocks_raycast_tragets_ = board_targets;
		ui_manager.popup_reward_.blocks_raycast_tragets_ = board_targets;

		ingame_state.fade_panel_ = Picture( "FadePanel", ingame.transform );
		ingame_state.fade_panel_.color = Color.clear;

		GameObject upgrade = Node( "UpgradePanel", ingame.transform, false );
		ingame_state.upgrade_panel_ = upgrade;
		GameObject first = Node( "first", upgrade.transform );
		Text tip = Label( "Tip", first.transform );
		Generations( "GenerationImage", tip.transform );
		Picture( "second", upgrade.transform ).gameObject.SetActive( false );

		GameObject loading = Node( "LoadingPanel", ingame.transform, false );
		loading.AddComponent<Image>();
		Label( "Text", loading.transform );
		main_board.loading_panel_ = loading;

		// intro state
		GameObject intro = Node( "GameStateIntro", null, false );
		GameStateIntro intro_state = intro.AddComponent<GameStateIntro>();
		intro_state.ingame_ = ingame_state;
		intro_state.company_img_ = Picture( "CompanyImage", intro.transform );
		intro_state.company_img_.gameObject.SetActive( false );
		intro_state.game_img_ = Picture( "TitleImage", intro.transform );
		intro_state.game_img_.gameObject.SetActive( false );
		intro_state.loding_effect_ = Picture( "LoadingEffect", intro.transform ).gameObject;
		intro_state.loding_effect_.SetActive( false );

		GameObject prolog_go = Node( "Prolog", intro.transform, false );
		Prolog prolog = prolog_go.AddComponent<Prolog>();
		prolog.prolog_imgs_ = new Image[4];
		for( int i = 0; i < prolog.prolog_imgs_.Length; ++i )
			prolog.prolog_imgs_[i] = Picture( "Page" + ( i + 1 ), prolog_go.transform );
		Press( "NextButton", prolog_go.transform, prolog.OnNext );
		Press( "BeforeButton", prolog_go.transform, prolog.OnBefore );
		intro_state.prolog_ = prolog;

		game_manager.intro_stage_ = intro;
		game_manager.ingame_stage_ = ingame;

		camera.SetActive( true );
		managers.SetActive( true );
		popup_canvas.SetActive( true );
		intro.SetActive( true );
		ingame.SetActive( true );
	}

	static MainBoard BuildMainBoard( Transform parent, GameStateIngame ingame_state, GameObject managers, InAppPurchaser inapp )
	{
		GameObject board_go = Node( "MainBoard", parent );
		MainBoard board = board_go.AddComponent<MainBoard>();
		board_go.AddComponent<Repairer>();
		board.ingame_state_ = ingame_state;
		board.game_manager_ = managers;
		board.inapp_purchaser_ = inapp;
		board.common_module_prefab_ = Resources.Load( ModulePrefabPath ) as GameObject;

		// modules and signals share the board's origin, so the routes run over the slots
		GameObject modules = Node( "Modules", board_go.transform );
		modules.tag = "Modules";
		Group( modules );
		board.game_modules_ = modules;
		board.game_eletrics_ = Node( "Signals", board_go.transform );

		board.battery_ = BuildBattery( board_go.transform );

		GameObject info_view_go = Node( "ModulesInfoView", board_go.transform );
		ModulesInfoView info_view = info_view_go.AddComponent<ModulesInfoView>();
		Press( "CloseModulesInfo", info_view_go.transform, info_view.Close );

		GameObject bonus_area = Node( "BonusArea", board_go.transform );
		SetSize( bonus_area.transform, 1000f, 1600f );
		GameObject bonus_go = Node( "BonusSwitch", bonus_area.transform );
		SetSize( bonus_go.transform, 150f, 150f );
		BonusSwitch bonus = bonus_go.AddComponent<BonusSwitch>();
		bonus_go.AddComponent<Image>();
		bonus_go.AddComponent<Button>().onClick.AddListener( bonus.OnClick );
		bonus.imgs_ = new Image[] { Picture( "On", bonus_go.transform ), Picture( "Off", bonus_go.transform ) };
		bonus.appear_rect = bonus_area.transform as RectTransform;
		board.bonus_switch_ = bonus;

		board.ui_hud_ = BuildHud( board_go.transform, board, info_view, inapp );
		board.ingame_ui_ = board.ui_hud_.gameObject;
		return board;
	}

	static Battery BuildBattery( Transform parent )
	{
		GameObject go = Node( "Battery", parent );
		Battery battery = go.AddComponent<Battery>();
		go.AddComponent<Repairer>();
		Group( go );

		battery.wave_panel_ = Picture( "WavePanel", go.transform ).gameObject;
		SetSize( battery.wave_panel_.transform, 500f, 500f );
		Picture( "Wave", battery.wave_panel_.transform );

		battery.img_ = Picture( "BatteryImage", go.transform );
		SetSize( battery.img_, 500f, 500f );

		battery.rush_object = Picture( "Rush", go.transform ).gameObject;
		battery.rush_object.SetActive( false );

		GameObject touch = Node( "BatteryTouch", go.transform );
		SetSize( touch.transform, 500f, 500f );
		touch.AddComponent<Image>();
		ButtonLongPress press = touch.AddComponent<ButtonLongPress>();
		press.OnClick.AddListener( battery.OnClickHandCharge );
		press.OnDown.AddListener( battery.BatteryBoostOn );
		press.onPressed.AddListener( battery.BatteryBoost );
		press.OnUp.AddListener( battery.BatteryBoostOff );
		battery.boosterbtn_ = press;

		battery.capacity_slider_ = Node( "CapacitySlider", go.transform ).AddComponent<Slider>();
		battery.capacity_slider_.maxValue = 100f;

		GameObject viewer_go = Node( "CapacityViewer", go.transform );
		BatteryCapacityViwer viewer = viewer_go.AddComponent<BatteryCapacityViwer>();
		viewer.images_ = new Image[5];
		for( int i = 0; i < viewer.images_.Length; ++i )
		{
			viewer.images_[i] = Picture( "Level" + i, viewer_go.transform );
			viewer.images_[i].gameObject.SetActive( false );
		}
		viewer.capacity_text_ = Label( "CapacityText", viewer_go.transform );
		battery.capacity_viwer_ = viewer;

		battery.notice_text_ = Label( "NoticeText", go.transform );
		Press( "battery_info_button", go.transform, battery.OpenBatteryInfo );

		Transform buttons = Node( "Buttons", go.transform ).transform;
		Press( "upgrade_button", buttons, battery.OnClickUpgradeButton ).gameObject.SetActive( false );
		Press( "charge_button", buttons, battery.OnClickChargeButton );
		Press( "repair_button", buttons, battery.OnClickRepairButton ).gameObject.SetActive( false );
		Button effect = Press( "RepairEffect", buttons, battery.OnClickRepairTimeClearButton );
		SetSize( effect, 100f, 100f );
		effect.gameObject.SetActive( false );
		return battery;
	}

	static UiHud BuildHud( Transform parent, MainBoard board, ModulesInfoView info_view, InAppPurchaser inapp )
	{
		GameObject go = Node( "Hud", parent );
		UiHud hud = go.AddComponent<UiHud>();
		Transform tr = go.transform;

		hud.tp_gage_ = Bar( "TpGauge", tr );
		hud.tp_img_ = Picture( "TpFlash", hud.tp_gage_.transform );
		hud.tp_percent_text_ = Label( "TpPercent", tr );
		hud.text_gold_ = Label( "GoldText", tr );
		hud.text_loan_gold_ = Label( "LoanGoldText", tr );
		hud.text_loan_gold_.gameObject.SetActive( false );
		hud.text_point_ = Label( "GemText", tr );
		hud.text_level_ = Label( "LevelText", tr );

		hud.button_upgrade_ = Press( "BoardUpgradeButton", tr, board.OnClickMainBoardUpgrade );
		hud.button_upgrade_.gameObject.SetActive( false );
		hud.button_upgrade_disable_ = Press( "BoardUpgradeDisabled", tr, board.OnClickMainBoardUpgrade );
		hud.button_breakdown_ = Press( "BoardBreakdownButton", tr, board.OnClickRepairButton );
		hud.button_breakdown_.gameObject.SetActive( false );
		hud.repair_obj_ = Press( "BoardRepair", tr, board.OnClickRepairTimeClearButton ).gameObject;
		hud.repair_obj_.SetActive( false );
		hud.button_loan_gold_ = Press( "LoanButton", tr, hud.OnClickLoanGold );
		hud.button_loan_gold_.gameObject.SetActive( false );
		hud.button_modules_info_ = Press( "ModulesInfoButton", tr, info_view.Open );

		hud.toggle_button_gold_ = Booster( "BoosterGold", tr, AD_BOOSTER_EVENT.Ad_Booster_Gold );
		hud.toggle_button_elec_ = Booster( "BoosterSignal", tr, AD_BOOSTER_EVENT.Ad_Booster_Elec );
		hud.toggle_button_battery_ = Booster( "BoosterBattery", tr, AD_BOOSTER_EVENT.Ad_Booster_Battery );

		hud.event_alarm_ = Press( "EventAlarm", tr, hud.OnClickEventAlarm ).gameObject;
		hud.event_alarm_.SetActive( false );

		hud.event_banner_ = Node( "EventBanner", tr, false );
		hud.event_banner_.AddComponent<Image>();
		Press( "BannerClose", hud.event_banner_.transform, hud.OnClickEventBannerClose );
		GameObject day = Node( "BannerNotToday", hud.event_banner_.transform );
		day.AddComponent<Image>();
		day.AddComponent<Toggle>().onValueChanged.AddListener( hud.OnClickEventBannerDayClose );

		hud.list_view_ = ListOf<ListView>( "BonusList", tr, TextItemPrefab(), false );

		hud.inapp_purchasing_btn_ = Press( "ShopButton", tr, inapp.OnClickBuyItemButton );
		Press( "AutoPlayButton", tr, hud.OnClickAutoGame );
		return hud;
	}

	static Toggle Booster( string name, Transform parent, AD_BOOSTER_EVENT type )
	{
		GameObject go = Node( name, parent );
		go.AddComponent<Image>();
		Toggle toggle = go.AddComponent<Toggle>();
		toggle.isOn = false;
		BoosterButton booster = go.AddComponent<BoosterButton>();
		booster.toggle_ = toggle;
		booster.event_type_ = type;
		booster.cool_ = Bar( "Cool", go.transform );
		booster.apply_cool_ = Bar( "ApplyCool", go.transform );
		booster.play_img_ = Picture( "Play", go.transform );
		booster.play_img_.gameObject.SetActive( false );
		toggle.onValueChanged.AddListener( booster.OnClick );
		return toggle;
	}

	// ───────────────────────── prefabs ─────────────────────────

	const string ModulePrefabPath = "Prefabs/Module/Module";

	static GameObject Prefab( string name )
	{
		GameObject root = Node( name, null, false );
		return root;
	}

	static void Register( string path, GameObject root )
	{
		Resources.RegisterPrefab( path, root );
		root.SetActive( true );
	}

	static void BuildPrefabs()
	{
		for( int gen = 1; gen <= 5; ++gen )
		{
			GameObject board = Prefab( "Board_G_" + gen );
			BoardImages images = board.AddComponent<BoardImages>();
			images.board_ = Picture( "Board", board.transform );
			images.board_line_ = Picture( "BoardLine", board.transform );
			images.board_booster_ = Picture( "BoardBooster", board.transform );
			Register( "Prefabs/Module/Board_G_" + gen, board );
		}

		BuildModulePrefab();

		foreach( Phone_Object_Type type in System.Enum.GetValues( typeof( Phone_Object_Type ) ) )
		{
			GameObject root = Prefab( type.ToString() );
			switch( type )
			{
				case Phone_Object_Type.Object_MoveText:
					root.AddComponent<MoveText>().text_ = Label( "Text", root.transform );
					break;
				case Phone_Object_Type.Object_Levelup:
					LevelupEffect levelup = root.AddComponent<LevelupEffect>();
					levelup.images = new Image[5];
					for( int i = 0; i < levelup.images.Length; ++i )
						levelup.images[i] = Picture( "G" + ( i + 1 ), root.transform );
					break;
				case Phone_Object_Type.Object_Effect_Signal:
				case Phone_Object_Type.Object_Effect_Signal_Light:
					root.tag = "Electric";
					root.AddComponent<Image>();
					root.AddComponent<AutoPathElectricFx>();
					BoxCollider2D signal_box = root.AddComponent<BoxCollider2D>();
					signal_box.isTrigger = true;
					signal_box.size = new Vector2( 20f, 20f );
					root.AddComponent<Rigidbody2D>().isKinematic = true;
					break;
				case Phone_Object_Type.Object_Simple_Module_Info:
					root.AddComponent<SimpleModuleInfo>().gold_ = Label( "Income", root.transform );
					break;
				default:
					root.AddComponent<Image>();
					root.AddComponent<Phone_Object>();
					break;
			}
			Register( "Prefabs/Object/" + type.ToString(), root );
		}
	}

	static void BuildModulePrefab()
	{
		GameObject root = Prefab( "Module" );
		GameObject go = Node( "Module", root.transform );
		Module module = go.AddComponent<Module>();
		go.AddComponent<Repairer>();
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2( 120f, 120f );
		Transform tr = go.transform;

		module.flash_back_img_ = Picture( "FlashBack", tr );
		GameObject image = Node( "Module_Image", tr );
		SetSize( image.transform, 120f, 120f );
		image.AddComponent<Image>();
		image.AddComponent<ButtonLongPress>();
		module.flash_front_img_ = Picture( "FlashFront", tr );
		module.generation_images_ = Generations( "GenerationImage", tr );

		module.level_ = Node( "Level", tr );
		Label( "Text", module.level_.transform );

		GameObject gauge = Node( "Gauge", tr );
		module.supply_gauge_bar_ = gauge.AddComponent<Slider>();
		module.supply_gague_fill_ = Picture( "Fill", gauge.transform );

		module.icon_levelup_ = Icon( "IconLevelUp", tr );
		module.icon_upgrade_ = Icon( "IconUpgrade", tr );
		module.icon_buy_ = Icon( "IconBuy", tr );
		module.icon_warning_ = Icon( "IconWarning", tr );
		module.icon_repaire_ = Icon( "IconRepair", tr );
		module.fx_repaire_ = Icon( "RepairFx", tr );

		Register( ModulePrefabPath, root );
	}

	static GameObject Icon( string name, Transform parent )
	{
		GameObject go = Picture( name, parent ).gameObject;
		go.SetActive( false );
		return go;
	}
}
