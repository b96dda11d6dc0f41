/*
 * Fills and animates a module detail popup. OpenPopup shows the module picture, level and gold
 * reward. It then picks one of three states in the same order OnClickUpgrade later tests them: not
 * yet bought (active_module_slot_ 0) offers a purchase, at lv_max_ offers a change to
 * change_module_key_, and otherwise offers a level-up with next-level figures. While the popup is
 * open, the listed canvas groups stop taking raycasts; HidePopup restores them, tweens the popup
 * away and deactivates it after a delay. All formatted text goes through the shared StringBuilder
 * in CommonValue, which is cleared before each new piece.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 모듈 정리 
/// </summary>
public class ModuleInfoPopup : MonoBehaviour 
{
	public Image module_image_;
	public Text module_level_text;

	/// <summary>
	/// Each entry needs a CanvasGroup; OpenPopup turns its raycast blocking off and HidePopup turns
	/// it back on.
	/// </summary>
	public GameObject[] blocks_raycast_tragets_;
	public Camera main_camera_;

	public GameObject target_module_;

	public Button upgrade_button_;
	public Button change_button_; 
	public Button buy_button_;

	//<< 각종 텍스트  정보들 >> 
	public Text module_name_text_;
	public Text current_reward_gold_text_;
	public Text description_text_;

	public Text need_gold_text_;
	public Text reward_tp_text_;

	public Text reward_gold_text_;

	public Text upgrade_text;

	public GenerationImage imgs_;
	/// <summary>
	/// Module last passed to OpenPopup; OnClickUpgrade and ReOpen act on it.
	/// </summary>
	private Module module_;
	public Image popup_back_;

    /// <summary>
    /// True skips the fade-in and scale-in; ReOpen sets it and OnHide clears it, so the first
    /// opening after a hide animates again.
    /// </summary>
    public bool open_motion_skip_ = false;

	// ---------------------------------------------------------------------------------------------------
	void Start ()
	{
	}
		

	/// <summary>
	/// 팝업 창을 열어준다.
	/// </summary>
	public void OpenPopup(Module module)
	{
		// A null call clears module_ and returns before showing anything.
		module_ = module;

		if (null == module)
			return;
		
		gameObject.SetActive (true);

		// The texture is loaded by path from a Resources folder. If it or module_image_ is
		// missing, the method returns with the popup already active but no text, button or raycast
		// state updated.
		string texture_path = "Texture/Modules/" + module.init_module_info_.texture_name_;
		Texture2D module_texture = Resources.Load(texture_path, typeof(Texture2D)) as Texture2D;

		if ( null == module_texture )
		{
			Debug.LogError ("module texture null " );	
			return;
		}

		if( null == module_image_ )
		{
			Debug.LogError ("module image object  null " );	
			return;
		}

		// The sprite covers the whole texture, with its pivot at the centre.
		module_image_.sprite = Sprite.Create (module_texture, new Rect (0f, 0f, module_texture.width, module_texture.height)
			, new Vector2 (0.5f, 0.5f));

		// 업그레이드에 필요한 정보를 설정한다.
		Singleton<CommonValue>.Instance.ClearString();

		var current_level =  MonoSingleton<Module_Manager> .Instance.TotalLevel(module.Save_module_Data.module_key_ ,module.Save_module_Data.current_level_);
		var max_level =MonoSingleton<Module_Manager> .Instance.GenerationTotalLevel(module.Save_module_Data.module_key_ );

		// Example: total level 5 of a possible 30 shows Lv. 5/30.
		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("Lv. {0}/{1}" , current_level.ToString(), max_level.ToString() );
		module_level_text.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString ();

		// The generation is passed one lower, so generation 1 is drawn as 0.
		imgs_.DrawImage (module.init_module_info_.generation_ - 1, false, false);

		module_name_text_.text = module.init_module_info_.name_;

		Singleton<CommonValue>.Instance.ClearString ();
		long extra_gold;
		var reward = MonoSingleton<Module_Manager>.Instance.GetRewardGold (module.Save_module_Data.module_key_, module.Save_module_Data.current_level_, out extra_gold);

		// For an unbought module the computed reward is not shown; tip03 and a zero amount are
		// shown instead.
		if(module.save_module_data_.active_module_slot_ == 0)
		{
			description_text_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("module_popup_tip03");
            current_reward_gold_text_.text = Welrevan.ConvertGold(0);
		}
		else if( extra_gold > 0 )
		{
            // The reward already holds the extra: reward 1,200 with extra_gold 200 formats as
            // 1,200 and 200.
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("moudle_popup_reward_gold01"), reward.ToString("#,#"), extra_gold.ToString("#,#"));
			current_reward_gold_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString ();
			description_text_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("module_popup_tip02");
		}
		else
		{
			// "#,#" groups thousands, e.g. 1234567 becomes 1,234,567 where the culture's separator
			// is a comma, but it turns a zero reward into an empty string.
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("moudle_popup_reward_gold02"), reward.ToString("#,#"));
			current_reward_gold_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString ();
			description_text_.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("module_popup_tip01");
		}

		Singleton<CommonValue>.Instance.ClearString ();

		// Same three-state test as OnClickUpgrade; the branches decide which of the buy, change
		// and upgrade buttons is visible.
		if(module.Save_module_Data.active_module_slot_ == 0)
		{
			change_button_.gameObject.SetActive(false);
			upgrade_button_.gameObject.SetActive (false);
			buy_button_.gameObject.SetActive (true);
			upgrade_text.text =  MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("module_buy");

            // 얼마인지 설정해준다. 현재 보유 재화 와 비교한다.
			var need_str = Welrevan.ConvertGold( module.init_module_info_.purchase_price_);
			if( MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold < module.init_module_info_.purchase_price_)
			{
				// When gold on hand is below the price, the amount is wrapped in a red rich-text
				// colour tag. The builder is cleared right after because the next text reuses it.
				need_str = Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat ("<color=red>{0}</color>", need_str).ToString ();
				Singleton<CommonValue>.Instance.ClearString ();
			}

			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_change_need_gold"), need_str);
			need_gold_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			Singleton<CommonValue>.Instance.ClearString ();

            // The purchase preview shows this module's reward at level 1.
            reward = MonoSingleton<Module_Manager>.Instance.GetRewardGold(module.init_module_info_.module_key_, 1, out extra_gold);
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_reward_gold"), Welrevan.ConvertGold(reward));
			reward_gold_text_.text =  Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
		}
		else if(module.Save_module_Data.current_level_ == module.init_module_info_.lv_max_ )
		{
			// 교체 버튼 활성화 
			buy_button_.gameObject.SetActive(false);
			upgrade_button_.gameObject.SetActive(false);
			// The change button appears only when IsModuleActiveUpgrade allows it; the rest of the
			// branch fills the texts either way.
			change_button_.gameObject.SetActive(module.IsModuleActiveUpgrade());
			upgrade_text.text =  MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("module_change");

			// 모듈 정보를 가져온다.
			Module_Info info;
			// The cost and reward shown belong to the module named by change_module_key_, with its
			// reward taken at level 1; if that lookup fails, both amounts show as zero.
			if(true == MonoSingleton<Module_Manager>.Instance.GetModuleInfo( module.init_module_info_.change_module_key_ , out info ) )
			{
                // 교체에 필요한 골드 가져오기 
                var need_gold = MonoSingleton<Module_Manager>.Instance.GetNeedBuyGold( info.module_key_ );
				var need_str = Welrevan.ConvertGold(need_gold);
				if( MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold < need_gold)
				{
					need_str = Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat ("<color=red>{0}</color>", need_str).ToString ();
					Singleton<CommonValue>.Instance.ClearString ();
				}

				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_change_need_gold"), need_str);
				need_gold_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
				Singleton<CommonValue>.Instance.ClearString ();

                // 교체 이후 보상 보여주기 
                reward = MonoSingleton<Module_Manager>.Instance.GetRewardGold(info.module_key_, 1, out extra_gold);
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_reward_gold"), Welrevan.ConvertGold(reward));
				reward_gold_text_.text =  Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			}
			else
			{
				need_gold_text_.text = Welrevan.ConvertGold(0);
				reward_gold_text_.text = Welrevan.ConvertGold(0);
			}


			// 교체 이후 추가 티피 보여주기 
			if( info != null )
			{
				// info comes from the lookup's out parameter, so when it is null reward_tp_text_
				// keeps its previous text.
				Singleton<CommonValue>.Instance.ClearString ();
				// Values of zero or below show a dash, since "#,#" would format zero as an empty
				// string.
				if(info.reward_change_tp_ > 0)
				{
					Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_upgrade_need_tp"), info.reward_change_tp_.ToString("#,#"));
				}
				else
				{
					Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_upgrade_need_tp"), "-");
				}
				reward_tp_text_.text =  Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			}
		}
		else
		{
			// 업그레이드 버튼 활성화
            buy_button_.gameObject.SetActive(false);
			change_button_.gameObject.SetActive(false);
			// The upgrade button shows only when IsModuleActiveLevelUp allows it.
			upgrade_button_.gameObject.SetActive (module.IsModuleActiveLevelUp ());
			upgrade_text.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("module_upgrade");

			Singleton<CommonValue>.Instance.ClearString ();

			// 필요한 골드량 
			var gold = MonoSingleton<Module_Manager>.Instance.GetNeedLevelUpGold(module.Save_module_Data.module_key_, module.Save_module_Data.current_level_ );
			var gold_str = Welrevan.ConvertGold(gold);
			if( MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gold < gold)
			{
				gold_str = Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat ("<color=red>{0}</color>", gold_str).ToString ();
				Singleton<CommonValue>.Instance.ClearString ();
			}

			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_change_need_gold"), gold_str);
			need_gold_text_.text = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			Singleton<CommonValue>.Instance.ClearString ();

			// 다음 모듈이 제공해줄 골드를 보여준다.

			byte next_level = module.Save_module_Data.current_level_;
			// The preview reward is for the following level, e.g. level 4 shows the level-5
			// reward.
			next_level++;
			
            reward = MonoSingleton<Module_Manager>.Instance.GetRewardGold(module.Save_module_Data.module_key_, next_level, out extra_gold);
			Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_reward_gold"), Welrevan.ConvertGold(reward));
			reward_gold_text_.text =  Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
			Singleton<CommonValue>.Instance.ClearString ();
			if(module.init_module_info_.reward_levelup_tp_ >0 )
			{
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_upgrade_need_tp"), module.init_module_info_.reward_levelup_tp_.ToString("#,#"));
			}
			else
			{
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat (MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue ("popup_upgrade_need_tp"), "-");
			}
			reward_tp_text_.text =  Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
		}

		// 레이캐스트 타겟들을 일시정지 한다.
		foreach (var go in blocks_raycast_tragets_) 
		{
			go.GetComponent<UnityEngine.CanvasGroup> ().blocksRaycasts = false;
		}

        // Opening animates alpha from 0 to 1 and scale from 0 to 1, each over one second; this
        // object needs a CanvasGroup.
        if (open_motion_skip_ == false)
        {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            cg.alpha = 0.0f;
            DOTween.To(() => cg.alpha, x => cg.alpha = x, 1f, 1f);

            // 팝업 사이즈 설정 
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 1f);
        }

		popup_back_.gameObject.SetActive (true);
	}

	// 팝업 창을 닫아준다.
	public void HidePopup()
	{
		// Stops any Invoke calls pending on this component before hiding.
		CancelInvoke ();

		// 레이캐스트 타겟들을 활성화 한다. 
		foreach (var go in blocks_raycast_tragets_) 
		{
			go.GetComponent<UnityEngine.CanvasGroup> ().blocksRaycasts = true;
		}

		// 팝업 사이즈 설정 
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
		// Alpha fades over 0.3 s and scale shrinks over 0.5 s, both within the 0.7 s that OnHide
		// waits before deactivating.
		DOTween.To(() => cg.alpha, x => cg.alpha = x, 0.0f, 0.3f);
		transform.DOScale (Vector3.zero, 0.5f);

		// Started by name, so renaming OnHide breaks this call only at run time.
		StartCoroutine("OnHide");

		// The backdrop goes away at once, while the popup itself is still animating out.
		popup_back_.gameObject.SetActive (false);
	}

	public void OnClickUpgrade()
	{

		// Buying and changing close the popup; a level-up keeps it open and refreshes it.
		if(module_.save_module_data_.active_module_slot_ == 0 )
		{
			module_.OnClickBuyButton ();
			HidePopup ();
			return;
		}

		if(module_.Save_module_Data.current_level_ == module_.init_module_info_.lv_max_ )
		{
			module_.OnClickUpgradeButton();
			HidePopup ();
			return;
		}
		else
		{
			// After the level-up, ReOpen redraws the same module without the open animation,
			// showing the new level and the next costs.
			module_.OnClickLevelUpButton ();
            // 변화된 정보를 다시 보여준다. 
            ReOpen();
		}

	}

    public void ReOpen()
    {
        // Stays true until OnHide runs, so repeated level-ups keep refreshing without animation.
        open_motion_skip_ = true;
        OpenPopup(module_);
    }

	IEnumerator OnHide()
	{
		// Waits for the close tweens started in HidePopup to finish before deactivating.
		yield return new WaitForSeconds(0.7f);

		gameObject.SetActive (false);

        open_motion_skip_ = false;
	}
}
