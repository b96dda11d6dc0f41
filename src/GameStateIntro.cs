/*
 * Plays the intro before the in-game controller. ExecuteBeginState enters Intro_Game, loads local
 * settings and applies sound. Each state change resets a 2000 ms countdown that ExecuteState
 * drains, and when it runs out the intro asks for Intro_Prolog. The prolog shows only on a first
 * connection, with cartoon music, and ends through PrologEndCallback; otherwise the intro jumps
 * straight to Intro_End. Intro_End hides the images, destroys this object after a second and hands
 * over through ingame_.ExecuteBeginState.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameStateIntro : GameState
{
    /// <summary>
    /// Milliseconds left before the intro advances; reset to default_time on every real state
    /// change.
    /// </summary>
    private float check_time_ = 0.0f;
    /// <summary>
    /// 2000 ms, that is 2 seconds per intro step.
    /// </summary>
    private float default_time = 2000.0f;

    public  Prolog  prolog_;
    
    public Image company_img_;
    public Image game_img_;

    public GameObject loding_effect_;

	//인트로게임이 종료되면 GameStateIngame 활성화
    public GameStateIngame ingame_;
    private int cartoon_bgm_ = -1;

    void Start()
    {
        company_img_.gameObject.SetActive( false );
        game_img_.gameObject.SetActive( false );
        
        loding_effect_.SetActive( false );

        if( prolog_ )
        {
            prolog_.gameObject.SetActive(false);

            // PrologEndCallback is handed to the prolog as callback_, and it is the only way
            // Intro_Prolog leaves in this class.
            prolog_.callback_ = PrologEndCallback;
        }
    }

    void FixedUpdate()
    {
        // None means the intro hasn't begun and Intro_End means it is over; neither one ticks.
        if( current_gamestate_ == Game_State.None )
            return;

        if( current_gamestate_ == Game_State.Intro_End )
            return;

        ExecuteState();
    }

    public  override void ExecuteBeginState()
    {
        ActiveState = true;

        ActiveIntroGame();
        
        // 음악도 설정을 한다.
        MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.LoadData();

        // Any nonzero play_sound_ turns sound on; LoadData defaults it to 100, and the same load
        // supplies first_connect_, which Intro_Prolog reads later.
        if( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.play_sound_ != 0 )
        {
            MonoSingleton<SoundManager>.Instance.Enbale_Sound = true;
            MonoSingleton<SoundManager>.Instance.PlayBGM();
        }
        else
            MonoSingleton<SoundManager>.Instance.Enbale_Sound = false;
            
        MonoSingleton<Game_Manager>.Instance.UpdateGameQulity();
    }
    
    public override void ExecuteState()
    {
        // deltaTime is in seconds, so it is scaled to milliseconds to match default_time. At a
        // 0.02 s fixed step this drains 20 per tick, so 2000 lasts 100 ticks.
        check_time_ -= Time.deltaTime*1000f;

        if( check_time_ > 0f )
            return;

        // Once the countdown expires, every tick asks for Intro_Prolog; ChangeState ignores the
        // repeats while that state is current.
        ActiveProlog();
    }

    public override void ExecuteEndState()
    {
        game_img_.gameObject.SetActive( false );
        company_img_.gameObject.SetActive( false );
        loding_effect_.SetActive( false );

        ActiveState = false;

        // The destroy is delayed by one second, so the handover below runs while this object still
        // exists.
        Destroy(this.gameObject , 1.0f );

        if( null == ingame_ )
            return;

        ingame_.ExecuteBeginState();
    }

    public override void ChangeState(Game_State new_State)
    {
        if( current_gamestate_ == new_State )
            return;

        // The countdown restarts only for a real change, because the same-state check returns
        // before this line.
        check_time_ = default_time;

        switch( current_gamestate_ )
        {
            case Game_State.Intro_Company:
                break;
            case Game_State.Intro_Game:
                break;
            case Game_State.Intro_Prolog:
                // Destroys the Prolog component when leaving Intro_Prolog.
                Destroy(prolog_);
                break;
        }

        switch( new_State )
        {
            case Game_State.Intro_Company:
                {
                    company_img_.gameObject.SetActive( true );
                    loding_effect_.SetActive( true );
                }
                break;
            case Game_State.Intro_Game:
                {
                    game_img_.gameObject.SetActive( true );
                    loding_effect_.SetActive( true );

                    
                }
                break;
            case Game_State.Intro_Prolog:
                {
                    loding_effect_.SetActive( false );

                    // Only a first connection shows the prolog.
                    if( MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.first_connect_ == true )
                    {
                        prolog_.gameObject.SetActive( true );
                        cartoon_bgm_ = MonoSingleton<SoundManager>.Instance.PlaySound( AudioType.cartoon_bgm , true, 0.2f );
                    }
                    else
                    {
                        // This nested change runs ExecuteEndState and sets current_gamestate_ to
                        // Intro_End, which this call must not overwrite.
                        ChangeState( Game_State.Intro_End );
                        return;
                    }
                }
                break;
            case Game_State.Intro_End:
                // Runs before current_gamestate_ is updated at the end of this method.
                ExecuteEndState();
                break;
        }

        current_gamestate_ = new_State;
    }

    public void PrologEndCallback()
    {
        // Stops the prolog music before the intro ends.
        if( cartoon_bgm_ > 0 ) 
        {
            MonoSingleton<SoundManager>.Instance.StopSound( cartoon_bgm_ );
        }
        
        ChangeState( Game_State.Intro_End );
    }
    
    public void ActiveIntroGame()
    {
        ChangeState(Game_State.Intro_Game);     
    }

    public void ActiveProlog()
    {
        ChangeState( Game_State.Intro_Prolog );
    }
}
