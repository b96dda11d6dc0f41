/// <summary>
/// Objects and effects that Object_Manager creates.
/// </summary>
public enum Phone_Object_Type
{
    /// <summary>
    /// Each name must match a prefab under Prefabs/Object/, because Object_Manager.Create loads the
    /// prefab by the value's ToString().
    /// </summary>
    Object_MoveText,
    Object_Levelup,
    Object_Effect_Boost,
    Object_Effect_Boost_Small,
    Object_Effect_Broken,
    Object_Effect_Charge_S,
    Object_Effect_Loading,
    Object_Effect_Signal,
    Object_Effect_Signal_Light,
    Object_Effect_Smoke,
    Object_Effect_Sparks,
    Object_Effect_Water,
    Object_Simple_Module_Info
}
