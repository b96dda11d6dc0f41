/*
 * Holds device-local settings and booster timing, stored key by key through EncryptedPlayerPrefs.
 * Reset fills in defaults from the current real time and the device language. SaveData writes
 * every field. LoadData reads them back with a default for each key and falls back to the system
 * language when no language was stored. SetBoostTime updates one booster time and writes only that
 * key at once. Booster times are stored as invariant-culture strings and flags as 0 or 1 ints.
 */
using UnityEngine;
using System.Globalization;

[System.Serializable]
public class Game_Local_Save_Data
{
    /// <summary>
    /// Stored under boost_data_gold, boost_data_multi_elec and boost_data_battery; set and read
    /// through SetBoostTime and GetBoostTime.
    /// </summary>
    public System.DateTime boost_time_reward_gold_;
    public System.DateTime boost_time_multi_elec_;
    public System.DateTime boost_time_double_battery_;

    /// <summary>
    /// GameStateIngame.EnableGame zeroes these three after an absence of at least
    /// min_check_second_.
    /// </summary>
    public float boost_gold_remain_time_;
    public float boost_signal_remain_time_;
    public float boost_battery_remain_time_;

    public bool connected_longin_;
    public bool load_cloud_data_;

    /// <summary>
    /// -1 means no language is chosen; LoadData treats any value of -1 or below as missing.
    /// </summary>
    public int   selected_language_ = -1;
    public string owner_id_         = string.Empty;
    /// <summary>
    /// GameStateIntro treats any nonzero value as sound on; the default is 100.
    /// </summary>
    public int   play_sound_;

    public bool  active_notication_;
    /// <summary>
    /// While true, the intro shows the prolog.
    /// </summary>
    public bool  first_connect_ = true;
    public int   banner_close_day_;

	/// <summary>
	/// Bit flags. Read and change them with Welrevan.IsState, AddState and SubState so that other bits
	/// stay as they are.
	/// </summary>
	public int help_view_;	//도움말 제공 여부 ( bit 값 )

    public bool qulity_high_;

    public Game_Local_Save_Data()
    {

    }

    public void Reset()
    {
        // All three booster times start at the current real time from Time_Manager.
        System.DateTime date = MonoSingleton<Time_Manager>.Instance.GetRealTime();
        boost_time_reward_gold_ = boost_time_multi_elec_ = boost_time_double_battery_ = date;

        // Korean maps to Korea, Japanese to Japan, and any other system language to English.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:    selected_language_ = (int) ELanguage.Korea;    break;
            case SystemLanguage.Japanese:  selected_language_ = (int) ELanguage.Japan;    break;
            default :
                selected_language_ = (int) ELanguage.English;
                break;
        }

		connected_longin_  = false;
        load_cloud_data_   = false;
        owner_id_          = string.Empty;
        play_sound_        = 100;
        active_notication_ = true;
		first_connect_     = true;
		help_view_ = 0;
        banner_close_day_ = 0;
        boost_gold_remain_time_ 
            = boost_signal_remain_time_ 
            = boost_battery_remain_time_ 
            = 0.0f;

