/*
 * Moves a signal object each frame along its generation's waypoint route, then tells the main
 * board and deletes itself. OnLoad records the battery state, and OnStart sets the route, the
 * speed and the start point. Update does nothing while path_ is null, so nothing moves before
 * OnStart, and DisablePhoneObject stops the signal by clearing path_ again.
 */
using UnityEngine;

/// <summary>
/// A signal that runs its generation's route (local positions under the signals container) in
/// CommonValue.signal_cycle_time_ seconds at an even speed, then tells the main board and deletes
/// itself.
/// </summary>
public class AutoPathElectricFx : Phone_Object
{
    /// <summary>
    /// Index into Path_Manager.waypoints_; it must be set before OnStart.
    /// </summary>
    public int generation_;
    private Vector3[] path_;
    private int index_;
    private float speed_;
    /// <summary>
    /// Pause calls add up; for example, 0.5 twice holds the signal for about one second.
    /// </summary>
    private float pause_time_;
    private bool weak_signal_;

    /// <summary>
    /// True for a signal sent while the battery was discharged.
    /// </summary>
    public bool Weak_Signal
    {
        get { return this.weak_signal_; }
    }

    public void OnLoad()
    {
        this.weak_signal_ = MonoSingleton<Board_Manager>.Instance.main_board_.battery_.IsState(Battery_State.Battery_State_Discharge);
    }

    public void OnStart()
    {
        Vector3[] route = MonoSingleton<Path_Manager>.Instance.waypoints_[this.generation_];
        float length = 0f;
        for (int i = 1; i < route.Length; ++i)
        {
            length += Vector3.Distance(route[i - 1], route[i]);
        }

        // Example: legs of 3 and 4 units with a 2 s cycle give 7 / 2 = 3.5 units per second.
        this.speed_ = length / Singleton<CommonValue>.Instance.signal_cycle_time_;
        this.transform.localPosition = route[0];
        // Starts at 1 because route[0] is already the position; a one-point route finishes on the
        // first Update.
        this.index_ = 1;
        this.path_ = route;
    }

    public void Pause(float seconds)
    {
        this.pause_time_ += seconds;
    }

    public override void DisablePhoneObject()
    {
        this.path_ = null;
    }

    void Update()
    {
        if (null == this.path_)
        {
            return;
        }

        // A frame spent paused never moves, even if the pause runs out during that frame.
        if (this.pause_time_ > 0f)
        {
            this.pause_time_ -= Time.deltaTime;
            return;
        }

        float move = this.speed_ * Time.deltaTime;
        // Leftover distance carries past corners: with move 5 and a corner 2 away, the signal
        // snaps to the corner, then goes 3 toward the next point.
        while (this.index_ < this.path_.Length)
        {
            Vector3 pos = this.transform.localPosition;
            float distance = Vector3.Distance(pos, this.path_[this.index_]);
            if (distance > move)
            {
                this.transform.localPosition = Vector3.MoveTowards(pos, this.path_[this.index_], move);
                return;
            }

            move -= distance;
            this.transform.localPosition = this.path_[this.index_];
            ++this.index_;
        }

        // Reached only after every waypoint has been passed.
        MonoSingleton<Board_Manager>.Instance.main_board_.OnCompleteElectricMove();
        this.Delete();
    }
}
