/*
 * Drives the in-game part of startup as a state machine. The intro calls ExecuteBeginState, which
 * shows this object and enters Login. Login either goes straight to Loading in a debug build or
 * waits for the GPGSMgr callback. Loading waits for save data, the board load and at least 5
 * seconds, then moves to Game, which shows the board, canvases and UI and settles the time spent
 * offline. Board_Upgrade shows a two-page panel while a board loads, then fades into Game.
 * ChangeState runs the Disable step of the state being left before the Enable step of the new one,
 * and time_check_ is shared by Loading and Upgrade as the start of their minimum wait.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameStateIngame : GameState
{
    /// <summary>
    /// Time.time when Loading or Upgrade began, compared against their minimum waits of 5 and 12
    /// seconds; ExecuteStateUpgrade stamps it again after it starts the fade.
    /// </summary>
    private float time_check_ = 0.0f;

    public Canvas   module_canvas_;
    public Canvas   effect_canvas_;
    public Canvas   main_cancas_;
    public Image    fade_panel_;
    public GameObject upgrade_panel_;
    /// <summary>
    /// Handle returned by SoundManager.PlaySound for the looping upgrade music, kept so it can be
    /// stopped; -1 when nothing is held.
    /// </summary>
    private int     cartoon_bgm_ = -1;
    /// <summary>
    /// True while a GPGSMgr login is pending, so RequestLogin won't start a second one until
    /// LoginCallBack clears it.
    /// </summary>
    private bool    joining_ = false;

	//어플리케이션 초기 설정. 항상 세로 모드로, 30 프레임으로 고정 해둔다.
    void Awake()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Application.targetFrameRate = 30;
    }

    void Start()
    {
        // The object stays hidden until the intro calls ExecuteBeginState, and each Disable step
        // runs once so the panels, board, canvases, UI and loading BGM start out off.
        gameObject.SetActive(false);
        MonoSingleton<GPGSMgr>.Instance.InitializeGPGS();

        DisableLogin();
        DisableLoading();
        DisableGame();
        DisableUpgrade();
    }

    void FixedUpdate()
    {
        // Compares by the enum's numeric order, so only values from InGame_Login through
        // InGame_End reach ExecuteState; the Upgrade polling depends on InGame_Board_Upgrade lying
        // in that range.
        if ( current_gamestate_ < Game_State.InGame_Login || current_gamestate_ > Game_State.InGame_End)
            return;

        ExecuteState();
    }

    public  override void ExecuteBeginState()
    {
        ActiveState = true;
        gameObject.SetActive( true );

        // Entering Login calls RequestLogin through EnableLogin.
        ChangeState(Game_State.InGame_Login );
    }

    public override void ExecuteState()
    {
        // Only Loading and Upgrade poll each tick; Login and Game move on through calls such as
        // RecvActiveLoading and RecvActiveInGame.
        switch( current_gamestate_ )
        {
            case Game_State.InGame_Login:
                break;
            case Game_State.InGame_Loading:
                ExecuteStateLoading();
                break;
            case Game_State.InGame_Game:
                break;
            case Game_State.InGame_Board_Upgrade:
                ExecuteStateUpgrade();
                break;
        }
    }

    public override void ExecuteEndState()
    {
        ActiveState = false;
    }

    public override void ChangeState(Game_State new_State)
    {
        // A request for the current state is ignored, so Enable steps such as starting BGM or
        // stamping timers don't repeat.
        if( current_gamestate_ == new_State )
            return;

        // The state being left is torn down first; InGame_End has no Disable step.
        switch( current_gamestate_ )
        {
            case Game_State.InGame_Login:
                DisableLogin();
                break;
            case Game_State.InGame_Loading:
                DisableLoading();
                break;
            case Game_State.InGame_Game:
                DisableGame();
                break;
            case Game_State.InGame_Board_Upgrade:
                DisableUpgrade();
                break;
        }

        // Set before the Enable step so that a nested change made inside it sees the new state as
        // current. Example in a debug build: ChangeState(Login) sets Login, EnableLogin calls
        // RequestLogin, which calls RecvActiveLoading, and ChangeState(Loading) then disables
        // Login and enables Loading.
        current_gamestate_ = new_State;

        switch( new_State )
        {
            case Game_State.InGame_Login:
                EnableLogin();
                break;
            case Game_State.InGame_Loading:
                EnableLoading();
                break;
            case Game_State.InGame_Game:
                EnableGame();
                break;
            case Game_State.InGame_End:
                // End only clears ActiveState; whatever the previous state's Disable step left
                // visible stays as it is.
                ExecuteEndState();
                break;
            case Game_State.InGame_Board_Upgrade:
                EnableUpgrade();
                break;
        }
    }

	//현재 게임의 스테이터스는 Login 상태. 로그인 체크. GPGS 인터페이스 실행
    private void EnableLogin()
    {
        RequestLogin();
    }

    private void DisableLogin()
    {
        MonoSingleton<UI_Manager>.Instance.DisableLobbyUI();
    }

	//로딩 상태.
    private void EnableLoading()
    {
        // Music starts first; a missing main_board_ logs an error and returns before the timer,
        // the panel and the save load are set up.
        MonoSingleton<SoundManager>.Instance.PlayBGM();

        if( null == MonoSingleton<Board_Manager>.Instance.main_board_ )
        {
            Debug.LogError( "phone_board_ invalid data " );
            return;
        }

        // Start of the 5-second minimum checked in ExecuteStateLoading.
        time_check_ = Time.time;
        
        Transform load_tr = transform.Find( "LoadingPanel" );

        if( load_tr && load_tr.gameObject )
        {
            load_tr.gameObject.SetActive( true );

            Text tip_text = load_tr.GetComponentInChildren<Text>();

            if( tip_text )
            {
                // The StringBuilder in CommonValue is shared, so it is cleared before each use.
                Singleton<CommonValue>.Instance.ClearString();
                // Random.Range with ints excludes the upper bound, so the tip key is one of
                // save_info_loading_0 to save_info_loading_3; a roll of 2 gives
                // save_info_loading_2.
                Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("save_info_loading_{0}", UnityEngine.Random.Range(0,4) );
                tip_text.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString() );
            }            
        }

        // ExecuteStateLoading waits on IsLoadedSaveData for this load before it goes further.
        MonoSingleton<Game_Data_Manager>.Instance.LoadSavedGameData();
        MonoSingleton<Board_Manager>.Instance.main_board_.gameObject.SetActive(true);
    }
   
   //로딩 상태에서 동작할 업데이트
    void ExecuteStateLoading()
    {
		//저장된 게임 데이터 확인이 끝났는지 확인한다.
        if( MonoSingleton<Game_Data_Manager>.Instance.IsLoadedSaveData == false )
            return;

        // A save that isn't valid falls back to LoadGameData and a fresh BoardLoad; the IsLoading
        // check below then waits for that board.
        if( MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.vailde_data == false )
        {
            MonoSingleton<Game_Data_Manager>.Instance.LoadGameData();
			MonoSingleton<Board_Manager>.Instance.main_board_.BoardLoad();
        }

		//보드를 설정한다
		if (MonoSingleton<Board_Manager>.Instance.main_board_.IsLoading() == true)
			return;

		//최소 보장 5초를 체크한다.
		if (Time.time - time_check_ < 5.0f)
			return;
		
		// Reached only once save data is loaded, the board is no longer loading and at least 5 s
		// have passed. Example: Loading entered at Time.time 10.0 and board done at 12.3; the
		// switch happens on the first tick at or after 15.0.
		ChangeState(Game_State.InGame_Game);
    }

    void DisableLoading()
    {
        // Also called from Start, so the panel is hidden and BGM stopped even before any loading.
        Transform load_tr = transform.Find( "LoadingPanel" );

        if(  load_tr && load_tr.gameObject )
        {
            load_tr.gameObject.SetActive( false );
        }   

        MonoSingleton<SoundManager>.Instance.StopBGM();
    }
    
	//게임 상태. Ui 활성화
    void EnableGame()
    {
        if( fade_panel_ )
        {
            // The panel is forced to opaque black, then faded to transparent linearly over 5 s,
            // revealing the game underneath.
            fade_panel_.color = new Color(0.0f, 0.0f, 0.0f,1.0f);
            fade_panel_.DOFade( 0.0f, 5.0f ).SetEase(Ease.Linear);
        }

        if( null == MonoSingleton<Board_Manager>.Instance.main_board_ )
        {
            Debug.LogError( "invalide phone_board " );
            return;
        }

        // The board may already be active from Loading or Upgrade; it is only switched on if it
        // isn't.
        if( MonoSingleton<Board_Manager>.Instance.main_board_.gameObject.activeSelf == false )
            MonoSingleton<Board_Manager>.Instance.main_board_.gameObject.SetActive( true );

        // sec stays 0 unless Time_Manager.IsReady, so offline time counts as zero when the time
        // source isn't ready.
        double sec = 0f;
        System.TimeSpan span = MonoSingleton<Time_Manager>.Instance.GetSpanTime();
        
        if( Time_Manager.IsReady )
        {
            // Seconds since the last connection, so span.TotalSeconds and last_connect_time_ must
            // use the same scale. Example: 10000 minus 6400 gives 3600 seconds away.
            sec = span.TotalSeconds - MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.last_connect_time_;
        }

        // An absence of at least min_check_second_ zeroes the remaining time of all three boosts.
        if( sec >= Game_Manager.min_check_second_ )
        {
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_gold_remain_time_ = 0.0f;
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_signal_remain_time_ = 0.0f;
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.boost_battery_remain_time_ = 0.0f;
        }
        
        MonoSingleton<Board_Manager>.Instance.main_board_.PlayBoard();

        if( module_canvas_ )
            module_canvas_.gameObject.SetActive( true );

        if( effect_canvas_ )
            effect_canvas_.gameObject.SetActive( true );

        MonoSingleton<UI_Manager>.Instance.ActiveIngameUI();

        if( Time_Manager.IsReady )
        {
            if( sec >= Game_Manager.min_check_second_ )
                MonoSingleton<Game_Manager>.Instance.DormantCheck( sec );
            
            MonoSingleton<Game_Manager>.Instance.NeedSaveLastConnectTime = true;

			//로딩할때 접속 시간을 기준하여 보드의 수리주기를 다시 체크한다.
            MonoSingleton<Game_Manager>.Instance.AppleyBreakDown( (int) (sec/Singleton<CommonValue>.Instance.break_down_rest_check_time_) );
        }
    }
    
    void DisableGame()
    {
        // Tear-down runs in the reverse direction of EnableGame: UI first, then the board, the
        // canvases and any loading panel.
        MonoSingleton<UI_Manager>.Instance.DisableIngameUI();

        if( null == MonoSingleton<Board_Manager>.Instance.main_board_ )
        {
            Debug.LogError( "invalide phone_board " );
            return;
        }

        MonoSingleton<Board_Manager>.Instance.main_board_.gameObject.SetActive(false);

        if( module_canvas_ )
            module_canvas_.gameObject.SetActive( false );

        if( effect_canvas_ )
            effect_canvas_.gameObject.SetActive( false );

        Transform load_tr = transform.Find( "LoadingPanel" );

        if( load_tr )
            load_tr.gameObject.SetActive( false );
    }

    void EnableUpgrade()
    {
        /*
        그림 및 사운드 On
        */

        if( null == MonoSingleton<Board_Manager>.Instance.main_board_ )
        {
            Debug.LogError( "phone_board_ invalid data " );
            return;
        }

        // An earlier music handle is stopped before a new loop starts, so two loops don't play at
        // once.
        if( cartoon_bgm_ > 0 )
        {
            MonoSingleton<SoundManager>.Instance.StopSound(cartoon_bgm_);
            cartoon_bgm_ = -1;
        }

        cartoon_bgm_ = MonoSingleton<SoundManager>.Instance.PlaySound( AudioType.cartoon_bgm , true, 0.2f );

        upgrade_panel_.SetActive( true );

        // first and second are the two pages of the upgrade panel; first shows while loading. If
        // either child is missing, the method returns here, before the tip, the timer and the
        // board load.
        Transform first = upgrade_panel_.transform.Find( "first" );
        Transform second = upgrade_panel_.transform.Find( "second" );

        if( null != first && null != second )
        {
            first.gameObject.SetActive( true );
            second.gameObject.SetActive( false );
        }
        else
            return;

        Transform tip = first.Find( "Tip" );

        if( null == tip )
            return;

        int key = MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.board_key_;
        Board_Info info = null;
        
        if( false == MonoSingleton<Board_Manager>.Instance.GetBoardInfo( key , out info ) )
            return;

        // Example: generation_ 3 gives gen 2, the text key cartoon_change_02 ("D2" pads to two
        // digits), and DrawImage receives 1.
        int gen = info.generation_ - 1;

        Singleton<CommonValue>.Instance.ClearString();

        Text tip_text = tip.GetComponentInChildren<Text>();
        
        if( tip_text )
        {
            Singleton<CommonValue>.Instance.my_stringbuilder_.AppendFormat("cartoon_change_{0}" , gen.ToString("D2") );
            tip_text.text = MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( Singleton<CommonValue>.Instance.my_stringbuilder_.ToString() );
        }

        GenerationImage gen_Image = tip.GetComponentInChildren<GenerationImage>();

        if( gen_Image )
        {
            gen_Image.DrawImage( gen-1 , false , false );
        }

        // Start of the 12-second minimum checked in ExecuteStateUpgrade.
        time_check_ = Time.time;

        MonoSingleton<Board_Manager>.Instance.main_board_.gameObject.SetActive(true);
		// ExecuteStateUpgrade polls IsLoaded for this load.
		MonoSingleton<Board_Manager> .Instance.main_board_.BoardLoad();
    }

    void ExecuteStateUpgrade()
    {
		//새로 업그레이드한 보드의 리소스를 모두 읽었는지 확인한다.
        if( MonoSingleton<Board_Manager>.Instance.main_board_.IsLoaded() == false )
            return;

        //최소 보장 12초를 체크한다.
        if( Time.time - time_check_ < 12.0f )
            return;

        // After the load and 12 s, the second page replaces the first. Without either page or the
        // Image, the state goes straight to Game.
        Transform first = upgrade_panel_.transform.Find( "first" );
        Transform second = upgrade_panel_.transform.Find( "second" );

        if( null != first && null != second )
        {
            first.gameObject.SetActive( false );
            second.gameObject.SetActive( true );

            Image image = second.GetComponent<Image>();

            if( image )
            {
                // The tween starts and ends at white, so it only delays RecvActiveInGame by 8
                // seconds.
                image.color = Color.white;
                image.DOColor( Color.white , 8.0f ).OnComplete(()=>{
                    RecvActiveInGame();
                });

                // Restarting the 12-second wait keeps the following ticks from swapping pages and
                // starting another tween before the 8-second one completes and leaves the state.
                time_check_ = Time.time;
            }
            else
                ChangeState(Game_State.InGame_Game);
        }
        else
            ChangeState(Game_State.InGame_Game);
    }
    
    void DisableUpgrade()
    {
        // Also called from Start, so the panel begins hidden.
        upgrade_panel_.SetActive( false );

        if( cartoon_bgm_ > 0 )
        {
            MonoSingleton<SoundManager>.Instance.StopSound(cartoon_bgm_);
            cartoon_bgm_ = -1;
        }

    }

	//로딩 실행
    public void RecvActiveLoading()
    {       
        ChangeState( Game_State.InGame_Loading );

        // The ad load is requested after the switch to Loading has already run EnableLoading.
        MonoSingleton<AdMobManager>.Instance.LoadAd();

    }

	//게임으로 넘어감
    public void RecvActiveInGame()
    {
        ChangeState( Game_State.InGame_Game );
    }
    
    public void RequestLogin()
    {
        // Ignored while a login is pending.
        if( joining_ )
            return;
		
        // Debug builds skip sign-in and go straight to Loading without setting joining_.
        if( Welrevan.IsTestClient() == true )
        {
            RecvActiveLoading();
            return;
        }

        joining_ = true;
        // The result arrives in LoginCallBack.
        MonoSingleton<GPGSMgr>.Instance.Login(this.LoginCallBack);
    }

    public void GuestLogin()
    {
        RecvActiveLoading();
    }
    
	//로그인 실패 여부에 따라 넘어감
	public void LoginCallBack(bool result)
    {
        // Cleared on either result, so a later RequestLogin can try again.
        joining_ = false;
        
        if(false == result)//로그인실패 그래도 넘어가야함
        {
            // 게임로그인
            MonoSingleton<GPGSMgr>.Instance.user_login_fail_ = true;
            // A failed login still goes on to Loading, with user_login_fail_ set on GPGSMgr.
            RecvActiveLoading();
            return;
        }

        Debug.Log ("Authentication successful");

        string userInfo = "Username: " + Social.localUser.userName + 
            "\nUser ID: " + Social.localUser.id + 
            "\nIsUnderage: " + Social.localUser.underage;


        // Started by name, so the string must match LoginNextStep exactly.
        StartCoroutine( "LoginNextStep" );
    }

    IEnumerator LoginNextStep()
    {
        // One second after a successful login, connected_longin_ is set and Loading begins; after
        // another second, achievements load if they haven't already.
        yield return new WaitForSeconds(1.0f);

        {
            MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.connected_longin_ = true;
            RecvActiveLoading();
        }

        yield return new WaitForSeconds(1.0f);
        
        if( MonoSingleton<AchievementsMgr>.Instance.achievements_loaded_ == false )
            MonoSingleton<AchievementsMgr>.Instance.LoadAchievements();

    }
}
