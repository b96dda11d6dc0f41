/*
 * Static helpers: localized duration and grouped gold strings built in one shared StringBuilder,
 * bit-flag tests and edits on ints, a log call compiled only with ENABLE_LOG, a debug-build test
 * and a reachability check.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Text;


public static class Welrevan {

    /// <summary>
    /// Shared by ConvertTime and ConvertGold and cleared at the start of each; every call returns a
    /// new string, so earlier results keep their text.
    /// </summary>
    static StringBuilder string_builder_ = new StringBuilder();

    static void ClearString()
    {
        string_builder_.Remove(0, string_builder_.Length);
    }

    public static string ConvertTime(double second)
    {
        ClearString();

        // Example: 90061 seconds splits into 1 day, 1 hour, 1 minute and 1 second. The largest
        // nonzero unit picks the format key, from time_value_04 for days down to time_value_01 for
        // seconds alone.
        double day      = System.Math.Truncate(second/86400);
        double hour     = System.Math.Truncate((second%86400)/3600);
        double minute    = System.Math.Truncate((second%3600)/60);
        double remain = second%60;

        if( day != 0.0f )
        {
            string_builder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "time_value_04" ), day.ToString(),hour.ToString("00"),minute.ToString("00"),remain.ToString("00") );
        }
        else if( hour != 0.0f )
        {
            string_builder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "time_value_03" ), hour.ToString("00"),minute.ToString("00"),remain.ToString("00") );       
        }
        else if( minute != 0.0f )
        {
            string_builder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "time_value_02" ), minute.ToString("00"),remain.ToString("00") );        
        }
        else
        {
            string_builder_.AppendFormat( MonoSingleton<LocalizationManager>.Instance.GetLocalizedValue( "time_value_01" ),remain.ToString("00") );
        }

        return string_builder_.ToString();
    }

    public static string ConvertGold(long money)
    {
        ClearString();
        
        // "#,#" groups thousands with the current culture's separator, for example 1234567 becomes
        // 1,234,567; zero and negative amounts print 0.
        if (money > 0)
            string_builder_.AppendFormat("{0}" , money.ToString("#,#"));
        else
            string_builder_.AppendFormat("{0}" , "0");


        return  string_builder_.ToString();
    }

    public static bool IsState( int value , int type)
    {
        return ( ( value & type ) == 0) ? false : true;
    }

    public static int AddState( int value , int type)
    {
        if (IsState(value, type))
            return value;

        // Returns the value with the bit set or cleared; for example AddState(5, 2) gives 7 and
        // SubState(7, 2) gives 5.
        return value |= type;
    }

    public static int SubState( int value , int type)
    {
        if (IsState(value, type) == false)
            return value;

        return value &= ~type;
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method unless ENABLE_LOG is defined.
    /// </summary>
    [Conditional( "ENABLE_LOG" )] public static void Log(string msg )
    {
        Debug.Log(msg);
    }

    /// <summary>
    /// True in development builds; GameStateIngame uses it to skip sign-in.
    /// </summary>
    public static bool IsTestClient()
    {
        return Debug.isDebugBuild;
    }

    public static bool IsConnectedNetwork()
    {
        // Carrier data and local-area reachability both count as connected.
        switch( Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return true;
        }

        return false;
    }
}