        qulity_high_ = false;
    }

    public void SetBoostTime( AD_BOOSTER_EVENT type , System.DateTime time )
    {
        switch ( type )
        {
            case AD_BOOSTER_EVENT.Ad_Booster_Battery:
                boost_time_double_battery_ = time;
                // Written in the invariant culture, so a change of the device's language or region
                // still reads it back in LoadData.
                EncryptedPlayerPrefs.SetString("boost_data_battery",   boost_time_double_battery_.ToString(CultureInfo.InvariantCulture) );
                break;
            case AD_BOOSTER_EVENT.Ad_Booster_Elec:
                boost_time_multi_elec_ = time;
                 EncryptedPlayerPrefs.SetString("boost_data_multi_elec" , boost_time_multi_elec_.ToString(CultureInfo.InvariantCulture) );
                break;
            case AD_BOOSTER_EVENT.Ad_Booster_Gold:
                boost_time_reward_gold_ = time;
                EncryptedPlayerPrefs.SetString("boost_data_gold", boost_time_reward_gold_.ToString(CultureInfo.InvariantCulture) );
                break;
        }        
    }

    public System.DateTime GetBoostTime( AD_BOOSTER_EVENT type )
    {
        switch( type)
        {
            case AD_BOOSTER_EVENT.Ad_Booster_Battery:
                return boost_time_double_battery_;
            case AD_BOOSTER_EVENT.Ad_Booster_Elec:
                return boost_time_multi_elec_;
            case AD_BOOSTER_EVENT.Ad_Booster_Gold:
                return boost_time_reward_gold_;
        }
        // A type not listed above gets DateTime.MinValue.
        return System.DateTime.MinValue;
    }

    /// <summary>
    /// Writes every field, with each bool as 0 or 1, and returns true in every case.
    /// </summary>
    public bool SaveData()
    {
        EncryptedPlayerPrefs.SetString( "boost_data_battery",    boost_time_double_battery_.ToString(CultureInfo.InvariantCulture) );
        EncryptedPlayerPrefs.SetString( "boost_data_multi_elec", boost_time_multi_elec_.ToString(CultureInfo.InvariantCulture) );
        EncryptedPlayerPrefs.SetString( "boost_data_gold",       boost_time_reward_gold_.ToString(CultureInfo.InvariantCulture) );
        EncryptedPlayerPrefs.SetString( "data_owner", owner_id_.ToString() );
        EncryptedPlayerPrefs.SetInt("language_type", selected_language_ );
        EncryptedPlayerPrefs.SetInt("connected_login", ( ( connected_longin_ == true ) ? 1 : 0 ) );
        EncryptedPlayerPrefs.SetInt("load_cloud_data", ( ( load_cloud_data_ == true ) ? 1 : 0 ));
        EncryptedPlayerPrefs.SetInt("play_sound",   play_sound_ );
        EncryptedPlayerPrefs.SetInt("notication",   ( ( active_notication_ == true ) ? 1 : 0 ) );
        EncryptedPlayerPrefs.SetInt("firstconnect", ( ( first_connect_ == true ) ? 1 : 0 ) );
        EncryptedPlayerPrefs.SetInt("helpview", help_view_);		
		EncryptedPlayerPrefs.SetInt("bannerview", banner_close_day_);		
        EncryptedPlayerPrefs.SetFloat( "boost_remaintime_battery",    boost_battery_remain_time_);
        EncryptedPlayerPrefs.SetFloat( "boost_remaintime_multi_elec", boost_signal_remain_time_);
        EncryptedPlayerPrefs.SetFloat( "boost_remaintime_gold",       boost_gold_remain_time_);
        EncryptedPlayerPrefs.SetInt( "game_qulity", (qulity_high_== true)?1:0 );
        return true;
    }

    public bool LoadData()
    {
        System.DateTime date = MonoSingleton<Time_Manager>.Instance.GetRealTime();
        // Current time is the fallback for any booster whose key is empty or missing; a time that
        // cannot be read leaves its booster free.
        boost_time_reward_gold_ = boost_time_multi_elec_ = boost_time_double_battery_ = date;

        string saved_date = null;
        // boost booster
        saved_date = EncryptedPlayerPrefs.GetString( "boost_data_gold", string.Empty );
        if (string.IsNullOrEmpty(saved_date) == false) {
            System.DateTime.TryParse(saved_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out boost_time_reward_gold_);
        }
        saved_date = EncryptedPlayerPrefs.GetString( "boost_data_multi_elec", string.Empty );
        if ( string.IsNullOrEmpty( saved_date ) == false) {
            System.DateTime.TryParse(saved_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out boost_time_multi_elec_);
        }
        saved_date = EncryptedPlayerPrefs.GetString( "boost_data_battery", string.Empty );
        if (string.IsNullOrEmpty(saved_date) == false) {
            System.DateTime.TryParse(saved_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out boost_time_double_battery_);
        }

        selected_language_ = EncryptedPlayerPrefs.GetInt("language_type", -1 );

        // The stored value is missing or negative, so the language is chosen from the system
        // language the same way as in Reset.
        if( selected_language_ <= -1 )
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:    selected_language_ = (int) ELanguage.Korea;    break;
                case SystemLanguage.Japanese:  selected_language_ = (int) ELanguage.Japan;    break;
                default :
                    selected_language_ = (int) ELanguage.English;
                    break;
            }
        }

        // connected_login and load_cloud_data count any nonzero value as true, but notication,
        // firstconnect and game_qulity count only exactly 1. When those keys are missing,
        // notifications are on, first_connect_ is true and high quality is chosen.
        connected_longin_   = ( EncryptedPlayerPrefs.GetInt("connected_login", 0) == 0 ) ? false : true ;
        load_cloud_data_    = (EncryptedPlayerPrefs.GetInt("load_cloud_data" , 0 ) == 0 ) ? false : true ;
        owner_id_ = EncryptedPlayerPrefs.GetString("data_owner", string.Empty);
        play_sound_         = EncryptedPlayerPrefs.GetInt("play_sound", 100);
        active_notication_  = ( EncryptedPlayerPrefs.GetInt("notication" , 1 ) == 1 ) ? true : false ;
        first_connect_      = ( EncryptedPlayerPrefs.GetInt("firstconnect" , 1 ) == 1 ) ? true : false;
		help_view_ =  EncryptedPlayerPrefs.GetInt("helpview", 0 );
        banner_close_day_ = EncryptedPlayerPrefs.GetInt("bannerview", 0);
        boost_battery_remain_time_ = EncryptedPlayerPrefs.GetFloat("boost_remaintime_battery", 0.0f);
        boost_signal_remain_time_ = EncryptedPlayerPrefs.GetFloat("boost_remaintime_multi_elec", 0.0f);
        boost_gold_remain_time_ = EncryptedPlayerPrefs.GetFloat("boost_remaintime_gold", 0.0f);
        qulity_high_ = ( EncryptedPlayerPrefs.GetInt("game_qulity" , 1 ) == 1 ) ? true : false;
        return true;
    }
}
