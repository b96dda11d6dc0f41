/*
 * Runs one timed booster per button, chosen by event_type_, behind a toggle and two scrollbars:
 * apply_cool_ shows the boost time left and cool_ fills while the cooldown passes. When the toggle
 * turns on, OnClick applies the boost at once if the saved boost time has already passed.
 * Otherwise it opens a popup whose confirm answer goes to BoostingPopupClick, which spends gems if
 * there are enough or requests a rewarded video that reports back through AD_VideoResult.
 * ApplyBoost and RestoreBoost start the countdown, and FixedUpdate runs it down, mirrors it into
 * the save data and turns the toggle off at zero. OnClick then sees an off toggle and calls
 * DisapplyBoost.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;
using Stores;
using System.Collections;
using System;
using System.Collections.Generic;


public class BoosterButton : MonoBehaviour, AD_VideoInterface {

	public Toggle		toggle_;
	public Scrollbar	cool_;
	public Scrollbar	apply_cool_;
	public Image		play_img_;
	/// <summary>
	/// Cooldown length and the part still left. SetCoolTime writes both and UpdateCoolTime counts
	/// the second down.
	/// </summary>
	float				max_cooltime_;
	float				cur_cooltime_;
	/// <summary>
	/// Handle of the running UpdateCoolTime, or null when none runs. It is kept so SetCoolTime and
	/// StopCoolTime can stop the previous run first.
	/// </summary>
	Coroutine			coroutine_;
	/// <summary>
	/// Seconds of boost left and the length it started from; their ratio sizes apply_cool_. A value
	/// of zero or less means no boost is counting down.
	/// </summary>
	float				remain_time_;
	float				total_time_;
	/// <summary>
	/// One-shot flag set by RestoreBoost: the next OnClick only clears it and returns.
	/// </summary>
	bool				ignore_onclick_ = false;

	/// <summary>
	/// Selects which booster this button drives: the save field, ad video type, localization keys
	/// and every Event_Manager lookup.
	/// </summary>
	public AD_BOOSTER_EVENT	event_type_;

	// Use this for initialization
	void Start() {
		// Starting look: play image hidden, cooldown bar full, boost bar empty. Each is set only
		// when its reference is assigned.
		if( play_img_ ) {
			play_img_.gameObject.SetActive( false );
		}

		if( cool_ ) {
			cool_.size = 1.0f;
		}

		if( apply_cool_ ) {
			apply_cool_.size = 0.0f;
		}
	}

	/// <summary>
	/// Counts the boost down by the frame's delta time. For example, total 60 and remaining 30 sets
	/// the bar to 0.5.
	/// </summary>
	void FixedUpdate() {
		if( remain_time_ <= 0.0f ) {
			return;
		}
		remain_time_ -= Time.deltaTime;
		apply_cool_.size = remain_time_ / total_time_;
		// Writes the remaining seconds into the save field that matches the booster type on every
		// step, so the saved value follows the countdown.
		switch( event_type_ ) {
			case AD_BOOSTER_EVENT.Ad_Booster_Gold: {
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_gold_remain_time_ = remain_time_;
				break;
			}

			case AD_BOOSTER_EVENT.Ad_Booster_Elec:
			{
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_signal_remain_time_ = remain_time_;
				break;
			}

			case AD_BOOSTER_EVENT.Ad_Booster_Battery:
			{
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_battery_remain_time_ = remain_time_;
				break;
			}
		}

		// On the step that crosses zero the toggle is switched off. remain_time_ stays at or below
		// zero, so later steps return at the first check.
		if( remain_time_ <= 0.0f ) {
			toggle_.isOn = false;
		}
    }

	/// <summary>
	/// Receives the popup answer; OnClick registers it as ad_onclicked_. A false answer only
	/// switches the toggle back off.
	/// </summary>
	public void BoostingPopupClick(bool ok)
    {
        if (ok==false)
        {
            toggle_.isOn = false;
            return;
        }

        float cool_time = (float)MonoSingleton<Event_Manager>.Instance.GetBoostCoolTime(event_type_);
        DateTime boost_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime( event_type_ );
        DateTime curDateTime = MonoSingleton<Time_Manager>.Instance.GetRealTime();
        // Same check as in OnClick: if the saved time has passed, the full cooldown starts and the
        // boost applies at no cost.
        if (curDateTime > boost_time) {
            SetCoolTime(cool_time, cool_time);
            // 쿨타임
            ApplyBoost();
            return;
        }
        // With enough gems the cost is deducted and the boost follows the finished-video path. For
        // example, 10 gems and a cost of 3 leave 7 gems and apply the boost.
        if (MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.booster_point_cost_) {
            MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem -= Singleton<CommonValue>.Instance.booster_point_cost_;
            AD_VideoResult(RewardedVideoCloseType.complete);
            return;
        }
        // Otherwise a rewarded video of the matching type is requested, with this button as the
        // callback target for AD_VideoResult.
        switch (event_type_)
        {
            case AD_BOOSTER_EVENT.Ad_Booster_Battery:
                {
                    MonoSingleton<AdMobManager>.Instance.ShowADVideo(AD_Video_Type.Boost_Battery, this);
                    break;
                }

            case AD_BOOSTER_EVENT.Ad_Booster_Elec:
                {
                    MonoSingleton<AdMobManager>.Instance.ShowADVideo(AD_Video_Type.Boost_Elec, this);
                    break;
                }

            case AD_BOOSTER_EVENT.Ad_Booster_Gold:
                {
                    MonoSingleton<AdMobManager>.Instance.ShowADVideo(AD_Video_Type.Boost_Gold, this);
                    break;
                }
        }
    }

	public void OnClick( bool check ) {

        // Consumes the flag RestoreBoost sets, so its own programmatic switch-on does not open a
        // popup.
        if ( ignore_onclick_ ) {
			ignore_onclick_ = false;
			return;
		}

		if( false == toggle_.isOn ) {
			DisapplyBoost();
			return;
		}

        float cool_time = (float)MonoSingleton<Event_Manager>.Instance.GetBoostCoolTime(event_type_);
		DateTime boost_time = MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.GetBoostTime( event_type_ );
		DateTime curDateTime = MonoSingleton<Time_Manager>.Instance.GetRealTime();
		// Saved boost time already past: the cooldown restarts at full length and the boost
		// applies without a popup.
		if( curDateTime > boost_time ) {
			SetCoolTime(cool_time, cool_time);
			// 쿨타임
			ApplyBoost();
			return;
		}

		// Otherwise the wait still left goes into the popup. For example, a boost time 90 seconds
		// after now gives 90, which Welrevan.ConvertTime formats.
		double remain_seconds = ( boost_time - curDateTime ).TotalSeconds;
		System.String tempMsg = System.String.Empty;

		// The shared CommonValue builder is cleared, then gets the type's notice filled with the
		// boost application time, a line break and the common wait notice.
		Singleton<CommonValue>.Instance.ClearString();
		switch( event_type_ ) {
			case AD_BOOSTER_EVENT.Ad_Booster_Battery: {
				tempMsg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_battery");
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_battery_notice" ), MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ ).ToString() );
				break;
			}

			case AD_BOOSTER_EVENT.Ad_Booster_Elec: {
				tempMsg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_signal");
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_signal_notice" ), MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ ).ToString() );
				break;
			}

			case AD_BOOSTER_EVENT.Ad_Booster_Gold: {
				tempMsg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_gold");
				Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue("boosting_gold_notice" ), MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ ).ToString() );
				break;
			}
		}

		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendLine();

		System.String remain_text = Welrevan.ConvertTime( remain_seconds );
		Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat(
		          MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "boosting_common_notice" ),
				  remain_text.ToString() );

		// The content is copied out here because the same builder is cleared below and reused for
		// the button label.
		System.String tempContent = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
        // The popup offers an ad by default. If the gems cover booster_point_cost_, it switches to
        // the point type with a label showing that cost.
        Popup_Button_Type popType = Popup_Button_Type.Button_Two_Ad;
        string yesTxt = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "ad_message_04" );
        if ( MonoSingleton<Board_Manager>.Instance.main_board_.Current_Have_Gem >= Singleton<CommonValue>.Instance.booster_point_cost_ )
        {
            Singleton<CommonValue>.Instance.ClearString();
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "point_message_04" ), Singleton<CommonValue>.Instance.booster_point_cost_ );
            yesTxt = Singleton<CommonValue>.Instance.my_stringbuilder_.ToString();
            popType = Popup_Button_Type.Button_Two_Point;
        }

        // The callback is set before the popup opens, so its confirm button reaches
        // BoostingPopupClick.
        MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = BoostingPopupClick;
        MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup( tempMsg, tempContent, popType, "fastuse", "popup_close", yesTxt);
	}

    /// <summary>
    /// A completed video applies the boost. Load failure, forced close and a still-pending request
    /// each call OnCloseAD, clear the popup callback and show a one-button message. Any other
    /// result does nothing.
    /// </summary>
    public void AD_VideoResult(RewardedVideoCloseType type)
    {
		if( type == RewardedVideoCloseType.complete ) {
			ApplyBoost();
			return;
		}

        if( type == RewardedVideoCloseType.load_fail ) {
			OnCloseAD();
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string errorTitle = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "popup_ad_error_title" );
			string errorNotice = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "popup_ad_error_notice" );
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup( errorTitle,
                                                                  errorNotice,
													  			  Popup_Button_Type.Button_One,
													  			  "popup_ok",
													  			  System.String.Empty,
													  			  System.String.Empty );

            return;

		}

		if( type == RewardedVideoCloseType.close ) {
			OnCloseAD();
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string closeTitle = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "popup_ad_force_close" );
			string closeMsg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "popup_ad_force_close_msg" );
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup( closeTitle,
                                                                  closeMsg, 
													  			  Popup_Button_Type.Button_One,
													  			  "popup_ok",
													  			  System.String.Empty,
													  			  System.String.Empty );
            return;
		}

        if( type == RewardedVideoCloseType.requesting ) {
			OnCloseAD();
			MonoSingleton<UI_Manager>.Instance.popup_normal.ad_onclicked_ = null;
			string requestTitle = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "ad_video_request_title" );
			string requestMsg = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "ad_video_request_msg" );
			MonoSingleton<UI_Manager>.Instance.popup_normal.OpenPopup( requestTitle,
                                                                  requestMsg, 
													  			  Popup_Button_Type.Button_One,
													  			  "popup_ok",
													  			  System.String.Empty,
													  			  System.String.Empty );
            return;
		}
    }

	void OnCloseAD() {
		// The toggle is switched off only when Event_Manager reports no ad event for this type.
		if( false == MonoSingleton<Event_Manager>.Instance.IsAdEvent( event_type_ ) ) {
			toggle_.isOn = false;
		}
	}

	public void ApplyBoost() {
		// Both values start equal, so the boost bar starts full. An application time of zero or
		// less leaves everything unchanged.
		remain_time_ = MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ );
		total_time_ = MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ );
		if( remain_time_ <= 0.0f ) {
			return;
		}

		// The play image is hidden, the state registered and the toggle forced on and disabled, so
		// the user cannot switch it off while the boost runs. DisapplyBoost enables it again.
		play_img_.gameObject.SetActive( false );
		MonoSingleton<Event_Manager>.Instance.AddAdState(  event_type_, true );
		toggle_.isOn = true;
		toggle_.enabled = false;

		// Each applied boost raises the active count, passes it to the achievement, and adds 3
		// experience.
		MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_count_++;
		MonoSingleton<AchievementsMgr>.Instance.IncAchievement( AchievementType.Booster, MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.active_booster_count_ );

		MonoSingleton<Board_Manager>.Instance.main_board_.Current_Exp += 3;
	}

	/// <summary>
	/// Resumes a boost from a given remaining time against the full application time. For example,
	/// 45 left of 60 starts the bar at 0.75. Unlike ApplyBoost it registers the state with false
	/// and grants no achievement or experience.
	/// </summary>
	public void RestoreBoost( float remain_time ) {
		remain_time_ = remain_time;
		total_time_ = MonoSingleton<Event_Manager>.Instance.GetBoostApplicationTime( event_type_ );
		if( remain_time_ <= 0.0f ) {
			return;
		}
		play_img_.gameObject.SetActive( false );
		MonoSingleton<Event_Manager>.Instance.AddAdState(  event_type_, false );
		toggle_.enabled = false;
		if( false == toggle_.isOn ) {
			// Set before isOn so the change event it raises is ignored; a toggle already on raises
			// none, and the flag would swallow its later turn-off.
			ignore_onclick_ = true;
			toggle_.isOn = true;
		}
	}

	public void DisapplyBoost() {
		// Ends the boost: the play image shows, the state is removed, the countdown zeroed so
		// FixedUpdate idles, the toggle enabled and the bar emptied.
		play_img_.gameObject.SetActive( true );
		MonoSingleton<Event_Manager>.Instance.SubAdState( event_type_ );
		remain_time_ = 0.0f;
		toggle_.enabled = true;
		apply_cool_.size = 0.0f;
		// The toggle is turned off only when it is on, so an already-off toggle raises no change
		// event.
		if( toggle_.isOn ) {
			toggle_.isOn = false;
		}
	}

	/// <summary>
	/// Stores the cooldown and restarts the coroutine. Stopping the old one first keeps only one
	/// run updating cool_.
	/// </summary>
	public void SetCoolTime( float max_cooltime, float remain_cooltime ) {

		max_cooltime_ = max_cooltime;
		cur_cooltime_ = remain_cooltime;

		if( null != coroutine_ ) {
			StopCoroutine( coroutine_ );
			coroutine_ = null;
		}

		coroutine_ = StartCoroutine( "UpdateCoolTime" );
	}

	public void StopCoolTime() {
		if( null != coroutine_ ) {
			StopCoroutine( coroutine_ );
			coroutine_ = null;
		}

		cool_.size = 1.0f;
		if( play_img_.gameObject.activeSelf ) {
			play_img_.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Fills cool_ from 0 toward 1 as the cooldown passes. For example, max 60 with 15 left gives
	/// 0.75.
	/// </summary>
	IEnumerator UpdateCoolTime() {
		cool_.size = 0.0f;
		while( cur_cooltime_ > 0.0f ) {
			yield return null;
			cur_cooltime_ -= Time.deltaTime;
			cool_.size = 1.0f - ( cur_cooltime_ / max_cooltime_ );

			// The play image is shown during the cooldown unless an ad event is active for this
			// type.
			if( false == play_img_.gameObject.activeSelf &&
				false == MonoSingleton<Event_Manager>.Instance.IsAdEvent( event_type_ ) ) {
				play_img_.gameObject.SetActive( true );
			}
		}

		// The handle is cleared first, so StopCoolTime does not try to stop the coroutine it is
		// being called from.
		coroutine_ = null;
		StopCoolTime();
	}

	
}
