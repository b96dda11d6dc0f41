/*
 * Runs one module slot on the board. It holds a bit-flag state, charges a supply gauge each time
 * an "Electric" collider enters its trigger, and pays gold when the gauge fills. It also shows one
 * action icon (warning, level-up, upgrade or buy) or the repair icon. Every flag change goes
 * through AddState/SubState into UpdateModuleState. That call rebuilds the visuals when Active is
 * newly set and refreshes the icons. Breakdowns arrive through SetBreakdownType, which sets a
 * flag, attaches effect objects and schedules AutoRepair. Repairs finish in OnCompleteRepair,
 * reached either from the Repairer callbacks or from that timer. Start must have cached img_,
 * repairer_ and breakdown_ before the gauge, repair or click paths run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Module : MonoBehaviour {
	/// <summary>
	/// Bit set of ModuleStateValue flags; 0 means no flag is set. It is changed only through
	/// AddState and SubState.
	/// </summary>
	private int current_state_ = 0;
	/// <summary>
	/// Fetched from this GameObject in Start. It drives the repair popups, and FixedUpdate reads
	/// its progress while Repair is set.
	/// </summary>
	private Repairer repairer_ = null;
	/// <summary>
	/// Holds the breakdown type and gold amounts of the repair being handled. It is reset at the
	/// start of each repair request and again after completion.
	/// </summary>
	private Breakdown breakdown_ = null;

	public Module_Info init_module_info_;
	public Slider supply_gauge_bar_;
	public Image supply_gague_fill_;
	public Save_Module_Data save_module_data_;
	public GameObject level_;
	public GameObject icon_levelup_;
	public GameObject icon_upgrade_;
	public GameObject icon_buy_;
	public GameObject icon_warning_;
	public GameObject icon_repaire_;
	public GameObject fx_repaire_;
	public Image flash_front_img_;
	public Image flash_back_img_;
	public GenerationImage generation_images_;

	public Image img_;
	/// <summary>
	/// Handle of the BlinkEffect loop started for Module_Failure, kept so the loop can be stopped
	/// on repair or before a new one starts.
	/// </summary>
	Coroutine blink_coroutine_ = null;

	/// <summary>
	/// Cached level-up cost for the current level; -1 means not fetched yet. UpdateModuleInfo
	/// refreshes it after level or key changes, and IsModuleActiveLevelUp fetches it lazily.
	/// </summary>
	long need_levelup_cost_ = -1;

	/// <summary>
	/// Returns early if the flag is already present, so UpdateModuleState and the icon refresh run
	/// only on a real change. For a combined mask, any single bit already set makes this a no-op.
	/// </summary>
	public void AddState(ModuleStateValue state) {
		if( this.IsState( state ) ) return;
		this.current_state_ = this.current_state_ | (int)state;
        UpdateModuleState( state );
	}

	public void SubState(ModuleStateValue state) {
		if( !this.IsState( state ) ) return;
		// Clears only the given bits: with state 0b0110, removing 0b0010 leaves 0b0100.
		this.current_state_ = this.current_state_ & ~(int)state;
        UpdateModuleState( state );
	}

	public bool IsState(ModuleStateValue state) {
	    // True when any bit of the argument is set, not all of them. IsBreakdown depends on this
	    // by passing three flags at once.
	    uint shared_bits = ( uint )current_state_ & ( uint )state;
		return (shared_bits != 0) ? true : false;
	}

	public bool IsBreakdown() {
		return this.IsState( ModuleStateValue.BreakDown | ModuleStateValue.Delay | ModuleStateValue.Heating );
	}

	public bool IsRepair() {
		return this.IsState( ModuleStateValue.Repair );
	}

	public bool IsActive() {
		// Needs both the saved slot value to be exactly 1 (bought) and the Active flag.
		return ( 1 == Save_module_Data.active_module_slot_ && this.IsState( ModuleStateValue.Active ) );
	}

	public bool IsNormal() {
		// Normal gates gauge charging, the trigger flash and level-up availability.
		return ( !this.IsBreakdown() && !this.IsRepair() && this.IsActive() );
	}

	public Save_Module_Data Save_module_Data {
		get { return save_module_data_; }
		set { save_module_data_ = value; }
	}

	/// <summary>
	/// Each lookup that fails logs and returns, leaving later fields unset. repairer_ and
	/// breakdown_ are only assigned when every earlier step succeeds.
	/// </summary>
	void Start() {
		// init_module_info...
		if( !MonoSingleton<Module_Manager>.Instance.GetModuleInfo( this.Save_module_Data.module_key_, out init_module_info_ ) ) {
			Debug.LogError( "find fail module info" );
			return;
		}

		Transform module_image = this.transform.Find( "Module_Image" );
		if( null == module_image ) {
			Debug.LogError( "find fail module image" );
			return;
		}

		img_ = module_image.gameObject.GetComponent<Image>();
		if( null == img_ ) {
			Debug.LogError( "find fail Image componet" );
			return;
		}

		// Both flash images stay hidden until DrawTriggerEffect briefly enables the back one.
		flash_front_img_.enabled = false;
		flash_back_img_.enabled = false;

		ButtonLongPress button = img_.gameObject.GetComponent<ButtonLongPress>();
		if( null == button ) {
			Debug.LogError( "find fail ButtonLongPress componet" );
			return;
		}

		// Long press opens the detail popup, while a plain click goes through OnClickModule's
		// priority chain.
		button.onLongPress.AddListener(delegate {
			OnModuleDetailInfoPopup();
		} );

		button.OnClick.AddListener(delegate {
			OnClickModule();
		} );

		// Pressing shrinks the image to 95% over 0.1 s, and releasing tweens it back to full size.
		button.OnDown.AddListener(delegate {
			this.img_.rectTransform.DOScale( new Vector3(0.95f,0.95f,1.0f), 0.1f );
		} );

		button.OnUp.AddListener(delegate {
			this.img_.rectTransform.DOScale( new Vector3(1.0f,1.0f,1.0f), 0.1f );
		} );
			

		GameObject parent_canvas = GameObject.FindGameObjectWithTag( "popup_canvas" );
		if( null == parent_canvas ) {
			Debug.LogError( "popup canvas find fail" );
			return;
		}

		GameObject popup_game_object = parent_canvas.transform.Find( "Module_Info_Popup" ).gameObject;
		if( null == popup_game_object ) {
			Debug.LogError( "detail_popup find fail" );
			return;
		}

		// The Repairer is fetched only if not already set, whereas a fresh Breakdown is created
		// only when none exists.
		if( null == repairer_ ) repairer_ = this.gameObject.GetComponent<Repairer>();
		if( null == breakdown_ ) { breakdown_ = new Breakdown(); }
	}

	public void OnDelete() {
		// Destroys the parent holder, so this module goes with it.
		GameObject module_holder = this.gameObject.transform.parent.gameObject;
		Destroy( module_holder );
	}

	/// <summary>
	/// While Repair is set, the gauge shows repair progress instead of supply. UpdateGageUI and
	/// DrawRewardGold skip their bar writes during a Heating repair so the two don't fight over the
	/// slider.
	/// </summary>
	void FixedUpdate() {
		if( this.IsRepair() ) {
			supply_gauge_bar_.value = repairer_.Repair_Progress;
		}
	}

	/// <summary>
	/// Looks the module info up again because an upgrade may have changed module_key_. It then
	/// loads "Texture/Modules/&lt;texture_name_&gt;" from Resources and builds a sprite with a
	/// centred pivot.
	/// </summary>
	public void ActiveModule() {
        if( !MonoSingleton<Module_Manager>.Instance.GetModuleInfo( this.Save_module_Data.module_key_, out init_module_info_ ) ) {
            Debug.LogError( "invalide init module data" );
            return;
        }

        string path = "Texture/Modules/" + init_module_info_.texture_name_;
        Texture2D texture2d = Resources.Load( path, typeof( Texture2D ) ) as Texture2D;
        if( null == texture2d || null == img_ ) {
            Debug.LogError( "ActiveModule Module image load fail " + path );
            return;
        }

        Rect rect = new Rect( 0, 0, texture2d.width, texture2d.height );
        img_.sprite = Sprite.Create( texture2d, rect, new Vector2(0.5f, 0.5f) );

        // Flash scale is the mean side length over 120; a 240x120 texture gives (240+120)/2/120 =
        // 1.5.
        float flash_scale = (rect.width + rect.height) / 2.0f / 120.0f;
		flash_back_img_.transform.localScale = new Vector3( flash_scale, flash_scale, 1.0f );

        // Slot 0 means not bought: the image becomes transparent and the gauge and level badge are
        // hidden, leaving only the buy icon as an option.
        if( 0 == Save_module_Data.active_module_slot_ ) {
            supply_gauge_bar_.gameObject.SetActive( false );
            this.img_.color = Color.clear;
            level_.SetActive( false );

        } else {
            img_.SetNativeSize();
            supply_gauge_bar_.gameObject.SetActive( true );
            this.img_.color = Color.white;
            // Puts the gauge at the bottom edge using integer division: height 200 gives y = -100,
            // and 201 also gives -100.
            supply_gauge_bar_.gameObject.transform.localPosition = new Vector2(0,-(texture2d.height/2));
            level_.SetActive( true );

            // Puts the level badge at the top-left corner, scaled by the parent's scale. A 200x100
            // sprite with parent scale 1 gives (-100, 50).
            var level_position = new Vector2( -img_.sprite.textureRect.size.x, img_.sprite.textureRect.size.y );
            level_position.x = level_position.x * img_.transform.parent.localScale.x * 0.5f;
            level_position.y = level_position.y * img_.transform.parent.localScale.y * 0.5f;
            level_.transform.localPosition = level_position;
        }

        // The gauge is redrawn first; UpdateModuleInfo then refreshes the label, the cost cache
        // and the icons.
        UpdateGageUI();
        UpdateModuleInfo();
    }
        
	/// <summary>
	/// Each "Electric" collider entering counts as one pulse. Pulses are ignored until module info
	/// and the main board exist.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		if( (null == init_module_info_) || ( null == MonoSingleton<Board_Manager>.Instance.main_board_ ) ) return;
		if( col.gameObject.tag != "Electric" ) return;

		// During battery discharge, a weak-signal pulse sets Demisemi_Reward, which quarters the
		// next payout. A strong pulse leaves the flag as it is. Any pulse while not discharging
		// clears it.
		if( MonoSingleton<Board_Manager>.Instance.main_board_.battery_.IsState( Battery_State.Battery_State_Discharge ) ) {
			AutoPathElectricFx signal_fx = col.gameObject.GetComponent<AutoPathElectricFx>();
			if( signal_fx && signal_fx.Weak_Signal ) {
				this.AddState( ModuleStateValue.Demisemi_Reward );
			}
		} else {
			if( this.IsState( ModuleStateValue.Demisemi_Reward ) ) {
				this.SubState( ModuleStateValue.Demisemi_Reward );
			}
		}

		// Only a normal module gains one gauge step per pulse. UpdateGageUI pays out once the step
		// count reaches supply_gauge_.
		if(this.IsNormal()) {
			// 게이지 채우기. active상태일 때만 가능.
			this.Save_module_Data.current_supply_gauge_++;
			this.UpdateGageUI();

			MonoSingleton<SoundManager>.Instance.PlaySingle(AudioType.module_charge);

		} else {
			// A plain BreakDown only plays the sound. Delay holds the pulse for
			// module_error_delay_time. Heating still charges, but each pulse takes battery
			// capacity.
			if( this.IsBreakdown() || this.IsRepair() ) {
				// 지연 상태라면 시간을 지연시킴.
				if( this.IsState( ModuleStateValue.Delay ) ) {
					var signal_fx = col.gameObject.GetComponent<AutoPathElectricFx>();
					if( signal_fx ) {
						signal_fx.Pause( Singleton<CommonValue>.Instance.module_error_delay_time );
					}
				}

				// 과열 상태라면 게이지를 채우고 배터리 할인
				if( this.IsState( ModuleStateValue.Heating ) ) {
					MonoSingleton<Board_Manager>.Instance.main_board_.battery_.DecreaseCapacity( Singleton<CommonValue>.Instance.module_error_heating_battery_pop_value_ );
					this.Save_module_Data.current_supply_gauge_++;
					this.UpdateGageUI();
				}

				MonoSingleton<SoundManager>.Instance.PlaySingle(AudioType.module_charge);
			}
		}

		// The flash and the durability decrement run for every pulse that passed the early
		// returns, whatever the state. DrawTriggerEffect itself does nothing unless the module is
		// normal.
		StartCoroutine( "DrawTriggerEffect" );
		this.OnDurability();
	}

	/// <summary>
	/// Fades the image to gray for 0.05 s and back to white over the next 0.05 s, with the back
	/// flash visible for about 0.1 s in total.
	/// </summary>
	IEnumerator DrawTriggerEffect() {
		if( !this.IsNormal() 
			|| ( null == flash_back_img_ || null == flash_front_img_ ) ) yield break;

		img_.CrossFadeColor( Color.gray, 0.05f, true, false );
		flash_back_img_.enabled = true;

		yield return new WaitForSeconds( 0.05f );

		img_.CrossFadeColor( Color.white, 0.05f, true, false );

		yield return new WaitForSeconds( 0.05f );

		flash_back_img_.enabled = false;
	}

	public void OnDurability() {
		// Lowers durability by one per pulse, with no lower bound in this method.
		this.Save_module_Data.current_durability_--;
	}

	/// <summary>
	/// At or above supply_gauge_, the gauge resets to 0 and the payout coroutine starts. Otherwise
	/// the bar tweens to the fraction, for example 5 of 20 gives 0.25 over 0.3 s.
	/// </summary>
	public void UpdateGageUI() {
		if( null == supply_gauge_bar_ ) return;

		if( init_module_info_.supply_gauge_ <= this.Save_module_Data.current_supply_gauge_ ) {
			this.Save_module_Data.current_supply_gauge_ = 0;

			StartCoroutine( "DrawRewardGold" );

		} else {

			// 수리 중일 때는 UI 갱신을 막는다. 수리가 종료될 때 정상 UI가 표시
			if( this.IsState( ModuleStateValue.Heating ) && this.IsRepair() ) {
				return;
			}

			float rate = (float)this.Save_module_Data.current_supply_gauge_ / init_module_info_.supply_gauge_;
			supply_gauge_bar_.DOValue( rate, 0.3f, false );

		}
	}

	/// <summary>
	/// Modifiers apply in a fixed order: heating multiplier, then quarter, then loan repayment. For
	/// base 1000, multiplier 0.5 gives 500, quartering gives 125, and the loan takes 125/10 = 12,
	/// so 113 is credited. If only 5 loan gold remains, 5 is taken and 120 is paid.
	/// </summary>
	IEnumerator DrawRewardGold() {
		// 100% 게이지 채우고 지연
		supply_gauge_bar_.DOValue( 1, 0.3f, false );

		long extra_gold = 0;
		long reward_gold = MonoSingleton<Module_Manager>.Instance.GetRewardGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_, out extra_gold );
		if( this.IsBreakdown() && this.IsState( ModuleStateValue.Heating ) ) {
			reward_gold = (long)( reward_gold * Singleton<CommonValue>.Instance.module_error_heating_reward_gold_value_ );
		}

		if( this.IsState( ModuleStateValue.Demisemi_Reward ) ) {
			reward_gold = reward_gold / 4;
		}

		if( MonoSingleton<Board_Manager>.Instance.main_board_.IsPhoneState( Phone_State.Phone_Loan_State ) ) {
			long loan_gold = reward_gold/10;
			if( loan_gold > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_LoanGold )
				loan_gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_LoanGold;

			MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_LoanGold -= loan_gold;
			reward_gold -= loan_gold;
		}

		// Waits for the 0.3 s fill-to-full tween before the gold is credited.
		yield return new WaitForSeconds( 0.3f );

		MonoSingleton<SoundManager>.Instance.PlaySingle(AudioType.module_gold);
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold + reward_gold;

		string drawmsg = Welrevan.ConvertGold( reward_gold );
		Color font_color = Color.yellow;
		// Text colour is orange for Heating, the gold ad booster or an add_gold buff. It is gray
		// when the module's generation differs from the board's, and yellow otherwise.
		float diff = Mathf.Abs( init_module_info_.generation_ - MonoSingleton<Board_Manager>.Instance.main_board_.Current_Generation );
		if( this.IsState( ModuleStateValue.Heating ) || MonoSingleton<Event_Manager>.Instance.IsAdEvent( AD_BOOSTER_EVENT.Ad_Booster_Gold ) || MonoSingleton<Event_Manager>.Instance.GetBonusSwitchBuffValue( Buff_Type.add_gold ) > 0 ) {
			font_color = new Color(1.0f,0.64f,0);
		} else if( diff != 0 ) {
			font_color = Color.gray;
		}
		StartCoroutine( DrawMoveText( drawmsg, MoveTextDirection.Move_Text_Up, 0.5f, font_color, MoveTextEffectType.Coin ) );
		// After 0.22 s the bar snaps to the current gauge: 0 after the reset, or higher if pulses
		// arrived in the meantime.
		yield return new WaitForSeconds( 0.22f );

		// 수리 중일 때는 UI 갱신을 막는다. 수리가 종료될 때 정상 UI가 표시
		if( this.IsState( ModuleStateValue.Heating ) && this.IsRepair() ) {
			yield break;
		}

		supply_gauge_bar_.value = (float)this.Save_module_Data.current_supply_gauge_ / init_module_info_.supply_gauge_;
	}

	/// <summary>
	/// Called after a real flag change. Only a newly set Active rebuilds the visuals through
	/// ActiveModule, while every change refreshes the icons.
	/// </summary>
	public void UpdateModuleState(ModuleStateValue changed_state) {
		if( this.IsState( changed_state ) ) {
			if( changed_state == ModuleStateValue.Active ) {
				this.ActiveModule();
			}
		}
		this.CheckModuleButton();
	}

	/// <summary>
	/// Requires a normal module below lv_max_ and enough gold for the cached cost. The cost is
	/// fetched only when the cache still holds -1.
	/// </summary>
	public bool IsModuleActiveLevelUp() {
		if( null == init_module_info_ || null == MonoSingleton<Board_Manager>.Instance.main_board_ || !this.IsNormal() ) return false;

		if( this.Save_module_Data.current_level_ >= init_module_info_.lv_max_ ) return false;

		if( -1 == need_levelup_cost_ ) {
			need_levelup_cost_ = MonoSingleton<Module_Manager>.Instance.GetNeedLevelUpGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_ );
		}

		if( need_levelup_cost_ > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold ) return false;
		return true;
	}

	/// <summary>
	/// Upgrade needs max level, a non-zero change_module_key_, a known target module, and a target
	/// price that is positive and affordable.
	/// </summary>
	public bool IsModuleActiveUpgrade() {
		if( this.IsState( ModuleStateValue.Upgrade ) ) {
			// 업그레이드 중일 때는 업그레이드 아이콘은 표시하지 않는다.
			return false;
		}

		if( null == init_module_info_ || null == MonoSingleton<Board_Manager>.Instance.main_board_ || !this.IsNormal() ) return false;

		// check lv
		if( this.Save_module_Data.current_level_ < init_module_info_.lv_max_ ) return false;

		// 교체 가능한 모듈이 없다는 뜻
		if( 0 == init_module_info_.change_module_key_ ) return false;

		Module_Info module_info = null;
		if( !MonoSingleton<Module_Manager>.Instance.GetModuleInfo( init_module_info_.change_module_key_, out module_info ) ) return false;

		// 교체 품의 가격이 0이거나 보유한 hc 보다 크면 업그레이드를 표시하지 않는다.
		long need_money = MonoSingleton<Module_Manager>.Instance.GetNeedBuyGold( module_info.module_key_ );
		if( need_money <= 0 || need_money > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold ) return false;

		return true;
	}

	/// <summary>
	/// Buying applies only to slot 0, and the price must be positive and no more than the gold on
	/// hand. IsNormal is not checked here.
	/// </summary>
	public bool IsModuleActiveBuy() {
		if( null == init_module_info_ || null == MonoSingleton<Board_Manager>.Instance.main_board_ || 0 != this.Save_module_Data.active_module_slot_ ) return false;

		long need_money = MonoSingleton<Module_Manager>.Instance.GetNeedBuyGold( init_module_info_.module_key_ );
		if( need_money <= 0 ) return false;
		if( need_money > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold ) return false;

		return true;
	}

	/// <summary>
	/// The shared string builder is cleared before formatting "+&lt;total level&gt;". The
	/// generation image index is generation_-1, and its second argument is true when the generation
	/// differs from the board's.
	/// </summary>
	public void UpdateModuleInfo() {

		if( null == level_ ) return;

		int total_level = MonoSingleton<Module_Manager>.Instance.TotalLevel( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_ );
		if( level_.GetComponentInChildren<Text>() ) {
			Singleton<CommonValue>.Instance.ClearString();
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( "+{0}", total_level );

			level_.GetComponentInChildren<Text>().text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
		}
			
		// 현재 설치된 로봇과 세대 수가 다르면 이미지를 처리 한다.
		if( null != this.generation_images_ ) {
			if( MonoSingleton<Board_Manager>.Instance.main_board_.Current_Generation == this.init_module_info_.generation_ ) {
				this.generation_images_.DrawImage( this.init_module_info_.generation_-1, false );
			}else{
				this.generation_images_.DrawImage( this.init_module_info_.generation_-1, true);
			}
		}

		// Refetches the cost so level-up checks use the current level and key.
		need_levelup_cost_ = MonoSingleton<Module_Manager>.Instance.GetNeedLevelUpGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_ );
		this.CheckModuleButton();
	}

	/// <summary>
	/// All five icons are hidden first, so each "!= activeSelf" test below compares against false
	/// and simply shows the icon when its condition holds. Because the tests form an else-if chain,
	/// at most one of warning, level-up, upgrade and buy appears, in that priority.
	/// </summary>
	public void CheckModuleButton() {
		this.icon_levelup_.SetActive( false );
		this.icon_buy_.SetActive( false );
		this.icon_upgrade_.SetActive( false );
		this.icon_warning_.SetActive( false );
		this.icon_repaire_.SetActive( false );

		// RepairIcon update
		if( this.IsRepair() ) {
			if( this.IsRepair() != this.fx_repaire_.activeSelf ) {
				this.fx_repaire_.SetActive( !this.fx_repaire_.activeSelf );
			}
			
		} else {
			this.fx_repaire_.SetActive( false );
		}

		// While repairing, only the repair icon is shown.
		if( this.IsRepair() ) {
			this.icon_repaire_.SetActive( true );
			return;
		}

		if( this.IsState( ModuleStateValue.Upgrade ) ) {
			// 업그레이드 중일 때는 모든 아이콘을 표시하지 않는다.
			return;
		}

		// 고장 처리
		if( this.IsBreakdown() != this.icon_warning_.activeSelf ) {
			this.icon_warning_.SetActive( !this.icon_warning_.activeSelf );
		} else if( this.IsModuleActiveLevelUp() != this.icon_levelup_.activeSelf ) {
			this.icon_levelup_.SetActive( !this.icon_levelup_.activeSelf );
			// level up icon 이 처음으로 출력될 때 도움말 팝업
			if( this.icon_levelup_.activeSelf && !Welrevan.IsState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.upgrade ) ) {
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_title_01" );
				var text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_text_01" );
				MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData( title, text, HelpViewType.upgrade );
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_,  (int)HelpViewType.upgrade );
			}
		} else if( this.IsModuleActiveUpgrade() != this.icon_upgrade_.activeSelf ) {
			this.icon_upgrade_.SetActive( !this.icon_upgrade_.activeSelf );
			// icon_upgrade_ 처음 출력할 때 도움말 팝업
			if( this.icon_upgrade_.activeSelf && !Welrevan.IsState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.change ) ) {
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_title_02" );
				var text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_text_02" );
				MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData( title, text, HelpViewType.change );
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_,  (int)HelpViewType.change );
			}
		} else if( this.IsModuleActiveBuy() != this.icon_buy_.activeSelf ){
			this.icon_buy_.SetActive( !this.icon_buy_.activeSelf );
			// icon_buy_ 처음 출력할 때 도움말 팝업
			if( this.icon_buy_.activeSelf && !Welrevan.IsState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.add ) ) {
				var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_title_03" );
				var text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_text_03" );
				MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData( title, text, HelpViewType.add );
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.add );
			}
		}
	}

	/// <summary>
	/// Rechecks availability and fetches the cost fresh. A negative cost aborts. An unaffordable
	/// cost refreshes the info and icons before returning.
	/// </summary>
	public void OnClickLevelUpButton() {
		if( !this.IsModuleActiveLevelUp() ) return;

		long need_money = MonoSingleton<Module_Manager>.Instance.GetNeedLevelUpGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_ );
		if( 0 > need_money ) return;
		if( need_money > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold ) {
			this.UpdateModuleInfo();
			return;
		}
			
		// The level is raised before gold is deducted and before UpdateModuleInfo, so the cost
		// cache then holds the next level's price.
		this.Save_module_Data.current_level_++;

		// level이 5 이상이면 도움말 팝업  
		if( this.Save_module_Data.current_level_ >= 5 && !Welrevan.IsState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_, (int)HelpViewType.moudle_info ) ) {
			var title = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_title_05" );
			var text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "tutorial_tip_text_05" );
			MonoSingleton<UI_Manager>.Instance.help_board_.AddHelpData( title, text, HelpViewType.moudle_info );
			MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_ = Welrevan.AddState( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.help_view_,  (int)HelpViewType.moudle_info );
		}
			
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold - need_money;

		MonoSingleton<Board_Manager>.Instance.main_board_.UpdateTP( init_module_info_.reward_levelup_tp_ );

		this.UpdateModuleInfo();
		this.UpdateGageUI();

		string msg = "+TP " + init_module_info_.reward_levelup_tp_.ToString("#,#");
		// The two floating texts use offsets of +20 and -20, so the TP gain and gold cost don't
		// overlap.
		StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Up, 0.5f, new Color(0.572f, 0.745f, 0.913f), MoveTextEffectType.None, 20.0f ) );

		msg = Welrevan.ConvertGold( need_money );
		StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Down, 0.5f, Color.red, MoveTextEffectType.Coin, -20.0f ) );

        MonoSingleton<AchievementsMgr>.Instance.UpdateMoudle(this.save_module_data_.module_key_, this.save_module_data_.current_level_);

        // Object 업데이트
        var levelup_obj = MonoSingleton<Object_Manager>.Instance.Create( Phone_Object_Type.Object_Levelup );
		if( null == levelup_obj ) return;

		// The effect is placed at the holder's position under game_modules_, the same parent
		// DrawMoveText uses.
		var pos = this.transform.parent.localPosition;

		levelup_obj.transform.SetParent( MonoSingleton<Board_Manager>.Instance.main_board_.game_modules_.transform );
		levelup_obj.transform.localPosition = pos;
		levelup_obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

		var levelup_effect = levelup_obj.GetComponent<LevelupEffect>();
		if( null == levelup_effect ) return;
		levelup_effect.DrawLevelup( init_module_info_.generation_ );
		MonoSingleton<SoundManager>.Instance.PlaySound( AudioType.module_upgrade, distortion: 0.3f );
	}

	/// <summary>
	/// Runs while the Upgrade flag blocks clicks and icons. It dims over 2 s, swaps to the new
	/// texture, fades back to white while zooming in, then clears Upgrade.
	/// </summary>
	IEnumerator ModuleUpgrade() {
		// 1. 로봇을 연하게 만든다
		this.level_.SetActive( false );
		this.supply_gauge_bar_.gameObject.SetActive( false );
		img_.DOColor( new Color( 0.2f, 0.2f, 0.2f ), 2.0f );

		yield return new WaitForSeconds( 2.1f );

		// 2. 새로운 로봇으로 변경한다 
		// 로봇 정보 이미지를 변경한다. 슬레시가 채워지도록 상태 변경
		this.ActiveModule();
		this.level_.SetActive( false );
		this.supply_gauge_bar_.gameObject.SetActive( false );

		// 3. 가까이서 돋보기로 보여준다
		this.img_.DOColor( Color.white, 2.0f );

		// Moves the holder last among its siblings so it draws above the other modules during the
		// 3x-to-1x zoom.
		this.transform.parent.SetAsLastSibling();
		this.transform.parent.localScale = new Vector3( 3.0f, 3.0f );
		this.transform.parent.DOScale( Vector3.one, 1.0f ).SetEase( Ease.InOutBack );
		MonoSingleton<SoundManager>.Instance.PlaySound( AudioType.module_change, distortion: 0.7f );
		yield return new WaitForSeconds( 1.1f );


		this.level_.SetActive( true );
		supply_gauge_bar_.gameObject.SetActive( true );
		// Clearing Upgrade goes through UpdateModuleState, which brings the icons back.
		this.SubState( ModuleStateValue.Upgrade );
	}

	/// <summary>
	/// Changes this slot to the target module. The map entry is moved from the old key to the new
	/// one, and Dictionary.Add requires that the new key is not already present.
	/// </summary>
	public void OnClickUpgradeButton() {
		if( !this.IsModuleActiveUpgrade() ) return;

		Module_Info module_info = null;
		if( !MonoSingleton<Module_Manager>.Instance.GetModuleInfo( this.init_module_info_.change_module_key_, out module_info ) ) return;

		// 교체 품의 가격이 0이거나 보유한 hc 보다 크면 업그레이드를 표시하지 않는다.
		long need_money = MonoSingleton<Module_Manager>.Instance.GetNeedBuyGold( module_info.module_key_ );
		if( need_money <= 0 || need_money > MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold ) return;


		if ( MonoSingleton<Board_Manager>.Instance.main_board_.active_module_data_map_.ContainsKey(this.Save_module_Data.module_key_) ) {
			MonoSingleton<Board_Manager>.Instance.main_board_.active_module_data_map_.Remove( this.Save_module_Data.module_key_ );
		}

		this.Save_module_Data.module_key_ = module_info.module_key_;
		MonoSingleton<Board_Manager>.Instance.main_board_.active_module_data_map_.Add(this.Save_module_Data.module_key_, this);
		// Upgrade is set before the gold and level change, so clicks and icons stay blocked until
		// ModuleUpgrade clears it.
		this.AddState( ModuleStateValue.Upgrade );

		// The replacement module starts at level 1 with an empty gauge.
		this.Save_module_Data.current_level_ = 1;
		this.Save_module_Data.current_supply_gauge_ = 0;
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold - need_money;

		MonoSingleton<Board_Manager>.Instance.main_board_.UpdateTP( module_info.reward_change_tp_ );

		string msg = Welrevan.ConvertGold( need_money );
		StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Down, 0.5f, Color.red, MoveTextEffectType.Coin ) );

		StartCoroutine( "ModuleUpgrade" );

        MonoSingleton<AchievementsMgr>.Instance.UpdateMoudle(this.save_module_data_.module_key_, this.save_module_data_.current_level_);
    }

	/// <summary>
	/// The slot is set to 1 before ActiveModule so it takes the visible branch and shows the image,
	/// gauge and badge.
	/// </summary>
	public void OnClickBuyButton() {
		if( !this.IsModuleActiveBuy() ) return;

		MonoSingleton<SoundManager>.Instance.PlaySound( AudioType.module_change, distortion: 0.7f );
		this.Save_module_Data.active_module_slot_ = 1;
		this.ActiveModule();

		this.Save_module_Data.current_level_ = 1;
		this.Save_module_Data.current_supply_gauge_ = 0;
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold - MonoSingleton<Module_Manager>.Instance.GetNeedBuyGold( init_module_info_.module_key_ );
		MonoSingleton<Board_Manager>.Instance.main_board_.UpdateTP( init_module_info_.reward_change_tp_ );

		this.UpdateGageUI();
		this.UpdateModuleInfo();

		string msg = Welrevan.ConvertGold( init_module_info_.purchase_price_ );
		StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Down, 0.5f, Color.red, MoveTextEffectType.Coin ) );

		msg = "+TP " + init_module_info_.reward_change_tp_.ToString("#,#");
		StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Up, 0.5f, new Color(0.572f, 0.745f, 0.913f), MoveTextEffectType.None, 20.0f ) );
	}

	/// <summary>
	/// When several error flags are set, BreakDown wins over Delay, and Delay over Heating.
	/// </summary>
	BreakdownType GetCurrentBreakdownType() {
		if( this.IsState( ModuleStateValue.BreakDown ) ) return BreakdownType.Module_Failure;
		if( this.IsState( ModuleStateValue.Delay ) ) return BreakdownType.Module_Delay;
		if( this.IsState( ModuleStateValue.Heating ) ) return BreakdownType.Module_Heating;
		return BreakdownType.None_Type;
	}

	// type 0 : 수리, 1 : 시간 단축
	public void OnClickRepairButton(int type) {
		// Rebuilds breakdown_ from the current flags each time. Repair_Time is set before either
		// branch. Type 1 opens the time-clear popup only while repairing. Type 0 registers the
		// start and complete callbacks and opens the repair popup only while broken.
		breakdown_.ResetBreakdown();

		var breakdown_type = this.GetCurrentBreakdownType();

		if( breakdown_type == BreakdownType.None_Type ) return;

		long reward_repair_gold = 0;
		long lost_gold = 0;
		if( !MonoSingleton<Module_Manager>.Instance.GetRepairRewardGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_, breakdown_type, out reward_repair_gold, out lost_gold ) ) {
			Debug.LogError("repair reward gold fail");
			return;
		}

		int repair_time = MonoSingleton<Module_Manager>.Instance.GetRepairTime( breakdown_type );
		if( repair_time == -1 ) {
			Debug.LogError("repair time fail");
			return;
		}

		breakdown_.SetBreakdown( breakdown_type, lost_gold, reward_repair_gold );
		this.repairer_.Repair_Time = repair_time;

		if( type == 1 ) {
			if( !this.IsRepair() ) return;
			repairer_.OpenRepairTimeClearPopup( breakdown_ );
		} else {
			if( !this.IsBreakdown() ) return;

			repairer_.SetRepairComplete(OnCompleteRepair);
			repairer_.SetRepairStart( OnStartRepair );
			repairer_.OpenRepairPopup( breakdown_ );
		}
	}

	/// <summary>
	/// Cancels the scheduled AutoRepair so the timer can't complete a repair already under way.
	/// Setting Repair shows the repair icon and hands the gauge to FixedUpdate.
	/// </summary>
	public void OnStartRepair() {
		if( !this.IsBreakdown() ) return;
		if( this.IsRepair() ) return;

		CancelInvoke("AutoRepair");


		this.AddState( ModuleStateValue.Repair );
	}

	/// <summary>
	/// Scheduled by SetBreakdownType. After the reset, only the type is filled in, without
	/// SetBreakdown, so no repair reward amounts are set here before completion.
	/// </summary>
	void AutoRepair() {
		if( breakdown_.opened_popup_ ) {
			repairer_.CloseRepairPopup();
		}

		breakdown_.ResetBreakdown();

		var breakdown_type = this.GetCurrentBreakdownType();
		if( breakdown_type == BreakdownType.None_Type ) return;

		breakdown_.breakdown_type_ = breakdown_type;

		OnCompleteRepair( true );
	}

	void OnCompleteRepair(bool auto_repair) {
		// A manual completion cancels the pending timer, while an automatic one is the timer
		// itself.
		if( !auto_repair ) CancelInvoke("AutoRepair");
            
            MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_++;
            MonoSingleton<AchievementsMgr>.Instance.IncAchievement(AchievementType.BreakDown, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_repair_count_);

		// Each completed repair adds 2 to Current_Exp and increments the repair count used for the
		// BreakDown achievement.
		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 2;

		switch( breakdown_.breakdown_type_ ) {
		case BreakdownType.Module_Delay:
			this.SubState( ModuleStateValue.Delay );
			break;
		case BreakdownType.Module_Heating:
			this.SubState( ModuleStateValue.Heating );
			break;
		case BreakdownType.Module_Failure:
			this.SubState( ModuleStateValue.BreakDown );
			if( this.blink_coroutine_ != null ) {
				StopCoroutine( this.blink_coroutine_ );
			}
			this.blink_coroutine_ = null;
			break;
		// Battery_Delay also clears the module's Delay flag.
		case BreakdownType.Battery_Delay:
			this.SubState( ModuleStateValue.Delay );
			break;
		}

		// blink reset
		img_.DOKill(false);
		img_.color = Color.white;

		List<int> effect_list;
		// Deletes the effect objects stored for this type and removes the entry, which lets
		// SetBreakdownType add the same type again later.
		if( active_effects.TryGetValue( breakdown_.breakdown_type_, out effect_list ) ) {
			foreach( var id in effect_list ) {
				MonoSingleton<Object_Manager>.Instance.DeleteObject( id );
			}
			active_effects.Remove( breakdown_.breakdown_type_ );
		}	

		this.SubState( ModuleStateValue.Repair );
		MonoSingleton<Event_Manager>.Instance.UpdateAddErrorChance( breakdown_.breakdown_type_, false );

		// The gold text appears only for a positive reward, but the reward is added to gold in
		// every case.
		if( breakdown_.reward_repair_gold_ > 0 ) {
			string msg = Welrevan.ConvertGold( breakdown_.reward_repair_gold_ );
			StartCoroutine( DrawMoveText( msg, MoveTextDirection.Move_Text_Up, 0.5f, Color.yellow, MoveTextEffectType.Coin ) );
		}

		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold = MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold + breakdown_.reward_repair_gold_;
		breakdown_.ResetBreakdown();
	}

	/// <summary>
	/// Creates a MoveText object through Object_Manager under game_modules_, at the holder's
	/// position shifted by offset_y. It has no yield besides the early exits, so it finishes within
	/// the frame it starts.
	/// </summary>
	IEnumerator DrawMoveText(string msg, MoveTextDirection move_type, float delay, Color text_color, MoveTextEffectType effect = MoveTextEffectType.None, float offset_y = 0.0f) {
		var move_text_obj = MonoSingleton<Object_Manager>.Instance.Create( Phone_Object_Type.Object_MoveText );
		if( null == move_text_obj ) yield break;

		var pos = this.transform.parent.localPosition;
		pos.y += offset_y;

		move_text_obj.transform.SetParent( MonoSingleton<Board_Manager>.Instance.main_board_.game_modules_.transform );
		move_text_obj.transform.localPosition = pos;
		move_text_obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

		var move_text = move_text_obj.GetComponent<MoveText>();
		if( null == move_text ) yield break;

		move_text.ActiveText( msg, move_type, delay, text_color, effect );
	}

	public void OnModuleDetailInfoPopup() {
		// module popup show
		MonoSingleton<UI_Manager>.Instance.popup_module_info.OpenPopup( this );
	}

	/// <summary>
	/// Ignored during an upgrade. Otherwise one action runs, by priority: repair time-clear,
	/// repair, level-up, upgrade, buy.
	/// </summary>
	public void OnClickModule() {
		if( this.IsState( ModuleStateValue.Upgrade ) ) return;

		if( this.IsRepair() ) {
			this.OnClickRepairButton( 1 );
		}else if( this.IsBreakdown() ) {
			this.OnClickRepairButton( 0 );
		}else if( this.IsModuleActiveLevelUp() ) {
			this.OnClickLevelUpButton();
		}else if( this.IsModuleActiveUpgrade() ) {
		    this.OnClickUpgradeButton();
		}else if( this.IsModuleActiveBuy() ) {
		    this.OnClickBuyButton();
		}
	}

	/// <summary>
	/// Loops until stopped through blink_coroutine_. Each half fades over a random 0.4 to 1.5 s,
	/// then pauses an extra 0.1 s or 0.2 s.
	/// </summary>
	IEnumerator BlinkEffect( Color blink_color ) {
		while( true ) {
			float blink_time = Random.Range( 0.4f, 1.5f );
			img_.DOColor( blink_color, blink_time ).SetEase( Ease.InElastic );
			yield return new WaitForSeconds( blink_time + 0.1f );

			blink_time = Random.Range( 0.4f, 1.5f );
			img_.DOColor( Color.white, blink_time ).SetEase( Ease.InElastic );
			yield return new WaitForSeconds( blink_time + 0.2f );
		}
	}

	/// <summary>
	/// Maps each active breakdown type to the object ids of its attached effects; at most one entry
	/// per type.
	/// </summary>
	Dictionary<BreakdownType, List<int>> active_effects =new Dictionary<BreakdownType, List<int>>();

	/// <summary>
	/// Sets the flag and attaches the effects for the type, recording ids greater than 0. Unhandled
	/// types return before the auto-repair timer is scheduled. Dictionary.Add requires that the
	/// type has no entry yet, so a type must be repaired before it is set again.
	/// </summary>
	public void SetBreakdownType( BreakdownType breakdown ) {
		var effect_list = new List<int>();

		switch( breakdown ) {
		case BreakdownType.Module_Delay:
			this.AddState( ModuleStateValue.Delay );
			var loading_id = MonoSingleton<Object_Manager>.Instance.AttachEffect( Phone_Object_Type.Object_Effect_Loading, this.gameObject );
			if( loading_id > 0 ) {
				var loading_ob = MonoSingleton<Object_Manager>.Instance.FindObject( loading_id );
				if( loading_ob ) {
					loading_ob.transform.localScale = new Vector3( 10.0f, 10.0f, 10.0f );
					var meshrender = loading_ob.gameObject.GetComponent<MeshRenderer>();
					if( meshrender ) {
						meshrender.sortingLayerName = "Effect_Sort_Layer";
					}
				}
				effect_list.Add( loading_id );
			}
			break;
		case BreakdownType.Module_Failure:
			this.AddState( ModuleStateValue.BreakDown );
			// Debug.Break pauses the editor here, since StartCoroutine can't run on an inactive
			// GameObject.
			if( !this.gameObject.activeSelf ) {
				Debug.Break();
			}
			if( this.blink_coroutine_ != null ) {
				StopCoroutine( this.blink_coroutine_ );
			}
			this.blink_coroutine_ = StartCoroutine( BlinkEffect( Color.black ) );

			var charge_id = MonoSingleton<Object_Manager>.Instance.AttachEffect( Phone_Object_Type.Object_Effect_Charge_S, this.gameObject );
			if( charge_id > 0 ) {
				effect_list.Add( charge_id );
			}
			break;
		case BreakdownType.Module_Heating:
			this.AddState( ModuleStateValue.Heating );

			var smoke_id = MonoSingleton<Object_Manager>.Instance.AttachEffect( Phone_Object_Type.Object_Effect_Smoke, this.gameObject );
			if( smoke_id > 0 ) {
				var smoke_obj = MonoSingleton<Object_Manager>.Instance.FindObject( smoke_id );
				if( smoke_obj ) {
					var corner_pos = Vector3.zero;
					// Integer Random.Range(0, 2) returns 0 or 1, so the two draws pick one of the
					// image rect's four corners.
					var random_side = Random.Range( 0, 2 );
					if( random_side == 0 ) {
						corner_pos.x = img_.rectTransform.rect.min.x;
					} else if( random_side == 1 ){
						corner_pos.x = img_.rectTransform.rect.max.x;
					}

					random_side = Random.Range( 0, 2 );
					if( random_side == 0 ) {
						corner_pos.y = img_.rectTransform.rect.min.y;
					} else if( random_side == 1 ){
						corner_pos.y = img_.rectTransform.rect.max.y;
					}

					smoke_obj.transform.localPosition = corner_pos;
				}
				effect_list.Add( smoke_id );
			}

			// A sparks effect is attached as well, and its id is recorded in the same list so
			// repair removes it too.
			smoke_id = MonoSingleton<Object_Manager>.Instance.AttachEffect( Phone_Object_Type.Object_Effect_Sparks, this.gameObject );
			if( smoke_id > 0 ) {
				effect_list.Add( smoke_id );
			}

			break;
		default:
			return;
		}

		// Schedules the automatic repair; a manual repair start cancels this invoke.
		Invoke("AutoRepair", MonoSingleton<Event_Manager>.Instance.GetAutoRepairTime( breakdown ) );

		active_effects.Add( breakdown, effect_list );

		effect_list = null;
	}


	/// <summary>
	/// Performs at most one action per call, in priority order: a breakdown repair through
	/// AutoGameRepair without a popup, then level-up, upgrade and buy. It returns true when it
	/// started an action and false when inactive, upgrading, repairing, or when no action applies.
	/// </summary>
	public bool AutoPlay() {
		if( !this.gameObject.activeSelf ) return false;

		if( this.IsState( ModuleStateValue.Upgrade ) ) return false;

		if( this.IsRepair() ) return false;

		if( this.IsBreakdown() ) {
			breakdown_.ResetBreakdown();

			var breakdown_type = this.GetCurrentBreakdownType();
			if( breakdown_type == BreakdownType.None_Type ) return false;

			long reward_repair_gold = 0;
			long lost_gold = 0;
			if( !MonoSingleton<Module_Manager>.Instance.GetRepairRewardGold( this.Save_module_Data.module_key_, this.Save_module_Data.current_level_, breakdown_type, out reward_repair_gold, out lost_gold ) ) {
				return false;
			}

			int repair_time = MonoSingleton<Module_Manager>.Instance.GetRepairTime( breakdown_type );
			if( repair_time == -1 ) {
				return false;
			}

			breakdown_.SetBreakdown( breakdown_type, lost_gold, reward_repair_gold );
			this.repairer_.Repair_Time = repair_time;

			repairer_.SetRepairComplete(OnCompleteRepair);
			repairer_.SetRepairStart( OnStartRepair );
			repairer_.AutoGameRepair(breakdown_);
			return true;
		}

		if( this.IsModuleActiveLevelUp() ) {
			this.OnClickLevelUpButton();
			return true;
		}

		if( this.IsModuleActiveUpgrade() ) {
			this.OnClickUpgradeButton();
			return true;
		}

		if( this.IsModuleActiveBuy() ) {
		    this.OnClickBuyButton();
			return true;
		}

		return false;
	}
}
