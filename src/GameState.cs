/*
 * Base state holder shared by the intro and in-game controllers: it keeps the current Game_State
 * and an active flag, and leaves the change and begin, run and end hooks empty for subclasses to
 * fill.
 */
using UnityEngine;

public class GameState  : MonoSingleton<GameState> {
    private bool current_active_state;    
    protected Game_State current_gamestate_;

    public bool ActiveState
    {
        get{ return current_active_state; }
        set{ current_active_state = value; }
    }

    public Game_State CurrentState
    {
        get{ return current_gamestate_; }
    }
	
    public virtual void ChangeState(Game_State new_State)
    {

    }

    public virtual void ExecuteBeginState()
    {

    }
    
    public virtual void ExecuteState()
    {

    }

    public virtual void ExecuteEndState()
    {

    }
}
