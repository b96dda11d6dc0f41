/// <summary>
/// Schedules the happy-hour notices through the local-notification plug-in when notices are on,
/// and cancels the ones it scheduled.
/// </summary>
public class Notification_Manager : MonoSingleton<Notification_Manager>
{
    int[] notification_ids_ = null;

    public void ActiveNotification()
    {
        AllStop();
        if( !MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.active_notication_ )
        {
            return;
        }

        notification_ids_ = MonoSingleton<Event_Manager>.Instance.HappyHourPushMessage();
    }

    public void AllStop()
    {
        if( null == notification_ids_ )
        {
            return;
        }

        foreach( int id in notification_ids_ )
        {
            LocalNotification.CancelNotification( id );
        }
        notification_ids_ = null;
    }
}
